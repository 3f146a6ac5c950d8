using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Provides access to a <see cref="TruckStop"/>'s data and controls which <see cref="ItemData"/> is available.
/// </summary>
public class TruckStop : MonoBehaviour
{
    /// <summary>
    /// The items generally available in the <see cref="TruckStop"/>. Each item has a quantity.
    /// Items and quantity are chosen at random using the <see cref="_itemQuantity"/> and <see cref="_itemVariety"/>
    /// </summary>
    public List<ItemQuantityPair> AvailableItems { get; private set; }

    /// <summary>
    /// The amount of money the <see cref="TruckStop"/> has.
    /// </summary>
    public int Money;

    /// <summary>
    /// Not read in this file.
    /// </summary>
    [SerializeField]
    private float _priceScale = 1f;

    /// <summary>
    /// The number of items to make available.
    /// </summary>
    [SerializeField]
    private int _itemVariety = 3;

    /// <summary>
    /// The quantity to assign to each item in the <see cref="AvailableItems"/> list.
    /// </summary>
    [SerializeField]
    private int _itemQuantity = 3;

    public void Start()
    {
        List<ItemData> itemDatas = GameUIManager.Instance.AllItemData;
        List<ItemData> availableItems = new List<ItemData>();

        // Reseeds Unity's global random state, which also affects other users of
        // UnityEngine.Random.
        Random.InitState(System.DateTime.Now.Millisecond);

        // select random item data
        int itemVariety = _itemVariety + Random.Range(-1, 2);
        if (itemVariety < 1)
        {
            itemVariety = 1;
        }

        // Either 50, 75, 100, 125 or 150.
        Money = Random.Range(2, 7) * 25;

        if (itemVariety > itemDatas.Count)
        {
            // Shares the global list rather than copying it.
            availableItems = itemDatas;
        }
        else
        {
            for (int i = 0; i < itemVariety; i++)
            {
                // Rejection sampling terminates because itemVariety never exceeds the number of
                // items; duplicate references in the list would break this.
                while (true)
                {
                    int itemIdx = Random.Range(0, itemDatas.Count);

                    if (!availableItems.Contains(itemDatas[itemIdx]))
                    {
                        availableItems.Add(itemDatas[itemIdx]);
                        break;
                    }
                }
            }
        }

        // get items with quants
        AvailableItems = new List<ItemQuantityPair>();
        foreach (var data in availableItems)
        {
            AvailableItems.Add(new ItemQuantityPair()
            {
                ItemData = data,
                Quantity = Random.Range(1, _itemQuantity + 1)
            });
        }
    }

    /// <summary>
    /// Opens the <see cref="TruckStop"/> panel, only while in gameplay.
    /// </summary>
    public void OpenTruckStopPanel()
    {
        if (GameUIManager.Instance.CurrentState == GameUIManager.State.None)
        {
            GameUIManager.Instance.ChangeState(GameUIManager.State.TruckStop);
        }
    }

    /// <summary>
    /// Reduces the quantity of <see cref="ItemData"/> by one.
    /// </summary>
    /// <param name="itemData">The item to reduce in the <see cref="AvailableItems"/> list.</param>
    public void RemoveItem(ItemData itemData)
    {
        foreach (var item in AvailableItems)
        {
            if (item.ItemData == itemData)
            {
                // Not floored, so the quantity can drop below zero; items not in the list are
                // ignored.
                item.Quantity--;
                return;
            }
        }
    }
}
