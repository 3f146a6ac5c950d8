/*
 * Runs a mouse-look camera that also finds and uses interactable parts. Each LateUpdate first
 * relocks a visible cursor on a left click, or reloads the scene on Shift+R. It then continues
 * only while GameUIManager reports State.None. In that state it raycasts for an interactable,
 * shows its hint and calls Interact on the Interact button. Last, it turns smoothed, accumulated
 * mouse input into a rotation on top of a lagging copy of the parent's rotation.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Mouse-look camera that also raycasts for parts to interact with; only runs its gameplay logic
/// while the UI is in the driving state (State.None).
/// </summary>
public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so with several instances the last one to wake is kept; DustStorm reads
    /// its position as the player's position.
    /// </summary>
    public static CameraController Instance;

    public Transform lookTarget;
    [SerializeField]
    private Camera _cam;
    private float _zoomTar;
    private float _startZoom;

    public float Sensitivity = 1;
    public float Smoothing = 2;
    private float _startSens = 1f;

    Vector2 mouseLook;
    Vector2 smooth;

    private readonly float minYRotation = -80.0f;
    private readonly float maxYRotation = 80.0f;
    private readonly float minXRotation = -80.0f;
    private readonly float maxXRotation = 80.0f;

    public LayerMask InteractMask;
    public RepairEntity HighlightedItem;

    private Quaternion _smoothedParentRotation;
    private Vector3 _localPosition;

    private Vector3 _camVelocity;
    private Vector3 _lastPosition;

    /// <summary>
    /// Set by ToggleCursor and cleared only by a LateUpdate that reaches the aiming code, so a
    /// click that showed the cursor in the same frame is not taken as a relock click.
    /// </summary>
    private bool _cursorChangedThisFrame;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        _zoomTar = _cam.fieldOfView;
        _startZoom = _cam.fieldOfView;
        _startSens = Sensitivity;

        _localPosition = transform.localPosition;

        _lastPosition = transform.position;
    }

    private void OnEnable()
    {
        // Resets both the local rotation and the accumulated look, so re-enabling starts facing
        // straight along the parent.
        transform.localEulerAngles = Vector3.zero;
        mouseLook = Vector2.zero;
    }

    public void ToggleCursor(bool enable)
    {
        Cursor.visible = enable;
        Cursor.lockState = enable ? CursorLockMode.None : CursorLockMode.Locked;

        _cursorChangedThisFrame = true;
    }

    void LateUpdate()
    {
        // lock the cursor again on click
        if (GameUIManager.Instance?.CurrentState == GameUIManager.State.None &&
            Cursor.visible && !_cursorChangedThisFrame && Input.GetMouseButtonDown(0))
        {
            ToggleCursor(false);
        }
        // restart
        else if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.R))
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        if (GameUIManager.Instance?.CurrentState != GameUIManager.State.None)
        {
            return;
        }

        HighlightedItem = CheckItem();
        if (HighlightedItem != null)
        {
            GameUIManager.ShowInteractHint(HighlightedItem);
        }

        if (Input.GetButtonDown("Interact") && HighlightedItem != null)
        {
            HighlightedItem.Interact();
        }

        Vector2 mouseDelta = new Vector2(Input.GetAxisRaw("Mouse X"), Input.GetAxisRaw("Mouse Y"));
        // With Sensitivity 1 and Smoothing 2, a raw delta of 1 becomes 2; the lerp at 1/Smoothing
        // = 0.5 moves smooth from 0 to 1, then 1.5 and 1.75, nearing 2 while input holds steady.
        mouseDelta = Vector2.Scale(mouseDelta, new Vector2(Sensitivity * Smoothing, Sensitivity * Smoothing));
        smooth.x = Mathf.Lerp(smooth.x, mouseDelta.x, 1f / Smoothing);
        smooth.y = Mathf.Lerp(smooth.y, mouseDelta.y, 1f / Smoothing);
        mouseLook += smooth;

        // clamp the vertical rotation
        mouseLook.y = Mathf.Clamp(mouseLook.y, minYRotation, maxYRotation);
        mouseLook.x = Mathf.Clamp(mouseLook.x, minXRotation, maxXRotation);

        // t is deltaTime * 5, about 0.083 at 60 fps, so the view follows the parent's turning over
        // several frames instead of snapping.
        _smoothedParentRotation = Quaternion.Slerp(_smoothedParentRotation, transform.parent.rotation, (Time.deltaTime * 5));
        // Pitch is negated so moving the mouse up tilts the view up, since a positive rotation
        // about X looks down in Unity.
        transform.rotation = _smoothedParentRotation * Quaternion.Euler(-mouseLook.y, mouseLook.x, 0);

        transform.parent.TransformPoint(_localPosition);

        Sensitivity = _startSens;

        _cursorChangedThisFrame = false;
    }

    private RepairEntity CheckItem()
    {
        Ray ray = new Ray(transform.position, transform.forward);

        // Reach is 3 units and trigger colliders count; only a DisableEntity or RadioEntity on the
        // hit collider qualifies.
        if (Physics.Raycast(ray, out RaycastHit raycastHit, 3, InteractMask, QueryTriggerInteraction.Collide))
        {
            RepairEntity repairEntity = raycastHit.collider.GetComponent<DisableEntity>();
            if (repairEntity == null)
            {
                repairEntity = raycastHit.collider.GetComponent<RadioEntity>();
            }

            if (repairEntity == null)
            {
                return null;
            }

            return repairEntity;
        }

        return null;
    }
}
