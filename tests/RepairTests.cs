/*
 * Checks repairing, the item inventory, the car's part readout and damage by driving the game
 * through the test world and reading its printed screen. Parts are looked up by name and given a
 * set health, and items are added straight into the inventory. Interact on a part opens the
 * inventory filtered to that part, and clicks use the row under the pointer on it. Hits sent
 * through the host damage the main parts, and once all four are broken a hit ends the run and the
 * scene reloads.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RepairTests
{
	/// <summary>
	/// Items and parts are found by display name; First throws when no entry has that name, so a
	/// renamed item fails the test here rather than later.
	/// </summary>
	static ItemData Item(World world, string name) => world.UI.AllItemData.First(i => i.Name == name);
	static RepairEntity Part(World world, string name) => world.Car.AllRepairEntities.First(p => p.Name == name);

	/// <summary>Leaves the car by its door and turns to face the hull part beside the player.</summary>
	static Player FaceTheHull(World world)
	{
		// The mouse amounts and waits depend on where the car and camera start, and the assertion
		// below catches any drift before a test relies on the hull being highlighted.
		world.Run("hold MouseX=-2 12", "wait 10", "hold Interact 1", "wait 2", "hold MouseX=-0.9 1", "wait 3");
		var player = Object.FindObjectOfType<Player>();
		Assert.Equal("Hull", player.HighlightedItem.Name);
		return player;
	}

	[Fact]
	public void InteractOnAPartOpensTheInventoryAndUseRepairsItCappedAt100()
	{
		var world = new World();
		// Leaves the menu and waits before the part and the inventory are set up.
		world.Run("hold Space 1", "wait 60");
		var hull = Part(world, "Hull");
		// Health 60 leaves a gap of 40 to the cap, so each use below can be checked against the
		// limit of 100.
		hull.health = 60;
		// Two plates and the tape fit the hull; the spark plug is added so the list can be shown
		// to leave out an item with no hull use.
		foreach (var name in new[] { "Hull Plate", "Hull Plate", "Duct Tape", "Spark Plug" }) world.UI.AddItemToInventory(Item(world, name));
		FaceTheHull(world);

		// Interact opens the inventory for the highlighted part, and moving onto the first row
		// fills the info panel with that item's effect on the part.
		var screen = world.Run("hold Interact 1", "row 1", "wait 1", "show");
		Assert.Equal(GameUIManager.State.Inventory, world.UI.CurrentState);
		Assert.Contains("Inventory/List/Content/Row(Clone)/Name: Hull Plate", screen);
		Assert.Contains("Inventory/List/Content/Row(Clone)/Name: Duct Tape", screen);
		Assert.DoesNotContain("Row(Clone)/Name: Spark Plug", screen);
		Assert.Contains("Inventory/Info/Part: Hull", screen);
		Assert.Contains("Inventory/Info/PartHealth: 60", screen);
		// The increment is the gain clipped to the cap: 100 − 60 = 40, so the plate's effect is at
		// least 40.
		Assert.Contains("Inventory/Info/Increment: +40", screen);
		Assert.Contains("Inventory/Info/Uses/UsePair(Clone)/Use: Hull", screen);

		// One click uses a plate, which takes the hull to the cap and spends one of the two
		// plates.
		world.Run("click");
		Assert.Equal(100f, hull.health);
		Assert.Equal(1, world.UI.GetOwnedQuantityOfItem(Item(world, "Hull Plate")));
		// A second click with the hull already at 100 spends nothing.
		world.Run("click");
		Assert.Equal(1, world.UI.GetOwnedQuantityOfItem(Item(world, "Hull Plate")));

		// Moving to row 2 and back refreshes the info panel, which now shows 100 − 80 = 20.
		hull.health = 80;
		screen = world.Run("row 2", "wait 1", "row 1", "wait 1", "show");
		Assert.Contains("Inventory/Info/Increment: +20", screen);
		world.Run("click");
		Assert.Equal(100f, hull.health);
		// Using the last plate removes its entry from the inventory list and does not leave a row
		// with a count of 0.
		Assert.Equal(0, world.UI.GetOwnedQuantityOfItem(Item(world, "Hull Plate")));
		Assert.DoesNotContain(world.UI.InventoryItems, p => p.ItemData.Name == "Hull Plate");

		// With the plates gone, the first row is the duct tape, and from 90 its gain is again
		// clipped to +10.
		world.Run("row 2", "wait 1", "hold Escape 1");
		Assert.Equal(GameUIManager.State.None, world.UI.CurrentState);
		hull.health = 90;
		Assert.Contains("Inventory/Info/Increment: +10", world.Run("hold Interact 1", "row 1", "wait 1", "show"));

		// The last fitting item used up, the reopened list is empty and its hidden row under the mouse shows nothing.
		screen = world.Run("click", "hold Escape 1", "hold Interact 1", "wait 1", "show");
		Assert.Contains("Inventory/Info/PartHealth: 100", screen);
		Assert.DoesNotContain("Row(Clone)", screen);
		Assert.DoesNotContain("UsePair(Clone)", screen);
		Assert.DoesNotContain("Increment: +", screen);
	}

	[Fact]
	public void RepairStaysWithinBoundsAndTheInventoryCountsItems()
	{
		var world = new World();
		var hull = Part(world, "Hull");
		hull.health = 80;
		// Repair clamps health to 0..100: +50 from 80 stops at 100, and −500 stops at 0, where the
		// percentage also reads 0.
		hull.Repair(50);
		Assert.Equal(100f, hull.health);
		hull.Repair(-500);
		Assert.Equal(0f, hull.health);
		Assert.Equal(0f, hull.HealthPerecnt);

		var kit = Item(world, "Welding Kit");
		world.UI.AddItemToInventory(kit);
		world.UI.AddItemToInventory(kit);
		world.UI.AddItemToInventory(Item(world, "Spark Plug"));
		// An item with two hull uses is listed once for hull. The welding kit, added twice, is
		// also listed once, and it answers the wing query too. The spark plug matches neither
		// query.
		var kitAndDouble = new ItemData { Name = "Double", Uses = new[] { new ItemData.UsePair { Use = ItemData.Use.Hull, Effect = 1 }, new ItemData.UsePair { Use = ItemData.Use.Hull, Effect = 2 } } };
		world.UI.AddItemToInventory(kitAndDouble);
		Assert.Equal(new[] { "Welding Kit", "Double" }, world.UI.GetOwnedItemsOfType(ItemData.Use.Hull).Select(p => p.ItemData.Name));
		Assert.Equal(new[] { "Welding Kit" }, world.UI.GetOwnedItemsOfType(ItemData.Use.Wing).Select(p => p.ItemData.Name));
		// Counts go by entries: two adds give 2, each remove takes one off, and at 0 the kit's
		// entry is gone, leaving the spark plug and the double item.
		Assert.Equal(2, world.UI.GetOwnedQuantityOfItem(kit));
		world.UI.RemoveItemFromInventory(kit);
		Assert.Equal(1, world.UI.GetOwnedQuantityOfItem(kit));
		world.UI.RemoveItemFromInventory(kit);
		Assert.Equal(0, world.UI.GetOwnedQuantityOfItem(kit));
		Assert.Equal(2, world.UI.InventoryItems.Count);

		// The starting money is 50, as 50 − 20 = 30 shows. Spending 31 more than is held stops at
		// 0 and does not go negative.
		world.UI.UpdateMoney(-20);
		Assert.Equal(30, world.UI.Money);
		world.UI.UpdateMoney(-31);
		Assert.Equal(0, world.UI.Money);
	}
}

/// <summary>
/// Reads the stats panel that lists each part while driving.
/// </summary>
public class CarHudTests
{
	[Fact]
	public void ListsEveryPartWithItsHealthInTheGradientsColour()
	{
		var world = new World();
		var screen = world.Run("hold Space 1", "show");
		var names = world.Car.AllRepairEntities.Select(p => p.Name).ToArray();
		Assert.Equal(new[] { "Hull", "Left Turn", "Right Turn", "Engine Block", "Left Ski", "Right Ski", "Center Ski" }, names);
		foreach (var name in names) Assert.Contains("RepairStat(Clone)/Name: " + name, screen);
		world.Car.AllRepairEntities[3].health = 50;
		screen = world.Run("wait 1", "show");
		// At 50 the health text is yellow and at 0 it is red. Carriage returns are stripped so the
		// match across the name line and the health line works with any newline style.
		Assert.Contains("Name: Engine Block\n  CarStats/Stats/RepairStat(Clone)/Health: 50 RGBA(1.000, 1.000, 0.000, 1.000)", screen.Replace("\r", ""));
		world.Car.AllRepairEntities[3].health = 0;
		screen = world.Run("wait 1", "show");
		Assert.Contains("Health: 0 RGBA(1.000, 0.000, 0.000, 1.000)", screen);
	}
}

public class DamageTests
{
	/// <summary>
	/// Sums the first four parts, the hull, both turns and the engine block; the three skis are
	/// left out because hits do not reach them.
	/// </summary>
	static float RepairTotal(World world) => world.Car.AllRepairEntities.Take(4).Sum(p => p.health);

	[Fact]
	public void AHardHitDamagesTheNearestWorkingPartAndARandomOne()
	{
		var world = new World();
		// A hit of 500 leaves all four main parts whole. A hit of 1200 at the same point takes 4
		// to 6 off the hull and 6 in all across the four, and the skis stay at 100.
		world.Run("hold Space 1", "wait 60", "hit 500 1.4 0.75 0");
		Assert.Equal(400f, RepairTotal(world));
		world.Run("hit 1200 1.4 0.75 0");
		var hull = world.Car.AllRepairEntities[0];
		Assert.InRange(hull.health, 94f, 96f);
		Assert.Equal(394f, RepairTotal(world));
		Assert.All(world.Car.AllRepairEntities.Skip(4), ski => Assert.Equal(100f, ski.health));

		// With the hull broken, the same hit lands on another working part; the right turn is
		// expected to lose at least 4.
		hull.health = 0;
		var right = world.Car.AllRepairEntities[2];
		float before = right.health;
		world.Run("hit 1200 1.4 0.75 0");
		Assert.True(right.health <= before - 4);
	}

	[Fact]
	public void WithEveryPartBrokenTheNextHitBlowsTheCarUpAndTheSceneReloads()
	{
		var world = new World();
		world.Run("hold Space 1", "wait 60");
		var car = world.Car;
		var manager = Zink.ZManager.Instance;
		// The skis keep their health, so breaking the first four parts is enough for the next hit
		// to blow up the car.
		foreach (var part in car.AllRepairEntities.Take(4)) part.health = 0;
		var cam = CameraController.Instance;
		var start = cam.transform.position;
		// After the blast, the explosion plays once, the camera is disabled and turned into a
		// loose rigidbody that moves away, and the game-over panel starts fading in.
		var screen = world.Run("hit 1200", "wait 10", "show");
		Assert.Equal(1, World.Field<ParticleSystem>(car, "_Explosion").PlayCount);
		Assert.False(cam.enabled);
		Assert.NotNull(cam.GetComponent<Rigidbody>());
		Assert.True((cam.transform.position - start).magnitude > 2f);
		Assert.Contains("GameOver/Reason: Car Blew Up", screen);
		// Alpha is about 0.1 ten waits in and near 1 after 100 more, so the fade takes roughly a
		// hundred steps.
		Assert.InRange(World.Field<CanvasGroup>(world.UI, "_gameOverPanel").alpha, 0.05f, 0.15f);
		world.Run("wait 100");
		Assert.InRange(World.Field<CanvasGroup>(world.UI, "_gameOverPanel").alpha, 0.95f, 1f);

		// The reload lands between 250 and 260 steps after the hit. It destroys the old car and
		// brings a new one with full parts, the same audio manager and the main menu.
		world.Run("wait 140");
		Assert.False(car == null);
		world.Run("wait 10");
		Assert.True(car == null);
		Assert.NotNull(world.Car);
		Assert.Equal(400f, RepairTotal(world));
		Assert.Same(manager, Zink.ZManager.Instance);
		Assert.Equal(GameUIManager.State.MainMenu, world.UI.CurrentState);
		screen = world.Run("hold Space 1", "show");
		Assert.Contains("RepairStat(Clone)/Name: Hull", screen);
		Assert.Contains("Wing Sand: ", screen);
	}

	[Fact]
	public void ShiftRReloadsAtOnce()
	{
		var world = new World();
		world.Run("hold Space 1", "wait 5");
		var car = world.Car;
		// R alone does nothing; only with left shift held does the scene reload, which destroys
		// the car and makes a new one.
		world.Run("hold R 1");
		Assert.False(car == null);
		world.Run("hold LeftShift R 1");
		Assert.True(car == null);
		Assert.NotNull(world.Car);
	}
}
