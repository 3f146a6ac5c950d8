/*
 * One row of a ListDisplay. It shows an item's name, price and quantity and calls the click and
 * hover callbacks given to Init. The row keeps its own quantity count and lowers it on each
 * accepted click, so its button stops acting at zero without waiting for the list to be rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// A single item inside a list display
/// </summary>
public class ListItem : MonoBehaviour 
{
	[SerializeField] private Text _itemName = null;
	[SerializeField] private Text _itemPrice = null;
	[SerializeField] private Text _itemQuantity = null;
	[SerializeField] private Text _itemButtonLabel = null;

	[Header("On Hover")]
	[SerializeField] private Image _panelImage = null;
	[SerializeField] private Color _hoverTint;

	private ItemQuantityPair _itemPair;
	private int _quantity;
	private Action<ItemData> _buttonAction;
	private Action<ItemData> _hoverAction;
	public Func<ItemQuantityPair, bool> _validateClick;
	private Color? _originalColor;


	RectTransform _rectTransform;
	RectTransform Rect
	{
		get
		{
			if(_rectTransform == null)
				_rectTransform = transform as RectTransform;

			return _rectTransform;
		}
	}

	public void Init(ItemQuantityPair itemPair, string buttonLabel, System.Action<ItemData> onClick, Func<ItemQuantityPair, bool> validateClick, System.Action<ItemData> onHover, bool showPrice)
	{
		gameObject.SetActive(true);

		_itemPair = itemPair;
		_itemName.text = itemPair.ItemData.Name;
		_itemPrice.text = "$" + itemPair.ItemData.BasePrice;
		_itemQuantity.text = "x " + itemPair.Quantity;
		_itemButtonLabel.text = buttonLabel;

		_buttonAction = onClick;
		_hoverAction = onHover;
		_validateClick = validateClick;

		_itemPrice.gameObject.SetActive(showPrice);

		_quantity = itemPair.Quantity;

		// Read on the first Init only, so a row hovered while re-initialised keeps its own colour.
		_originalColor = _originalColor ?? _panelImage.color;
}

	public void OnButtonClick()
	{
		if (_quantity <= 0)
			return;

		// The quantity check comes first. The displayed count drops before the click action runs,
		// because that action may change the inventory.
		if (!_validateClick(_itemPair))
			return;

		ReduceDisplayQuantity();
		_buttonAction?.Invoke(_itemPair.ItemData);
	}

	private void ReduceDisplayQuantity()
	{
		_quantity--;
		_itemQuantity.text = "x " + _quantity;
	}

	public void CheckMousePos(Vector3 mousePos)
	{
		// Tests the pointer against the row's rect in the row's local space. While the pointer is
		// inside, the hover action fires and the tint is applied on every frame.
		Vector3 localPosition = Rect.InverseTransformPoint(mousePos);

		if (Rect.rect.Contains(localPosition))
		{
			_hoverAction?.Invoke(_itemPair.ItemData);
			_panelImage.color = _hoverTint;
		}
		else
		{
			// _originalColor is set by Init, so this relies on Init having run, which is true for
			// the active rows that ListDisplay checks.
			_panelImage.color = _originalColor.Value;
		}
	}
}
