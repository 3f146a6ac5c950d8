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
    // The car's grounded flag as the last Update saw it; the car's own flags change only in
    // FixedUpdate, which may run less often than Update.
    private bool _wasGrounded;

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
        if (!_wasGrounded && car.IsGrounded)
        {
            dustPuffPar.Emit(Mathf.RoundToInt(30f));
        }
        _wasGrounded = car.IsGrounded;
    }
}
