/*
 * Toggles configured objects and behaviours on Interact, and overrides Awake and Update with empty
 * bodies so the base versions do not run.
 */
using UnityEngine;

public class DisableEntity : RepairEntity
{
    public GameObject[] DisableObjects;
    public MonoBehaviour[] DisableBehaviours;

    public GameObject[] EnableObjects;
    public MonoBehaviour[] EnableBehaviours;

    protected override void Awake() { }

    public override void Interact()
    {
        foreach (var o in DisableObjects)
        {
            o.SetActive(false);
        }

        foreach (var b in DisableBehaviours)
        {
            b.enabled = false;
        }

        // Enabling runs after disabling, so an entry in both lists ends up active.
        foreach (var o in EnableObjects)
        {
            o.SetActive(true);
        }

        foreach (var b in EnableBehaviours)
        {
            b.enabled = true;
        }
    }

    public override void Update() { }
}
