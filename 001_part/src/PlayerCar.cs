/*
 * Drives a wheel-collider car from player input, with the health of repair points scaling its
 * torque, steering and ski friction. Update reads input only while the engine is on and poses the
 * steering wheel and handbrake models. FixedUpdate turns that input into revs, steering, friction,
 * brakes and motor torque, wears down the skis, and updates grounding and sound. Both methods
 * return early while the UI manager reports any state other than None. Hard collisions damage the
 * nearest repair point that still has health; when none is left, the car explodes and the player
 * is killed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerCar : MonoBehaviour
{
    /// <summary>
    /// Places the current torque on a 0 to 1 scale between min and max; e.g. with min 100 and max
    /// 300, a torque of 200 gives 0.5.
    /// </summary>
    public float NormalizedRevs => ((float)_currentTorque - minMotorTorque) / (maxMotorTorque - minMotorTorque);
    [SerializeField] private Transform _engineLocation;
    [SerializeField] private Transform _backDoor;
    [SerializeField] private Transform[] _hoverPoints;
    [SerializeField] private LayerMask _groundMask;
    public float Height;

    private Rigidbody _rb;
    private Vector3 _input;
    
    public List<AxleInfo> axleInfos;
    public float acceleration;
    public float minMotorTorque;
    public float maxMotorTorque;
    private float _currentTorque;
    public float maxSteeringAngle;
    public bool WasGrounded { get; private set; }
    public bool IsGrounded { get; private set; }

    [SerializeField] private ZObject _WingSandSound;
    private ZHandle _WingSand_Handle;

    [SerializeField] private ZObject _CarEngineSound;
    private ZHandle _CarEngine_Handle;
    
    /// <summary>
    /// Angle in degrees that the back door swings about its local x axis while the engine is off.
    /// </summary>
    private float _downBackDoor = 105;
    /// <summary>
    /// Low-pass cutoff for the sand sound at rest; FixedUpdate raises it toward 22000 as speed
    /// grows.
    /// </summary>
    private float _lowPassFreq = 13000;

    [SerializeField] private Transform SteeringWheelVisual;
    private float _steering;
    public float Steering => _steering;
    private Quaternion _startRotation;
    [SerializeField] private Transform HandbrakeVisual;
    public bool EngineOn { get; private set; }
    private float _skiBuildup;

    [SerializeField] private RepairEntity[] _skiPoints;
    [SerializeField] private List<RepairEntity> _repairPoints;
    [SerializeField] private CapsuleCollider _rollCage;
    private float _rollcageStart;

    [SerializeField] private float _lowSpeedThreshold = 0.05f;

    [SerializeField] private float DamageThreshold = 600;

    [SerializeField] private ParticleSystem _Explosion;
    [SerializeField] private CameraController _cam;

    [SerializeField] private float SkiDamageOverTime = 0.2f;
    /// <summary>
    /// Each factor is a part's health plus a small floor, so a wrecked part still gives some grip;
    /// e.g. the shared ski at 0.3 health gives BothFriction 0.7.
    /// </summary>
    private float BothFriction => Mathf.Clamp01(_skiPoints[2].HealthPerecnt + 0.4f);
    private float LeftFriction => _skiPoints[0].HealthPerecnt + 0.2f;
    private float RightFriction => _skiPoints[1].HealthPerecnt + .2f;
    /// <summary>
    /// Each turn direction is capped by its own repair point times the shared ski factor; e.g.
    /// point 1 at 0.5 health and BothFriction 0.7 give LeftTurn 0.7 × 0.7 = 0.49.
    /// </summary>
    private float LeftTurn => Mathf.Clamp01(_repairPoints[1].HealthPerecnt + .2f) * BothFriction;
    private float RightTurn => Mathf.Clamp01(_repairPoints[2].HealthPerecnt + .2f) * BothFriction;
    private float EngineEfficiency => Mathf.Clamp01(_repairPoints[3].HealthPerecnt + .2f);
    /// <summary>
    /// Scales the roll cage radius in FixedUpdate, so a hull at 0 health shrinks the cage to a
    /// tenth of its starting radius.
    /// </summary>
    private float HullEfficieny => Mathf.Clamp01(_repairPoints[0].HealthPerecnt + .1f);
    
    /// <summary>
    /// Built on first read as the repair points followed by the ski points, then cached, so later
    /// changes to either collection do not show up here.
    /// </summary>
    public List<RepairEntity> AllRepairEntities
    {
        get {
            if (_allRepairEntities == null)
            {
                _allRepairEntities = new List<RepairEntity>();
                foreach (var entity in _repairPoints)
                {
                    _allRepairEntities.Add(entity);
                }
                
                foreach (var entity in _skiPoints)
                {
                    _allRepairEntities.Add(entity);
                }
            }
            
            return _allRepairEntities;
        }
    }
    
    private List<RepairEntity> _allRepairEntities;
    private bool _gameOver;

    public Vector3 GetVelocity()
    {
        return _rb.velocity;
    }

    private void Awake()
    {
        if (ReferenceEquals(GameUIManager.Instance, null))
        {
            Debug.LogWarning("Couldn't load the GameUI scene!");
        }
        _rb = GetComponent<Rigidbody>();
        // Rest pose of the steering wheel; Update combines it with the current steering angle.
        _startRotation = SteeringWheelVisual.localRotation;
    }

    void Start()
    {
        // Starting at the minimum means NormalizedRevs begins at 0.
        _currentTorque = minMotorTorque;
        foreach (AxleInfo axleInfo in axleInfos)
        {
            if (axleInfo.motor)
            {
                // WheelFrictionCurve is a struct, so FixedUpdate edits this stored copy's
                // stiffness and assigns it back to each wheel.
                axleInfo.WheelFriction = axleInfo.leftWheel.sidewaysFriction;
            }
        }

        _WingSand_Handle = _WingSandSound.Play(transform);
        
        // Lowering the centre of mass by one unit makes the car harder to roll over.
        _rb.centerOfMass += Vector3.down;
        _rollcageStart = _rollCage.radius;

        GameUIManager.Instance.PlayerCar = this;
    }

    private void OnDisable()
    {
        // Disabling the component turns the engine off, and enabling turns it on, so the engine
        // state follows the component's enabled state.
        ToggleEngine(false);
    }

    private void OnEnable()
    {
        ToggleEngine(true);
    }

    private void Update()
    {
        if (GameUIManager.Instance?.CurrentState != GameUIManager.State.None)
        {
            return;
        }

        if (EngineOn)
        {
            // Handbrake input eases toward 1 or 0 over half a second instead of switching at once.
            // It is stored in x, with steering in y and throttle in z.
            _input.x = Mathf.MoveTowards(_input.x, Input.GetButton("Handbrake") ? 1 : 0, Time.deltaTime * 2);
            _input.y = Input.GetAxis("Horizontal");
            _input.z = Input.GetAxis("Vertical");
        }
        else
        {
            _input = Vector3.zero;
        }

        // The steering wheel model turns 24 degrees per degree of wheel angle; the handbrake lever
        // tilts up to 25 degrees as the handbrake input reaches 1.
        SteeringWheelVisual.localRotation = _startRotation * Quaternion.AngleAxis(_steering * 24, Vector3.up);
        HandbrakeVisual.localRotation = Quaternion.AngleAxis(_input.x * -25, Vector3.forward);
    }

    public void FixedUpdate()
    {
        if (GameUIManager.Instance?.CurrentState != GameUIManager.State.None)
        {
            return;
        }
        // Speed divided by 100, so 100 units per second reads as 1; the value is not clamped.
        float normalizedSpeed = _rb.velocity.magnitude / 100f;

        if (!IsGrounded)
        {
            // Throttle is cut in the air, which also lets torque fall back toward the minimum
            // below.
            _input.z = 0;
        }
        
        // Torque rises only while throttle is above 0.9 and falls otherwise, always clamped to min
        // and max; e.g. with acceleration 10, full throttle adds 1 per step and no throttle
        // removes 9.
        _currentTorque = Mathf.Clamp(_currentTorque + acceleration * (_input.z - 0.9f), minMotorTorque, maxMotorTorque);

        if (NormalizedRevs > .1f)
        {
            // Above 10% revs the skis build up wear; e.g. SkiDamageOverTime 0.2 with a 0.02 s step
            // adds 0.004 per step.
            _skiBuildup += SkiDamageOverTime * Time.fixedDeltaTime;
        }
        float motor = _currentTorque * _input.z * EngineEfficiency;
        // True when the steering input and the current angle point opposite ways, or when either
        // is near zero; this doubles the steering rate so the wheels swing back faster.
        bool handbrake = _input.y * _steering < .01f;
        // Equals 2.5 at standstill and falls linearly to 1 once normalizedSpeed reaches
        // _lowSpeedThreshold; with the default of 0.05, that happens at a speed of 5.
        float turnHelp = 1 + (Mathf.Clamp01(1 - (normalizedSpeed/ _lowSpeedThreshold)) * 1.5f);
        // The target follows steering input but is clamped by the health-based turn limits; e.g. a
        // max angle of 30 and LeftTurn 0.5 hold a full left input at -15.
        float targetSteeringAngle = Mathf.Clamp(maxSteeringAngle * _input.y, maxSteeringAngle * -LeftTurn, maxSteeringAngle * RightTurn);
        // Steering changes by at most 10 degrees per second, or 20 in the flagged case, multiplied
        // by turnHelp.
        _steering = Mathf.MoveTowards(_steering, targetSteeringAngle, (handbrake ? Time.fixedDeltaTime * 20f : Time.fixedDeltaTime * 10) * turnHelp);
        
        WasGrounded = IsGrounded;
        bool midGrounded = false;
        Vector3 avgWheelOffset = Vector3.zero;

        // Starts at 1 so the divide below never hits zero; e.g. two grounded wheels at (1,0,2) and
        // (-1,0,2) average to (0,0,4)/3.
        int numWheels = 1;
        
        foreach (AxleInfo axleInfo in axleInfos)
        {
            // Steering axles only take the steering angle; their friction and brakes are left
            // unchanged here.
            if (axleInfo.steering)
            {
                axleInfo.leftWheel.steerAngle = _steering;
                axleInfo.rightWheel.steerAngle = _steering;
            }
            else if (_input.x > 0)
            {
                // While any handbrake input is present, non-steering axles get half the sideways
                // stiffness and a small brake torque, letting the back slide. Each side's
                // stiffness follows its own ski's health.
                axleInfo.WheelFriction.stiffness = 2.5f * LeftFriction;
                axleInfo.leftWheel.sidewaysFriction = axleInfo.WheelFriction;
                axleInfo.WheelFriction.stiffness = 2.5f * RightFriction;
                axleInfo.rightWheel.sidewaysFriction = axleInfo.WheelFriction;
                axleInfo.leftWheel.brakeTorque = 0.05f;
                axleInfo.rightWheel.brakeTorque = 0.05f;
            }
            else
            {
                // Without handbrake input, non-steering axles get full stiffness, still scaled by
                // ski health, and no brake.
                axleInfo.WheelFriction.stiffness = 5 * LeftFriction;
                axleInfo.leftWheel.sidewaysFriction = axleInfo.WheelFriction;
                axleInfo.WheelFriction.stiffness = 5 * RightFriction;
                axleInfo.rightWheel.sidewaysFriction = axleInfo.WheelFriction;
                axleInfo.leftWheel.brakeTorque = 0;
                axleInfo.rightWheel.brakeTorque = 0;
            }

            float motorTorque = motor;

            if (!axleInfo.motor)
            {
                // Non-motor axles only push at low speed: their torque fades to zero as
                // normalizedSpeed reaches _lowSpeedThreshold; e.g. at half the threshold they get
                // half the motor torque.
                motorTorque *= Mathf.Clamp01(1 - (normalizedSpeed/ _lowSpeedThreshold));
            }
            
            axleInfo.leftWheel.motorTorque = motorTorque;
            axleInfo.rightWheel.motorTorque = motorTorque;
            
            if (axleInfo.leftWheel.isGrounded)
            {
                // Each grounded wheel adds its local position to the average that places the sand
                // sound, and marks the car as grounded.
                avgWheelOffset += axleInfo.leftWheel.transform.localPosition;
                numWheels++;
                // A negative Repair amount deals damage. The cast truncates toward zero, so
                // nothing happens until _skiBuildup reaches 1; from then on, each grounded wheel
                // deals 1 damage in that step before the wear resets.
                _skiPoints[0].Repair((int)-_skiBuildup);
                midGrounded = true;
            }
            
            if (axleInfo.rightWheel.isGrounded)
            {
                avgWheelOffset += axleInfo.rightWheel.transform.localPosition;
                numWheels++;
                _skiPoints[1].Repair((int)-_skiBuildup);
                midGrounded = true;
            }
            
            // The shared ski takes wear once per axle, whether or not that axle's wheels touch the
            // ground.
            _skiPoints[2].Repair((int)-_skiBuildup);
        }
        
        IsGrounded = midGrounded;
        avgWheelOffset /= numWheels;
        
        // The sand sound source drifts at 2 units per second toward twice the averaged wheel
        // position.
        _WingSand_Handle.SourceTransform.localPosition = Vector3.MoveTowards(_WingSand_Handle.SourceTransform.localPosition, avgWheelOffset*2, Time.fixedDeltaTime * 2f);
        // The cutoff rises linearly from 13000 at rest to 22000 at normalizedSpeed 1; e.g. a speed
        // of 50 gives 17500.
        _WingSand_Handle.Source.LowPassFrequency = _lowPassFreq + (22000 - _lowPassFreq) * normalizedSpeed;
        // Volume eases toward the normalized speed, or 30% of it in the air, at 2 per second.
        _WingSand_Handle.Volume = Mathf.MoveTowards(_WingSand_Handle.Volume, (IsGrounded ? normalizedSpeed : normalizedSpeed * 0.3f), Time.fixedDeltaTime * 2f);

        if (!ReferenceEquals(_CarEngine_Handle, null))
        {
            // Pitch runs from 1 to 3, driven by the lower of revs and speed; e.g. revs 0.8 at
            // speed 0.2 give 1.4.
            _CarEngine_Handle.Pitch = 1f + 2f * Mathf.Min(NormalizedRevs, normalizedSpeed);
        }

        // The reset comes after this step's ski damage has already been applied above.
        if (_skiBuildup > 1)
        {
            _skiBuildup = 0;
        }

        // Shrinks the roll cage in step with hull health.
        _rollCage.radius = _rollcageStart * HullEfficieny;
    }

    /// <summary>
    /// EngineOn gates the input that Update reads. Turning the engine on plays the engine sound,
    /// releases the brakes, closes the back door and enables the roll cage. Turning it off holds
    /// the brakes, cuts motor torque, swings the door open and stops the sound.
    /// </summary>
    public void ToggleEngine(bool turnOn)
    {
        EngineOn = turnOn;
        if (turnOn)
        {
            _CarEngine_Handle = _CarEngineSound.Play(_engineLocation);
            foreach (AxleInfo axleInfo in axleInfos)
            {
                axleInfo.leftWheel.brakeTorque = 0;
                axleInfo.rightWheel.brakeTorque = 0;
            }
            
            _backDoor.localEulerAngles = Vector3.zero;
            _rollCage.enabled = true;
        }
        else
        {
            foreach (AxleInfo axleInfo in axleInfos)
            {
                axleInfo.leftWheel.brakeTorque = 0.2f;
                axleInfo.rightWheel.brakeTorque = 0.2f;
                axleInfo.leftWheel.motorTorque = 0;
                axleInfo.rightWheel.motorTorque = 0;
            }
            
            _backDoor.localEulerAngles = Vector3.right * -_downBackDoor;
            _CarEngine_Handle.Stop();
            _rollCage.enabled = false;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Damage is the impulse measured against DamageThreshold, and only values above 1 count;
        // e.g. an impulse of 1500 against 600 gives 2.5.
        float dam = collision.impulse.magnitude / DamageThreshold;
        
        if (dam > 1)
        {
            RepairEntity closest = null;
            float dist = float.PositiveInfinity;
            // Finds the repair point nearest the first contact, skipping any point with no health
            // left.
            foreach (var point in _repairPoints)
            {
                var dist2 = (point.transform.position - collision.contacts[0].point).sqrMagnitude;
                if (dist2 < dist && point.health > 0)
                {
                    dist = dist2;
                    closest = point;
                }
            }
            
            if (!ReferenceEquals(closest, null))
            {
                // The nearest point takes double damage, truncated; e.g. 2.5 becomes 5.
                closest.Repair((int)(-dam * 2));
            }
            else if (!_gameOver)
            {
                // With no damaged-but-working point left, the car blows up; _gameOver makes sure
                // this happens only once.
                StartCoroutine(BlowUpCar());
            }

            // A random repair point also takes single damage, truncated toward zero, whether or
            // not a point was chosen above; e.g. 2.5 becomes 2.
            _repairPoints[UnityEngine.Random.Range(0, _repairPoints.Count)]?.Repair((int)-dam);
        }
    }

    /// <summary>
    /// Starts the explosion and waits one frame. It then disables the camera controller, turns the
    /// camera into a physics body thrown away from the car, and kills the player.
    /// </summary>
    IEnumerator BlowUpCar()
    {
        _gameOver = true;
        _Explosion.Play(true);
        
        yield return null;
        
        _cam.enabled = false;
        var rigid = _cam.gameObject.AddComponent<Rigidbody>();
        rigid.gameObject.AddComponent<SphereCollider>();

        rigid.AddExplosionForce(150, transform.position, 15);
        rigid.AddTorque(Vector3.one);
        
        Player.KillPlayer("Car Blew Up");
    }
}

/// <summary>
/// Per-axle setup: motor axles get full drive torque at any speed, steering axles take the steering
/// angle, and WheelFriction holds the working friction curve that FixedUpdate rewrites.
/// </summary>
[Serializable]
public class AxleInfo
{
    public WheelCollider leftWheel;
    public WheelCollider rightWheel;
    [HideInInspector]
    public WheelFrictionCurve WheelFriction;
    public bool motor;
    public bool steering;
    public bool front;
}
