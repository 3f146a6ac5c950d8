/*
 * Runs a truck stop shop. Opening it turns off the player car's engine and lists the stop's items,
 * and closing turns the engine back on. A purchase moves the item from the stop to the inventory
 * and subtracts its base price. Hovering over or buying an item redraws the info panel with its
 * name, owned quantity, money and one row per use.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TruckStopPanel : MenuPanel
{
	[SerializeField]
	private ListDisplay _listDisplay;

	[Header("Item Info")]
	[SerializeField]
	private Text _itemName;
	[SerializeField]
	private Text _itemQuantity;
	[SerializeField]
	private Text _currentMoney;

	[SerializeField]
	private UsePair _usePairPrefab;
	[SerializeField]
	private Transform _usePairParent;

	public TruckStop InteractedTruckStop { get; set; }
	public PlayerCar PlayerCar { get; set; }

	private readonly List<UsePair> _usePairs = new List<UsePair>();

	private List<ItemData> _itemData;
	private ItemData _lastHover;

	protected override void HandleInput()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			ClosePanel();
		}
	}

	protected override void OnPanelEnable()
	{
		base.OnPanelEnable();
		_lastHover = null;
		UpdateInfoPanel(null);

		PlayerCar?.ToggleEngine(false);
		// InteractedTruckStop must be set before the panel is enabled, while PlayerCar may be
		// null.
		_listDisplay.Init(InteractedTruckStop.AvailableItems, OnBuyClicked, ValidateClick, OnItemHover, true);
	}

	public override void ClosePanel()
	{
		base.ClosePanel();

		PlayerCar?.ToggleEngine(true);
	}

	private void OnBuyClicked(ItemData itemData)
	{
		InteractedTruckStop.RemoveItem(itemData);
		GameUIManager.Instance.AddItemToInventory(itemData);
		GameUIManager.Instance.UpdateMoney(-itemData.BasePrice);

		UpdateInfoPanel(itemData);
	}

	private void OnItemHover(ItemData itemData)
	{
		// Redraws only when the pointer moves to a different item.
		if (_lastHover != itemData)
		{
			_lastHover = itemData;
			UpdateInfoPanel(itemData);
		}
	}

	private bool ValidateClick(ItemQuantityPair itemPair)
	{
		// Allows a purchase when the price does not exceed the money, so a price of 50 with 50
		// money passes.
		return itemPair.ItemData.BasePrice <= GameUIManager.Instance.Money;
	}

	private void UpdateInfoPanel(ItemData itemData)
	{
		_itemName.text = itemData == null ? "" : itemData.Name;
		_itemQuantity.text = "x " + (itemData == null ? 0 : GameUIManager.Instance.GetOwnedQuantityOfItem(itemData));
		_currentMoney.text = "$" + GameUIManager.Instance.Money;

		InitUsePairs(itemData == null ? null : itemData.Uses);
	}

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

		// Reuses existing rows and creates new ones only when an item has more uses than there are
		// rows. For example, with 3 rows and 2 uses, rows 0 and 1 are shown and row 2 is hidden.
		var usePairCount = _usePairs.Count;
		for (int i = 0; i < usePairs.Length; i++)
		{
			UsePair pair;

			if (i < usePairCount)
			{
				pair = _usePairs[i];
				pair.gameObject.SetActive(true);
			}
			else
			{
				pair = Instantiate(_usePairPrefab, _usePairParent);
				_usePairs.Add(pair);
			}

			pair.Init(usePairs[i]);
		}

		for (int i = usePairs.Length; i < _usePairs.Count; i++)
		{
			_usePairs[i].gameObject.SetActive(false);
		}
	}
}
