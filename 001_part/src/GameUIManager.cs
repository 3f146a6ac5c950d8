/*
 * Holds the game's UI state, money and item inventory, and picks which MenuPanel is shown.
 * ChangeState maps each State to a panel through the CurrentMenu setter, which hides the old
 * panel, shows the new one, and then shows or hides the cursor. Update passes per-frame input to
 * the current menu in every state except None; in None, Escape opens the main menu. The inventory
 * is a list of item and quantity pairs, and AddItemToInventory and RemoveItemFromInventory keep
 * one pair per item. Static helpers show an interact hint that fades out and a game-over panel
 * that fades in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameUIManager : MonoBehaviour
{
	private const string SceneName = "GameUI";

	public enum State
	{
		None,
		MainMenu,
		TruckStop,
		Inventory
	}

	/// <summary>
	/// Starts at 50; UpdateMoney never lets it drop below 0.
	/// </summary>
	public int Money { get; private set; } = 50;
	public List<ItemQuantityPair> InventoryItems = new List<ItemQuantityPair>();

	/// <summary>
	/// As far as I know this requires you to have the GameUI scene open in the editor
	/// </summary>
	private static GameUIManager _instance;
	/// <summary>
	/// Loads the GameUI scene additively and then searches for the manager. An additive LoadScene
	/// finishes on a later frame, so the search can return null, and each access made while
	/// _instance is null starts another load. ShowInteractHint and ShowGameOver return early when
	/// this is null.
	/// </summary>
	public static GameUIManager Instance
	{
		get
		{
			if (_instance == null)
			{
				Debug.Log("Loading game ui scene...");
				SceneManager.LoadScene(SceneName, LoadSceneMode.Additive);
				Debug.Log("Finsing GameUIManager...");
				_instance = FindObjectOfType<GameUIManager>();
				Debug.Log("GameUIManager " + (_instance == null ? "not found!" : "found!"));
			}

			return _instance;
		}
	}

	[SerializeField] private MainMenuPanel _mainMenu = null;
	[SerializeField] private CarStatsPanel _carStatsPanel = null;
	[SerializeField] private TruckStopPanel _truckStopMenu = null;
	[SerializeField] private InventoryPanel _inventoryMenu = null;

	public State CurrentState { get; private set; } = State.None;
	public PlayerCar PlayerCar { get; set; }

	//for testing
	public TruckStop TempTruckStop;

	private MenuPanel _currentMenu;

	private List<ItemData> _allItemData;

	/// <summary>
	/// Toggle(true) runs the panel's OnPanelEnable, so assigning the panel that is already current
	/// hides it and then sets it up again.
	/// </summary>
	public MenuPanel CurrentMenu
	{
		get => _currentMenu;
		private set
		{
			_currentMenu?.Toggle(false);

			_currentMenu = value;
			_currentMenu?.Toggle(true);
		}
	}

	public List<ItemData> AllItemData
	{
		get
		{
			// Imported on first access and then cached.
			if (ReferenceEquals(_allItemData, null))
				_allItemData = new ItemDataImport().Import();

			return _allItemData;
		}
	}

	private void Awake()
	{
		// The first manager to wake claims the slot. All panels are hidden first, so the main menu
		// is the only one visible after ChangeState.
		if (_instance == null)
			_instance = this;

		_mainMenu.Toggle(false);

		_carStatsPanel.Toggle(false);

		_truckStopMenu.Toggle(false);

		_inventoryMenu.Toggle(false);

		ChangeState(State.MainMenu);
	}

	void Start ()
	{
	}
	
	void Update ()
	{
		if (CurrentState == State.None)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
				ChangeState(State.MainMenu);
		}
		else
		{
			CurrentMenu?.UpdateMenu();
		}

		// ShowInteractHint sets this to 1.5, and it drops by 2 per second. It falls below 1 after
		// 0.25 s, and then the alpha drops by 2 per second, so the hint is gone about 0.75 s after
		// the last call.
		_hideInteract -= Time.deltaTime * 2;

		if (_hideInteract < 1)
			_interactPanel.alpha -= Time.deltaTime * 2;

	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void ChangeState(State newState)
	{
		CurrentState = newState;

		switch (newState)
		{
			case State.None:
				// None is the driving state, and the car stats panel stays on screen as the HUD.
				CurrentMenu = _carStatsPanel;
				break;

			case State.MainMenu:
				CurrentMenu = _mainMenu;
				break;

			case State.TruckStop:
				CurrentMenu = _truckStopMenu;
				break;

			case State.Inventory:
				CurrentMenu = _inventoryMenu;
				break;
		}

		// The cursor is visible in every menu state and hidden only in None.
		CameraController.Instance?.ToggleCursor(CurrentState != State.None);
	}

	public void OpenRepairMenu(RepairEntity repairEntity)
	{
		_inventoryMenu.InteractedRepairTarget = repairEntity;

		ChangeState(State.Inventory);
	}

	public void OpenTruckStopMenu(TruckStop truckStop, PlayerCar playerCar)
	{
		_truckStopMenu.InteractedTruckStop = truckStop;

		// Only a positive balance is added. The stop is then emptied, so a second visit pays
		// nothing.
		if (truckStop.Money  > 0)
			UpdateMoney(truckStop.Money);

		truckStop.Money = 0;

		_truckStopMenu.PlayerCar = playerCar;

		ChangeState(State.TruckStop);
	}

	public void UpdateMoney(int change)
	{
		Money += change;

		// Spending more than the balance leaves it at 0 rather than negative.
		if (Money < 0)
			Money = 0;

	}

	/// <summary>
	/// Builds a list of pairs with a use of the given type. A pair is added once even if several of
	/// its uses match, because the break ends the search.
	/// </summary>
	public List<ItemQuantityPair> GetOwnedItemsOfType(ItemData.Use type)
	{
		var owned = new List<ItemQuantityPair>();

		foreach (var pair in InventoryItems)
		{
			var uses = pair.ItemData.Uses;

			for (int i = 0; i < uses.Length; i++)
			{
				if (uses[i].Use == type)
				{
					owned.Add(pair);
					break;
				}
			}
		}

		return owned;
	}

	public int GetOwnedQuantityOfItem(ItemData itemData)
	{
		foreach (var pair in InventoryItems)
		{
			if (pair.ItemData == itemData)
				return pair.Quantity;
		}

		return 0;
	}

	public void AddItemToInventory(ItemData itemData)
	{
		foreach (var pair in InventoryItems)
		{
			if (pair.ItemData == itemData)
			{
				pair.Quantity++;
				return;
			}
		}

		InventoryItems.Add(new ItemQuantityPair()
		{
			ItemData = itemData,
			Quantity = 1
		});
	}

	public void RemoveItemFromInventory(ItemData itemData)
	{
		ItemQuantityPair remove = null;
		foreach (var pair in InventoryItems)
		{
			if (pair.ItemData == itemData)
			{
				pair.Quantity--;

				// Removal waits until after the loop, because the list can't change while it is
				// being enumerated.
				if (pair.Quantity <= 0)
				{
					remove = pair;
				}

				break;
			}
		}

		// Nothing changes if the item isn't owned.
		if (!ReferenceEquals(null, remove))
			InventoryItems.Remove(remove);
	}

#region display next

	public static void ShowInteractHint(RepairEntity ent)
	{
		if (Instance == null)
			return;

		// A value of 1.5 keeps the hint at full alpha for 0.25 s before it starts to fade.
		Instance._hideInteract = 1.5f;
		Instance._interactPanel.alpha = 1f;
		Instance._interactText.text = ent.InteractText;
	}

	[SerializeField] private CanvasGroup _interactPanel;
	[SerializeField] private Text _interactText;
	private float _hideInteract;

	public static void ShowGameOver(string reason)
	{
		if (Instance == null)
			return;

		Instance.__gameOverText.text = reason;

		Instance.StartCoroutine(Instance.GameOverCo());
	}


	private System.Collections.IEnumerator GameOverCo()
	{
		float a = 0f;

		// Raises the alpha by 0.5 per second, so the panel takes about two seconds to fade in.
		while (a < 1f)
		{
			_gameOverPanel.alpha = a;

			yield return null;

			a += Time.deltaTime * 0.5f;
		}
	}

	[SerializeField] private CanvasGroup _gameOverPanel;
	[SerializeField] private Text __gameOverText;

	#endregion
}
