/*
 * Shows a title screen until the first key press or StartGame call, then works as a pause menu.
 * Starting and resuming both set the UI manager's state to None.
 */
using UnityEngine;

public class MainMenuPanel : MenuPanel
{
    [SerializeField]
    private GameObject _buttonsGroup;

    private bool _gameStarted;

    protected override void OnPanelEnable()
    {
        base.OnPanelEnable();
        // The buttons appear only once the game has started; before that, any key starts it.
        _buttonsGroup.SetActive(_gameStarted);
    }

    public void StartGame()
    {
        if (_gameStarted)
        {
            ResumeGame();
            return;
        }

        _gameStarted = true;
        GameUIManager.Instance.ChangeState(GameUIManager.State.None);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    protected override void HandleInput()
    {
        if (_gameStarted)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ResumeGame();
            }
        }
        else if (Input.anyKeyDown)
        {
            StartGame();
        }
    }

    private void ResumeGame()
    {
        GameUIManager.Instance.ChangeState(GameUIManager.State.None);
    }
}
