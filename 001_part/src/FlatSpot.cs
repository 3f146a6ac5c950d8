using UnityEngine;

/// <summary>
/// Marks a landmark's area that the desert terrain flattens to this object's height.
/// </summary>
public class FlatSpot : MonoBehaviour
{
    public float Radius;
}
