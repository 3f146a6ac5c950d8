using UnityEngine;

/// <summary>
/// A part of the car that wears and can be repaired with items of its type; health runs from 0 to
/// 100, and a part at 0 counts as broken.
/// </summary>
public class RepairEntity : MonoBehaviour
{
    public string Name;
    public string InteractText;
    public float health = 100f;
    public ItemData.Use MyType;

    public float HealthPerecnt => health / 100f;

    protected virtual void Awake() { }

    public virtual void Update() { }

    /// <summary>
    /// Moves health by amount, kept within 0..100; damage comes in as a negative amount.
    /// </summary>
    public void Repair(int amount)
    {
        health = Mathf.Clamp(health + amount, 0f, 100f);
    }

    public virtual void Interact()
    {
        GameUIManager.Instance.OpenRepairMenu(this);
    }
}
