/*
 * Moves a storm wall along +Z toward the player and kills the player once the camera falls behind
 * it; nothing moves while the UI is open.
 */
using UnityEngine;

public class DustStorm : MonoBehaviour
{
    [SerializeField]
    private float _stormSpeed = 10f;
    [SerializeField]
    private int _speedBoostDistance = 800;
    private bool _gameOver;

    private void Update()
    {
        if (GameUIManager.Instance?.CurrentState != GameUIManager.State.None)
        {
            return;
        }

        float playerZ = CameraController.Instance.transform.position.z;
        // With _speedBoostDistance 800, a 1600-unit lead gives 1 + max(0, 2 - 1) = 2, so speed
        // doubles to 20; any lead up to 800 keeps the base 10.
        float playerStormZ = playerZ - transform.position.z;

        // speed the storm up when the player gets far ahead of it
        float finalSpeed = _stormSpeed * (1f + Mathf.Max(0f, playerStormZ / _speedBoostDistance - 1f));
        // The storm holds still until the player passes z = 400.
        if (playerZ < 400f)
        {
            finalSpeed = 0f;
        }

        // move
        transform.position += Vector3.forward * finalSpeed * Time.deltaTime;

        // caught by the storm
        if (playerStormZ < 0 && !_gameOver)
        {
            // Set before KillPlayer so the death fires once, not every later frame.
            _gameOver = true;
            Player.KillPlayer("The Storm Took You");
        }
    }
}
