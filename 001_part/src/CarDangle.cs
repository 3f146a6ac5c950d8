/*
 * Turns Planets to face the car's velocity above 1 unit/s and eases it back to world identity
 * otherwise, while Moons spin at 30 degrees per second, wrapped at 360.
 */
using UnityEngine;

public class CarDangle : MonoBehaviour
{
    public Transform Moons;
    public Transform Planets;

    private float _timer;

    public PlayerCar car;

    private void FixedUpdate()
    {
        Vector3 velocity = car.GetVelocity();

        if (velocity.magnitude > 1)
        {
            Planets.rotation = Quaternion.LookRotation(velocity * 2, car.transform.up);
        }
        else
        {
            Planets.rotation = Quaternion.Lerp(Planets.rotation, Quaternion.identity, Time.fixedDeltaTime);
        }
    }

    private void Update()
    {
        _timer += Time.deltaTime * 30;
        _timer %= 360;
        Moons.localRotation = Quaternion.Euler(0, _timer, 0);
    }
}
