/*
 * Plays a sound where this body hits something, with a volume that scales with how hard it hit.
 * Impulses below MinForce play nothing, impulses at or above MaxForce play at full volume, and
 * anything between gets a scaled volume.
 */
using UnityEngine;

public class ZAudioOnPhysicsImpact : MonoBehaviour
{
    public float MinForce = 5.0f;
    public float MaxForce = 15.0f;
    public ZObject SoundObject;

    void OnCollisionEnter(Collision collision)
    {
        // Squared magnitudes are compared so no square root is needed. With the defaults, the
        // bounds become 25 and 225.
        float sqforce = collision.impulse.sqrMagnitude;

        float maxSqForce = MaxForce * MaxForce;
        float minSqForce = MinForce * MinForce;
        Vector3 point = collision.contacts[0].point;
        if(sqforce < minSqForce)
        {
            return;
        }
        else if (sqforce >= maxSqForce)
        {
            SoundObject.Play(point);
        }
        else
        {
            // Volume is (sq - min²) / (max² - min²), linear in the squared impulse. For example,
            // an impulse of 10 gives 100, so f = 125/200 = 0.625 and the volume is 0.375.
            float f = maxSqForce - sqforce;
            f /=  maxSqForce - minSqForce;
            SoundObject.Play(point, Mathf.Clamp(1.0f - f, 0.01f, 1.0f));
        }
    }
}
