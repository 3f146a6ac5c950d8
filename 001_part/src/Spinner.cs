using UnityEngine;

// spins an object around its vertical axis
public class Spinner : MonoBehaviour
{
    float timer;
    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime * 30;
        // Wrapped to stay below 360 so float precision does not drift over long sessions.
        timer %= 360;
        
        transform.localRotation = Quaternion.Euler(0, timer, 0);
    }
}
