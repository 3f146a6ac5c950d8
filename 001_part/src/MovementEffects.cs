using UnityEngine;
using UnityEngine.Assertions;

public class MovementEffects : MonoBehaviour
{
    public PlayerCar car;

    public ParticleSystem dustPar;
    public ParticleSystem dustTrailPar;
    public ParticleSystem dustPuffPar;

    /// <summary>
    /// Module structs proxy the particle system, so writing them changes it directly.
    /// </summary>
    private ParticleSystem.VelocityOverLifetimeModule _dustVelMod;
    private ParticleSystem.EmissionModule _dustTrailEmissionMod;

    private void Awake()
    {
        _dustVelMod = dustPar.velocityOverLifetime;
        _dustTrailEmissionMod = dustTrailPar.emission;
    }

    private void Update()
    {
        Vector3 carVelocity = car.GetVelocity();
        // Dust moves opposite to the car so it appears to be left behind.
        _dustVelMod.x = -carVelocity.x;
        _dustVelMod.y = -carVelocity.y;
        _dustVelMod.z = -carVelocity.z;

        _dustTrailEmissionMod.enabled = car.IsGrounded;
        dustTrailPar.transform.localEulerAngles = new Vector3(0f, -car.Steering, 0f);

        // Emits a burst only on the frame the car lands.
        if (!car.WasGrounded && car.IsGrounded)
        {
            dustPuffPar.Emit(Mathf.RoundToInt(30f));
        }
    }
}
