/*
 * A trigger volume that marks a Player as inside a safe zone and, for truck stops, opens the truck
 * stop menu when a car enters. Only colliders on layers 8 and 10 are handled: layer 8 supplies the
 * Player and layer 10 the PlayerCar.
 */
using UnityEngine;

public class SafeZone : MonoBehaviour
{
   public bool isTruckStop;
   public TruckStop stopInfo;
   Player p;

   public void OnTriggerEnter(Collider col)
   {
       if (col.gameObject.layer == 8 || col.gameObject.layer == 10)
           ProccesCollision(col, true);
   }
   
   public void OnTriggerExit(Collider col)
   {
       if (col.gameObject.layer == 8 ||  col.gameObject.layer == 10)
           ProccesCollision(col, false);

   }
   
   public void OnTriggerStay(Collider col)
   {
       if (col.gameObject.layer == 8  ||  col.gameObject.layer == 10)
           ProccesCollision(col, false, true);
   }

   private void ProccesCollision(Collider col, bool enter, bool stay = false)
    {
        // The Player is cached from the first layer-8 collider. Enter and stay set inSafeZone to
        // true, while an exit on either layer sets it to false and clears the cache.
        if (ReferenceEquals(p,null) && col.gameObject.layer == 8)
            p = col.attachedRigidbody.GetComponent<Player>();
        if (!ReferenceEquals(p, null))
        {
            p.inSafeZone = enter || stay;
            if (!enter && !stay)
                p = null;
        }
        
        // The menu opens only on entry, not on every stay.
        if(isTruckStop && col.gameObject.layer == 10 && enter)
        {
            PlayerCar car = col.attachedRigidbody.GetComponent<PlayerCar>();
            GameUIManager.Instance.OpenTruckStopMenu(stopInfo, car);
        }
    }
}
