/*
 * Holds one parsed item: its name, base price and any number of use and effect pairs.
 */
using UnityEngine;

public class ItemData
{
    public enum Use
    {
        Engine,
        Hull,
        Wing,
        Skis,
        Cargo,
        /// <summary>
        /// Marks an unrecognised use name from the data file.
        /// </summary>
        Null
    };

    public struct UsePair
    {
        public Use Use;
        public int Effect;
    }

    public string Name;
    public int BasePrice;
    public UsePair[] Uses;
}
