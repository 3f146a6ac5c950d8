using UnityEngine;

/// <summary>
/// A base class for any panel the player can interact with
/// </summary>
public abstract class MenuPanel : MonoBehaviour 
{
	protected abstract void HandleInput();

	public virtual void UpdateMenu()
	{
		HandleInput();
	}

	public virtual void Toggle(bool enable)
	{
		// Hiding only deactivates; OnPanelEnable runs only on show.
		gameObject.SetActive(enable);

		if (enable)
			OnPanelEnable();
	}

	public virtual void ClosePanel()
	{
		GameUIManager.Instance.ChangeState(GameUIManager.State.None);
	}

	protected virtual void OnPanelEnable()
	{
	}
}
