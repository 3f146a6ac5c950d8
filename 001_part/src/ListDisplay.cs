/*
 * Shows item and quantity pairs as pooled ListItem rows, reusing, creating or hiding rows to match
 * the list. Each frame it has every active row check the mouse for hover.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ListDisplay : MonoBehaviour 
{
	[SerializeField] private ListItem _listItemPrefab;
	[SerializeField] private Transform _contentParent;
	[SerializeField] private Text _noValidItems;

	private readonly List<ListItem> _listItems = new List<ListItem>();

	public void Init(List<ItemQuantityPair> itemPairs, 
		System.Action<ItemData> onClick, 
		System.Func<ItemQuantityPair, bool> validateClick,
		System.Action<ItemData> onHover,
		bool showPrice)
	{
		// A null list hides every row and shows the no-items text. An empty list also hides every
		// row, but leaves the no-items text hidden.
		if (ReferenceEquals(null, itemPairs))
		{
			foreach (var listItem in _listItems)
			{
				listItem.gameObject.SetActive(false);
			}

			_noValidItems.gameObject.SetActive(true);

			return;
		}

		_noValidItems.gameObject.SetActive(false);

		int previousListItemCount = _listItems.Count;
		for (int i = 0; i < itemPairs.Count; ++i)
		{
			ListItem item;
			if (i < previousListItemCount)
			{
				item = _listItems[i];
				item.gameObject.SetActive(true);
			}
			else
			{
				item = Instantiate(_listItemPrefab, _contentParent);
				_listItems.Add(item);
			}

			// showPrice decides both the button label, "Buy" or "Use", and whether the price is
			// visible.
			item.Init(itemPairs[i], showPrice ? "Buy" : "Use", onClick, validateClick, onHover, showPrice);
		}

		// Disable entries we weren't able to fill
		for (int i = itemPairs.Count; i < _listItems.Count; ++i)
		{
			_listItems[i].gameObject.SetActive(false);
		}
	}

	private void Update()
	{
		foreach(var inventoryItem in _listItems)
			if (inventoryItem.gameObject.activeSelf)
				inventoryItem.CheckMousePos(Input.mousePosition);
	}
}
