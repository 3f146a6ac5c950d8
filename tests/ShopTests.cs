/*
 * Checks the gas stop shop and the item file it sells from. A helper drives forward until a stop's
 * safe zone opens the shop. The shop pays the stop's money to the player, cuts the engine and
 * lists the stock, and rows are then picked by pointer and clicked to buy. The import test
 * rewrites the shipped CSV in place and puts the original text back in a finally block.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
	/// <summary>Drives from the start into the first gas stop, whose safe zone opens the shop.</summary>
	public static TruckStop DriveIntoFirstStop(World world)
	{
		world.Run("hold Space 1", "wait 60");
		// The first stop is the one with the smallest z, since the road and its chunks run along
		// +z.
		var stop = Object.FindObjectsOfType<TruckStop>().OrderBy(s => s.transform.position.z).First();
		// Drives in bursts until the shop opens, giving up after 100 so that a stop never reached
		// fails the assertion instead of looping forever.
		for (int i = 0; i < 100 && world.UI.CurrentState != GameUIManager.State.TruckStop; i++) world.Run("hold Vertical=1 10");
		Assert.Equal(GameUIManager.State.TruckStop, world.UI.CurrentState);
		return stop;
	}

	[Fact]
	public void TheStopOpensTheShopAndSellsItsStock()
	{
		var world = new World();
		world.Run("wait 1");
		var stop = Object.FindObjectsOfType<TruckStop>().OrderBy(s => s.transform.position.z).First();
		int stopMoney = stop.Money;
		// A stop holds a multiple of 25 between 50 and 150.
		Assert.InRange(stopMoney, 50, 150);
		Assert.Equal(0, stopMoney % 25);
		DriveIntoFirstStop(world);
		// Entering pays the stop's money on top of the starting 50 and empties the stop, so a
		// later visit pays nothing.
		Assert.Equal(50 + stopMoney, world.UI.Money);
		Assert.Equal(0, stop.Money);
		// The engine is off and no wheel gets torque, so the car coasts to a standstill within 100
		// waits.
		Assert.False(world.Car.EngineOn);
		Assert.All(world.Car.axleInfos, axle => Assert.Equal((0f, 0f), (axle.leftWheel.motorTorque, axle.rightWheel.motorTorque)));
		world.Run("wait 100");
		Assert.Equal(0f, world.Car.GetVelocity().magnitude, 1);

		var screen = world.Run("show");
		foreach (var pair in stop.AvailableItems)
			Assert.Contains($"Row(Clone)/Name: {pair.ItemData.Name}\n  TruckStop/List/Content/Row(Clone)/Price: ${pair.ItemData.BasePrice}\n  TruckStop/List/Content/Row(Clone)/Quantity: x {pair.Quantity}", screen.Replace("\r", ""));

		var first = stop.AvailableItems[0];
		screen = world.Run("row 1", "wait 1", "show");
		Assert.Contains("Info/ItemName: " + first.ItemData.Name, screen);
		Assert.Contains("Info/Owned: x 0", screen);
		Assert.Contains("Info/Money: $" + world.UI.Money, screen);
		foreach (var use in first.ItemData.Uses) Assert.Contains($"UsePair(Clone)/Use: {use.Use}\n  TruckStop/Info/Uses/UsePair(Clone)/Amount: +{use.Effect}", screen.Replace("\r", ""));

		// Money is topped up so both purchases succeed. Each click buys one unit of the row under
		// the pointer at its base price and takes one off that row's stock.
		world.UI.UpdateMoney(500);
		int money = world.UI.Money, firstCount = first.Quantity, secondCount = stop.AvailableItems[1].Quantity;
		var second = stop.AvailableItems[1];
		screen = world.Run("click", "row 2", "click", "show");
		Assert.Equal(money - first.ItemData.BasePrice - second.ItemData.BasePrice, world.UI.Money);
		Assert.Equal(firstCount - 1, first.Quantity);
		Assert.Equal(secondCount - 1, second.Quantity);
		Assert.Equal(1, world.UI.GetOwnedQuantityOfItem(first.ItemData));
		Assert.Contains("Info/Owned: x 1", screen);
		Assert.Contains($"Quantity: x {secondCount - 1}", screen);

		// With no money, a click buys nothing, and both the stock and the owned count stay as they
		// were.
		world.UI.UpdateMoney(-10000);
		Assert.Equal(0, world.UI.Money);
		world.Run("row 1", "click");
		Assert.Equal(firstCount - 1, first.Quantity);
		Assert.Equal(1, world.UI.GetOwnedQuantityOfItem(first.ItemData));

		// Escape leaves the shop and restarts the engine.
		world.Run("hold Escape 1");
		Assert.Equal(GameUIManager.State.None, world.UI.CurrentState);
		Assert.True(world.Car.EngineOn);

		// Moving the car 60 away and back re-enters the zone, which reopens the shop. The stop has
		// already paid out, so money stays 0.
		world.Car.transform.position = stop.transform.position + new Vector3(0, 2, 60);
		world.Run("wait 3");
		world.Car.transform.position = stop.transform.position + Vector3.up * 2;
		world.Run("wait 3");
		Assert.Equal(GameUIManager.State.TruckStop, world.UI.CurrentState);
		Assert.Equal(0, world.UI.Money);
		Assert.Contains("Info/ItemName: " + first.ItemData.Name, world.Run("row 1", "wait 1", "show"));
	}

	[Fact]
	public void TheShippedItemsCoverEveryPartAndSomeHaveTwoUses()
	{
		// Reads the shipped item file. Every part type needs at least one item that repairs it,
		// and at least one item has two uses.
		var items = new ItemDataImport().Import();
		foreach (var use in new[] { ItemData.Use.Hull, ItemData.Use.Wing, ItemData.Use.Engine, ItemData.Use.Skis })
			Assert.Contains(items, i => i.Uses.Any(u => u.Use == use && u.Effect > 0));
		Assert.Contains(items, i => i.Uses.Length == 2);
	}

	[Fact]
	public void ImportSkipsCommentsBlankAndShortRowsAndKeepsUnknownUsesAsNull()
	{
		// The importer reads the CSV under Resources beside the test binaries, and the shipped
		// text is kept for the finally block.
		var path = Path.Combine(System.AppContext.BaseDirectory, "Resources", "ItemData.csv");
		var shipped = File.ReadAllText(path);
		try
		{
			// The rows are a '#' comment, a blank line, a row without an effect, a plain row, a
			// row with an unknown use and a row with two use pairs.
			File.WriteAllText(path, "# a comment,1,Hull,5\n\nRope,5,Hull\nTape,10,Hull,15\nGizmo,9,Flux,5\nKit,45,Hull,30,Wing,20\n");
			var items = new ItemDataImport().Import();
			// Only the last three rows survive. Gizmo's unknown use becomes Null with effect 0
			// even though its row gives 5.
			Assert.Equal(new[] { "Tape", "Gizmo", "Kit" }, items.Select(i => i.Name));
			Assert.Equal(10, items[0].BasePrice);
			Assert.Equal(ItemData.Use.Null, items[1].Uses[0].Use);
			Assert.Equal(0, items[1].Uses[0].Effect);
			Assert.Equal(new[] { (ItemData.Use.Hull, 30), (ItemData.Use.Wing, 20) }, items[2].Uses.Select(u => (u.Use, u.Effect)));

			File.WriteAllText(path, "# nothing here\n");
			// A file with no data rows gives null rather than an empty array.
			Assert.Null(new ItemDataImport().Import());
		}
		finally { File.WriteAllText(path, shipped); }
	}
}
