/*
 * Checks the pickup rules for packages, then runs three deliveries to the exit through to the win
 * and the return to the menu.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PackageTests
{
    /// <summary>
    /// The positions of every TargetPackage that is currently present; the count drops once a
    /// package has been picked up.
    /// </summary>
    static Vector3[] Packages() => Object.FindObjectsOfType<TargetPackage>().Select(p => p.transform.position).ToArray();

    [Fact]
    public void FPicksUpAScannedPackageWithinReachOnlyWhileCarryingNone()
    {
        Mechanics player = Game.Live();
        Vector3[] packages = Packages();
        // From 5 units away F does nothing; from 3 units the package only shows as "Package" after
        // up to five scans of 1.5 s, by which point it has taken more than 50 points.
        Game.Place(packages[0] - new Vector3(0, 0, 5), 0);
        Game.Run("turn 0 -15", "press F");
        Assert.Equal("---", player.isOver);
        Assert.False(player.hasPackage);

        Game.Place(packages[0] - new Vector3(0, 0, 3), 0);
        Game.Run("turn 0 -9", "wait 0.1");
        Assert.Equal("---", player.isOver);
        for (int i = 0; i < 5 && player.isOver == "---"; i++)
        {
            Game.Run("press Mouse0", "wait 1.5");
        }
        Assert.True(Game.Find<TargetPackage>().GetComponent<PointMetaData>().pointsReceived > 50);
        Assert.Equal("Package", player.isOver);
        Game.Run("press F", "wait 0.1");
        Assert.True(player.hasPackage);
        Assert.Contains("RETURN PACKAGE TO EXIT", Game.Hud);

        // While one package is carried, F at a second package must leave two packages in place.
        Game.Place(packages[1] - new Vector3(0, 0, 3), 0);
        Game.Run("press F");
        Assert.Equal(2, Packages().Length);
    }

    [Fact]
    public void ThreeDeliveriesWinAndTheCreatureThenEndsInTheMenu()
    {
        Mechanics player = Game.Live();
        PlayerMovement movement = player.GetComponent<PlayerMovement>();
        Game.Place(Vector3.zero, 180);
        // At the exit with no package, the thing being looked at reads as the red warning.
        Game.Run("turn 0 -24");
        Assert.Equal("<color=red>DO NOT EXIT WITHOUT PACKAGE</color>", player.isOver);
        Vector3[] packages = Packages();
        for (int i = 0; i < 3; i++)
        {
            Game.Place(packages[i] - new Vector3(0, 0, 3), 0);
            Game.Run("press F");
            Game.Place(Vector3.zero, 180);
            Game.Run("wait 0.1");
            Assert.Equal("<color=red>Exit Doorway</color>", player.isOver);
            Game.Run("press F");
            // The first two deliveries show the count and how many remain, and lock movement for 5
            // s (locked at 4.9 s, free at 5.1 s).
            if (i < 2)
            {
                Assert.Contains("PACKAGE #" + (i + 1) + " RECOVERED.", Game.Hud);
                Assert.Contains("RECOVER REMAINING " + (2 - i) + " PACKAGES.", Game.Hud);
                Game.Run("wait 4.9");
                Assert.True(movement.disableMovement);
                Game.Run("wait 0.2");
                Assert.False(movement.disableMovement);
            }
        }
        // The third delivery shows success, keeps movement locked and makes the creature always
        // see the player; 20 s later the menu is loaded.
        Game.Run("wait 0.1");
        Assert.Contains("ASSIGNMENT COMPLETED SUCCESSFULLY.", Game.Hud);
        Assert.True(movement.disableMovement);
        Assert.True(Game.Find<EnemyAI>().constantCanSeePlayer);
        Game.Run("wait 20");
        Assert.Equal("Menu", Application.loadedLevelName);
    }
}
