/*
 * Lists the owned items that fit InteractedRepairTarget and repairs the target with the one
 * clicked. On enable it rebuilds the list from the manager's inventory, filtered by the target's
 * type. Hovering an item shows the health it would restore and its uses. A click spends one item,
 * repairs the target and refreshes that info. InteractedRepairTarget must be set before the panel
 * is enabled, as OpenRepairMenu does.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This panel handles interactions related to items in the player's inventory
/// and is the main item selection point when interacting with repairable entities.
/// </summary>
public class InventoryPanel : MenuPanel 
{
	public RepairEntity InteractedRepairTarget { get; set; }

	[SerializeField] private ListDisplay _listDisplay;
	[Header("Item Info")]
	[SerializeField] private Text _repairTarget;
	[SerializeField] private Text _repairHealth;
	[SerializeField] private Text _repairIncrement;
	[SerializeField] private UsePair _usePairPrefab;
	[SerializeField] private Transform _usePairParent;

	private readonly List<UsePair> _usePairs = new List<UsePair>();

	private List<ItemData> _itemData;

	private ItemData _lastHover;

	protected override void HandleInput()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
			GameUIManager.Instance.ChangeState(GameUIManager.State.None);
	}

	protected override void OnPanelEnable()
	{
		base.OnPanelEnable();

		_lastHover = null;
		UpdateInfoPanel(null);

		// Passing false hides prices and labels the buttons "Use".
		_listDisplay.Init(GameUIManager.Instance.GetOwnedItemsOfType(InteractedRepairTarget.MyType), OnUseClicked, ValidateClick, OnItemHover, false);
	}

	private void OnUseClicked(ItemData itemData)
	{
		GameUIManager.Instance.RemoveItemFromInventory(itemData);
		InteractedRepairTarget.Repair(CalculateRepairIncrement(itemData));
		UpdateInfoPanel(itemData);
	}

	private void OnItemHover(ItemData itemData)
	{
		// ListDisplay reports hover every frame while the pointer is over a row, so the info is
		// rebuilt only when the hovered item changes.
		if (!ReferenceEquals(_lastHover, itemData))
		{
			_lastHover = itemData;
			UpdateInfoPanel(itemData);
		}
	}

	private bool ValidateClick(ItemQuantityPair itemPair)
	{
		// Clicks are refused once the target reaches 100 health, whatever the item.
		return InteractedRepairTarget.health < 100;
	}

	private void UpdateInfoPanel(ItemData itemData)
	{
		_repairTarget.text = InteractedRepairTarget.Name;
		_repairHealth.text = Mathf.FloorToInt(InteractedRepairTarget.health).ToString();
		_repairIncrement.text = itemData == null ? "" : ("+" + CalculateRepairIncrement(itemData));
		InitUsePairs(itemData?.Uses);
	}
	
	/// <summary>
	/// Pools the UsePair rows: existing rows are reactivated, missing ones are created, and extra
	/// ones are hidden. A null array hides all of them.
	/// </summary>
	private void InitUsePairs(ItemData.UsePair[] usePairs)
	{
		if (usePairs == null)
		{
			foreach (var usePair in _usePairs)
			{
				usePair.gameObject.SetActive(false);
			}
		
			return;
		}
		
		int previousUsePairCount = _usePairs.Count;
		for (int i = 0; i < usePairs.Length; ++i)
		{
			UsePair item;
			if (i < previousUsePairCount)
			{
				item = _usePairs[i];
				item.gameObject.SetActive(true);
			}
			else
			{
				item = Instantiate(_usePairPrefab, _usePairParent);
				_usePairs.Add(item);
			}
		
			item.Init(usePairs[i]);
		}
		
		// Disable entries we weren't able to fill
		for (int i = usePairs.Length; i < _usePairs.Count; ++i)
		{
			_usePairs[i].gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Uses the effect of the first use that matches the target's type, capped at the missing
	/// health rounded up. For example, health 92.5 with effect 20 gives 8. An item with no matching
	/// use gives 0.
	/// </summary>
	private int CalculateRepairIncrement(ItemData itemData)
	{
		float amountToHeal = 100.0f - InteractedRepairTarget.health;
		int itemIncrement = 0;
		
		foreach(var itemUsePair in itemData.Uses)
		{
			if(itemUsePair.Use == InteractedRepairTarget.MyType)
			{
				itemIncrement = itemUsePair.Effect;
				break;
			}
		}


		if (itemIncrement > amountToHeal)
			itemIncrement = Mathf.CeilToInt(amountToHeal);

		return itemIncrement;
	}

}
