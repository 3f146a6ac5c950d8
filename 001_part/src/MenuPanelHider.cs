/*
 * Caches all child MenuPanels, including inactive ones, whenever the editor validates this
 * component.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MenuPanelHider : MonoBehaviour 
{
	private MenuPanel[] _menuPanels;
	private GameObject _currentSelection;


	void OnValidate()
	{
		_menuPanels = GetComponentsInChildren<MenuPanel>(true);
	}
}
