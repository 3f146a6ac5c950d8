/*
 * Drives the game through the test host's text commands to check the main menu. The start screen
 * only waits for any key, which starts driving and locks the cursor. Escape then toggles a menu
 * with buttons, and its Start and Quit buttons are hit by moving the pointer to a screen position
 * and clicking.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void OpensOnTheMenuThenAnyKeyDrivesAndEscapeToggles()
	{
		var world = new World();
		var screen = world.Run("show");
		Assert.Equal(GameUIManager.State.MainMenu, world.UI.CurrentState);
		Assert.Contains("press any key", screen);
		Assert.DoesNotContain("Buttons/Start", screen);

		screen = world.Run("hold Space 1", "show");
		Assert.Equal(GameUIManager.State.None, world.UI.CurrentState);
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
		// Seven matches, one per repair part in the car's stats panel, each shown at full health.
		Assert.Equal(7, System.Text.RegularExpressions.Regex.Matches(screen, "RepairStat\\(Clone\\)/Health: 100").Count);
		Assert.DoesNotContain("press any key", screen);

		screen = world.Run("hold Escape 1", "show");
		Assert.Equal(GameUIManager.State.MainMenu, world.UI.CurrentState);
		Assert.Contains("Buttons/Start/Label: Start", screen);
		Assert.True(Cursor.visible);

		world.Run("hold Escape 1");
		Assert.Equal(GameUIManager.State.None, world.UI.CurrentState);
	}

	[Fact]
	public void StartResumesAndQuitQuits()
	{
		var world = new World();
		world.Run("hold Space 1", "hold Escape 1", "point 640 400", "click");
		Assert.Equal(GameUIManager.State.None, world.UI.CurrentState);
		world.Run("hold Escape 1", "point 640 320", "click");
		Assert.True(StandIn.QuitRequested);
	}
}
