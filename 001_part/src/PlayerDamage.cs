using UnityEngine;

public class PlayerDamage : MonoBehaviour
{
    /// <summary>
    /// Public value that nothing in this class reads or writes.
    /// </summary>
    public float DamagePercent;
    
    // Start is called before the first frame update
    void Start()
    {
    }

    void FixedUpdate()
    {
    }
}
