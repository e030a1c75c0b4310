/*
 * Checks the menu's cursor state, the gating of Start on the controls having been viewed, the
 * stored flag and Quit, and then the level's timed boot messages, its single scan and the freeing
 * of movement.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuAndBootTests
{
    [Fact]
    public void StartWaitsForTheControlsFlagWhichLastsAndQuitEnds()
    {
        Game.Open("Menu");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);

        // Start stays on the menu and shows the must-view-controls panel until Controls has been
        // clicked, which stores viewed_controls = 1.
        Game.Run("click Start");
        Assert.Equal("Menu", Application.loadedLevelName);
        Assert.True(Game.Find<UIManager>().mustViewControls.activeSelf);

        Game.Run("click Controls");
        PlayerPrefs.Forget();
        Assert.Equal(1, PlayerPrefs.GetInt("viewed_controls", 0));
        Game.Run("click Start");
        Assert.Equal("Level", Application.loadedLevelName);

        Application.LoadLevel("Menu");
        Game.Run("wait 0.1", "click Quit");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void BootStepsThroughItsMessagesScansOnceAndFreesMovementAt15()
    {
        Game.Open("Level");
        PlayerMovement movement = Game.Find<PlayerMovement>();
        Game.Run("wait 1.5");
        Assert.Equal("<color=green>BOOTING!", Game.Hud);
        Game.Run("wait 1");
        Assert.Contains("NO INITIALISATION MODULE", Game.Hud);
        Assert.True(Game.Find<Mechanics>().scanning);
        Game.Run("wait 2.5");
        Assert.Contains("LOCATE PACKAGES OF INTEREST", Game.Hud);
        Assert.InRange(Object.FindObjectsOfType<Renderer>().Count(r => r.gameObject.name == "Dot Mesh"), 100, 400);
        // By 1.5 + 1 + 2.5 + 9.9 = 14.9 s movement is still locked; 0.2 s later it is free and the
        // HUD is empty.
        Game.Run("wait 9.9");
        Assert.True(movement.disableMovement);
        Game.Run("wait 0.2");
        Assert.False(movement.disableMovement);
        Assert.Equal("", Game.Hud);
        Game.Run("wait 1");
        Assert.Contains("SCAN RESOLUTION", Game.Hud);
    }
}
