/*
 * Controls the player on foot. Awake records the parent and deactivates the object. OnEnable
 * detaches it from that parent and OnDisable reattaches it. Update reads input, turns the head and
 * runs an exposure timer outside the safe zone that darkens the screen, raises breathing and
 * finally calls KillPlayer. FixedUpdate checks grounding, looks for an interactable, yaws the body
 * to the head and applies clamped movement with drag. Both stop while the UI is not in State.None.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;

public class Player : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Max time in the open air.
    /// </summary>
    public float HeatDeathMaxTime = 45f;

    public Rigidbody body;

    [Header("Core")]
    public Transform head;

    public LayerMask groundMask;
    public LayerMask InteractMask;
    public RepairEntity HighlightedItem;

    public bool inSafeZone;
    /// <summary>
    /// Only grows outside the safe zone; the safe-zone branch silences effects but never resets it,
    /// so exposure adds up across trips.
    /// </summary>
    private float heatDeathTimer;
    private bool _gameOver;
    public ZObject breathingSound;
    private ZHandle breathingHandle;

    public PostProcessVolume screenEffects;

    [Header("State")]
    public bool grounded;

    private Vector3 _newLook;
    private Vector3 _inputMove;
    private Vector3 _inputLook;
    private float timeSinceGrounded;
    private Vector3 groundNormal;
    private Vignette vingetteLayer;
    private Transform carParent;
    private Vector3 dir;

    #endregion Variables

    #region Properties

    [Header("Properties")]
    public float LookSensitivity = 100f;

    public float jumpVelocity = 10f;
    public float Deceleration = 2f;
    public float MoveSpeed = 6f;
    public float bloom = 10f;
    public float saturation = 5f;

    #endregion Properties

    #region Methods

    private void Awake()
    {
        carParent = transform.parent;

        screenEffects.profile.TryGetSettings(out vingetteLayer);
        vingetteLayer.opacity.value = 0f;

        // Deactivating here keeps the player hidden until something enables it, and OnEnable then
        // detaches it.
        gameObject.SetActive(false);

        // Breathing plays for the whole life at volume 0, and Update only changes its Volume.
        breathingHandle = breathingSound.Play(0f, null);
        breathingHandle.Volume = 0f;
    }

    private void OnEnable()
    {
        transform.localEulerAngles = new Vector3(0, 180f, 0);
        _newLook = Vector2.zero;

        // Detached from the car parent so the rigidbody moves on its own; OnDisable puts it back
        // under the stored parent.
        transform.parent = null;
    }

    private void OnDisable()
    {
        transform.parent = carParent;
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        Cursor.visible = !hasFocus;
        Cursor.lockState = hasFocus ? CursorLockMode.Locked : CursorLockMode.None;
    }

    public void Update()
    {
        if (GameUIManager.Instance?.CurrentState != GameUIManager.State.None)
        {
            // While the UI is open, the head keeps its last look and the body is held still.
            head.rotation = Quaternion.Euler(_newLook);
            body.velocity = Vector3.zero;
            return;
        }

        if (Input.GetButtonDown("Interact") && HighlightedItem != null)
        {
            HighlightedItem.Interact();
        }

        if (!inSafeZone)
        {
            heatDeathTimer += Time.deltaTime;
            float delta = heatDeathTimer / HeatDeathMaxTime;

            // Opacity is the fraction of allowed time used: at 22.5 s of 45 it is 0.5.
            vingetteLayer.opacity.value = delta;

            if (heatDeathTimer > 10f)
            {
                // Volume rises from 0 at 10 s to 1 at HeatDeathMaxTime: at 27.5 s with a 45 s max,
                // (27.5 - 10) / 35 = 0.5.
                breathingHandle.Volume = (heatDeathTimer - 10f) / (HeatDeathMaxTime - 10f);
            }

            if (heatDeathTimer > HeatDeathMaxTime && !_gameOver)
            {
                _gameOver = true;
                KillPlayer("You died of exposure");
            }
        }
        else
        {
            breathingHandle.Volume = 0f;
            vingetteLayer.opacity.value = 0f;
        }

        // cache the input
        _inputMove = new Vector3(Input.GetAxis("Horizontal_FPS"), 0, Input.GetAxis("Vertical_FPS"));
        _inputLook = new Vector3(-Input.GetAxis("Mouse Y"), Input.GetAxis("Mouse X"), 0);

        _newLook += _inputLook * LookSensitivity;
        // Pitch is held within ±89 degrees so the view never flips over the poles, while yaw is
        // left unbounded.
        _newLook = new Vector3(Mathf.Clamp(_newLook.x, -89, 89), _newLook.y, 0);

        head.rotation = Quaternion.Euler(_newLook);

        if (Input.GetButtonDown("Jump"))
        {
            Jump();
        }
    }

    /// <summary>
    /// Static so other scripts such as DustStorm can call it; the reload coroutine runs on
    /// GameUIManager because a static method has no component of its own.
    /// </summary>
    public static void KillPlayer(string cause)
    {
        Debug.Log("KILL player : " + cause);
        GameUIManager.ShowGameOver(cause);
        GameUIManager.Instance.StartCoroutine(Reset());
    }

    static IEnumerator Reset(float t=5f)
    {
        yield return new WaitForSeconds(t);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    private void FixedUpdate()
    {
        if (GameUIManager.Instance?.CurrentState != GameUIManager.State.None)
        {
            return;
        }

        Grounding();

        HighlightedItem = CheckItem();
        if (HighlightedItem != null)
        {
            GameUIManager.ShowInteractHint(HighlightedItem);
        }

        timeSinceGrounded += Time.fixedDeltaTime;

        // Only the head's yaw is copied to the body, so pitch stays on the head.
        float y = head.rotation.eulerAngles.y;
        y %= 360;
        body.rotation = Quaternion.Euler(0, y, 0);

        dir = transform.TransformDirection(_inputMove);
        body.velocity += dir * MoveSpeed;

        float velocityY = body.velocity.y;
        // Horizontal speed is clamped to MoveSpeed while vertical speed is kept, so full input
        // reaches top speed in one step and jumping and falling are not slowed.
        body.velocity = Vector3.ClampMagnitude(new Vector3(body.velocity.x, 0f, body.velocity.z), MoveSpeed);
        body.velocity = new Vector3(body.velocity.x, velocityY, body.velocity.z);

        // apply some drag while grounded
        if (timeSinceGrounded > 0.2f && _inputMove.magnitude <= 0.05f)
        {
            // Grounding resets timeSinceGrounded whenever the ground is lost, so drag starts only
            // after 0.2 s of continuous ground contact with almost no input; at a 0.02 s step and
            // Deceleration 2 it removes 4% of the velocity per step.
            body.velocity = Vector3.Lerp(body.velocity, Vector3.zero, Time.fixedDeltaTime * Deceleration);
        }

        head.position = body.position + new Vector3(0, 0.75f, 0);
    }

    private void Jump()
    {
        if (!grounded)
        {
            return;
        }

        // Scaling the impulse by mass makes the upward velocity change equal jumpVelocity whatever
        // the body's mass.
        body.AddForce(Vector3.up * jumpVelocity * body.mass, ForceMode.Impulse);
    }

    private void Grounding()
    {
        // The ray starts 0.5 above the pivot and is 0.75 long, so ground up to 0.25 below the
        // pivot counts.
        var ray = new Ray(transform.position + Vector3.up * 0.5f, Vector3.down);
        var raycastHit = new RaycastHit();
        if (Physics.Raycast(ray, out raycastHit, 0.75f, groundMask))
        {
            grounded = true;
            groundNormal = raycastHit.normal;
            return;
        }

        timeSinceGrounded = 0;
        grounded = false;
        groundNormal = Vector3.up;
    }

    private RepairEntity CheckItem()
    {
        Ray ray = new Ray(head.position, head.forward);

        // Reach is 1 unit and triggers count; any RepairEntity type qualifies.
        if (Physics.Raycast(ray, out RaycastHit raycastHit, 1, InteractMask, QueryTriggerInteraction.Collide))
        {
            RepairEntity repairEntity = raycastHit.collider.GetComponent<RepairEntity>();
            if (repairEntity == null)
            {
                return null;
            }

            return repairEntity;
        }

        return null;
    }

    #endregion Methods
}
