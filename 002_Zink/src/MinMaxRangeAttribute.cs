/*
 * Attribute that stores a min and a max float, both fixed once the constructor sets them.
 */
using UnityEngine;

public class MinMaxRangeAttribute : System.Attribute
{

    public float Min { get; private set; }
    public float Max { get; private set; }

    public MinMaxRangeAttribute(float min, float max)
    {
        Min = min;
        Max = max;
    }
}
