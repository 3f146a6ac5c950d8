/*
 * Builds the item list from the "ItemData" text resource. Each line is a comma-separated record:
 * name, price, then use and effect pairs. Empty lines and lines starting with '#' are skipped.
 * GetItemData parses one record and GetUse maps a use name to the enum. Import returns null, not
 * an empty list, when the resource is missing or yields no items.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemDataImport
{
    public List<ItemData> Import()
    {
        TextAsset itemDataCsv = Resources.Load<TextAsset>("ItemData");
        if (itemDataCsv == null)
        {
            return null;
        }

        List<ItemData> itemDataList = new List<ItemData>();

        string[] itemDataStrings = itemDataCsv.text.Split('\n');
        foreach (var dataString in itemDataStrings)
        {
            // An empty line or one starting with '#' is skipped before splitting, so comments
            // never reach the parser.
            if (dataString.Length <= 0 || dataString[0] == '#')
            {
                continue;
            }

            ItemData itemData = GetItemData(dataString.Split(','));
            if (itemData != null)
            {
                itemDataList.Add(itemData);
            }
        }

        if (itemDataList.Count > 0)
        {
            return itemDataList;
        }

        return null;
    }

    private ItemData GetItemData(string[] itemInfo)
    {
        // Fewer than 4 fields means not even one full use pair, so the record is dropped.
        if (itemInfo.Length < 4)
        {
            return null;
        }

        ItemData item = new ItemData();

        item.Name = itemInfo[0];
        // int.Parse throws on a non-numeric price, which ends the whole import.
        item.BasePrice = int.Parse(itemInfo[1]);

        // For example, 6 fields give (6-2)/2 = 2 uses at indices 2/3 and 4/5; a lone last field
        // is left out.
        int numUses = (itemInfo.Length - 2) / 2;

        item.Uses = new ItemData.UsePair[numUses];
        int i = 2;
        for (int u = 0; u < numUses; u++)
        {
            ItemData.Use use = GetUse(itemInfo[i++]);
            // An unknown use name is stored as Use.Null with effect 0, so no part matches it.
            item.Uses[u].Use = use;
            if (use != ItemData.Use.Null)
            {
                item.Uses[u].Effect = int.Parse(itemInfo[i]);
            }

            // Advances past the effect field even when the use is Null, so the next pair stays
            // aligned.
            i++;
        }

        return item;
    }

    private ItemData.Use GetUse(string useString)
    {
        switch (useString)
        {
            case "Engine":
                return ItemData.Use.Engine;
            case "Hull":
                return ItemData.Use.Hull;
            case "Wing":
                return ItemData.Use.Wing;
            case "Skis":
                return ItemData.Use.Skis;
            case "Cargo":
                return ItemData.Use.Cargo;
            default:
                return ItemData.Use.Null;
        }
    }
}
