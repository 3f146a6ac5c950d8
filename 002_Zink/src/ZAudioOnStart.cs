/*
 * Starts its sound once in Start, either as 2D sound or attached to Parent, falling back to this
 * object's own transform.
 */
using UnityEngine;

public class ZAudioOnStart : MonoBehaviour
{
    public ZObject SoundObject;
    public bool PlayIn2D;
    public Transform Parent;
    // Use this for initialization
    void Start()
    {
        if (PlayIn2D)
        {
            SoundObject.Play2D();
        }
        else
        {
            SoundObject.Play((Parent != null) ? Parent : this.transform);
        }
        
    }
}
