/*
 * Tests the player's scanner and movement. PlayerTests covers the wheel and right-click settings
 * with their bounds, a wall scan whose dots, points and pings must agree, and the spawning of
 * packages on distinct PackagePoint objects. MovementTests covers walking, sprinting, backing up,
 * mouse turning, locked movement and falling; its Fall helper counts frames until the player
 * reaches the floor.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void WheelAndRightClickChangeScanSettingsWithinTheirBoundsButNotWhileScanning()
    {
        Mechanics player = Game.Live();
        Game.Run("wait 0.1");
        // Defaults: 25 × 25 dots at a scale of 5 × 5.
        Assert.Contains("SCAN RESOLUTION : 25 x 25", Game.Hud);
        Assert.Contains("SCAN SCALE : 5 x 5", Game.Hud);

        // The wheel changes the scale by 1 per step with a beep; thirty steps down stop at 0.1.
        Game.Run("scroll 1");
        Assert.True(player.beep2.isPlaying);
        Game.Run("wait 0.1");
        Assert.Contains("SCAN SCALE : 6 x 6", Game.Hud);
        for (int i = 0; i < 30; i++)
        {
            Game.Run("scroll -1");
        }
        Assert.Equal(0.1f, player.XScale, 3);

        // After a right click the wheel changes resolution instead: a step down from 25 is refused
        // and sixty steps up stop at 80.
        Game.Run("press Mouse1", "scroll -1");
        Assert.Equal(25, player.XDots);
        for (int i = 0; i < 60; i++)
        {
            Game.Run("scroll 1");
        }
        Game.Run("wait 0.1");
        Assert.Contains("SCAN RESOLUTION : 80 x 80", Game.Hud);

        // During a scan the wheel is ignored, so YDots stays 80.
        Game.Run("press Mouse0", "scroll -1");
        Assert.Equal(80, player.YDots);
        Assert.Contains("SCANNING...", Game.Hud);

        // Escape leaves for the menu.
        Game.Run("press Escape", "wait 0.1");
        Assert.Equal("Menu", Application.loadedLevelName);
    }

    [Fact]
    public void ClickScansTheWallWithItsTagColourAndCountsPings()
    {
        Mechanics player = Game.Live();
        // From z 10 at a yaw of 270 the player faces the Left Wall; Dots collects the dot
        // renderers whose grandparent is that wall.
        Game.Place(new Vector3(0, 0, 10), 270);
        PointMetaData wall = GameObject.FindGameObjectsWithTag("Green Surface").First(o => o.name == "Left Wall").GetComponent<PointMetaData>();
        Renderer[] Dots() => Object.FindObjectsOfType<Renderer>().Where(r => r.gameObject.name == "Dot Mesh" && r.transform.parent.parent == wall.transform).ToArray();
        int hitsBefore = wall.pointsReceived, dotsBefore = Dots().Length, pingsBefore = player.pingsTemp;
        Game.Run("press Mouse0");
        Assert.True(player.GetComponent<PlayerMovement>().disableMovement);
        Game.Run("wait 1.5");
        Assert.False(player.GetComponent<PlayerMovement>().disableMovement);
        // The dots added by this scan number between 1 and 625 (25 × 25) and all use "Green Glow",
        // and the wall's points and pingsTemp each rise by exactly that count, which
        // pingsInLast10Seoncds reports 10 s later.
        Renderer[] dots = Dots().Skip(dotsBefore).ToArray();
        Assert.InRange(dots.Length, 1, 625);
        Assert.All(dots, d => Assert.Equal("Green Glow", d.material.name));
        Assert.Equal(hitsBefore + dots.Length, wall.pointsReceived);
        Assert.Equal(pingsBefore + dots.Length, player.pingsTemp);
        Game.Run("wait 10");
        Assert.Equal(pingsBefore + dots.Length, player.pingsInLast10Seoncds);

        // With movement locked, a click must add no points.
        player.GetComponent<PlayerMovement>().disableMovement = true;
        Game.Run("press Mouse0", "wait 1.5");
        Assert.Equal(hitsBefore + dots.Length, wall.pointsReceived);
    }

    [Fact]
    public void ThreePackagesSpawnAtDifferentPoints()
    {
        Game.Open("Level");
        Vector3[] points = GameObject.FindGameObjectsWithTag("PackagePoint").Select(p => p.transform.position).ToArray();
        Vector3[] packages = Object.FindObjectsOfType<TargetPackage>().Select(p => p.transform.position).ToArray();
        Assert.Equal(3, packages.Length);
        // Each package sits on a PackagePoint position, and no two share one.
        Assert.All(packages, p => Assert.Contains(p, points));
        Assert.Equal(3, packages.Distinct().Count());
    }
}

public class MovementTests
{
    // Frames until the player, dropped from the given height, stands on the floor.
    static int Fall(float height, string keys)
    {
        // The player is dropped at the given height above z 5 with its velocity cleared; frames of
        // 0.0167 s, holding the keys if any are given, are counted until y falls to 0.2 or 600
        // frames have passed.
        Game.Place(new Vector3(0, height, 5), 0);
        Game.Find<Rigidbody>().velocity = Vector3.zero;
        int frames = 0;
        while (Game.Find<Mechanics>().transform.position.y > 0.2f && frames < 600)
        {
            Game.Run(keys == "" ? "wait 0.0167" : "hold " + keys + " 0.0167");
            frames++;
        }
        return frames;
    }

    [Fact]
    public void KeysMoveAlongTheFacingAndTheMouseTurnsAndFallsLandForward()
    {
        Mechanics player = Game.Live();
        PlayerMovement movement = player.GetComponent<PlayerMovement>();
        Game.Place(new Vector3(0, 0, 5), 0);
        // At a yaw of 0, W moves the player along +z by more than 1 in a second with x unchanged,
        // and sets walking until the player stops.
        Game.Run("hold W 1");
        float walked = player.transform.position.z - 5;
        Assert.True(walked > 1);
        Assert.Equal(0, player.transform.position.x, 2);
        Assert.True(movement.selfBodyAnimator.GetBool("walking"));
        Game.Run("wait 1");
        Assert.False(movement.selfBodyAnimator.GetBool("walking"));
        Game.Place(new Vector3(0, 0, 5), 0);
        // Sprinting must go more than 1.5 times as far as walking; holding S then brings the
        // player back below the walked distance.
        Game.Run("hold W LeftShift 1");
        Assert.True(player.transform.position.z - 5 > walked * 1.5f);
        Game.Run("wait 1", "hold S 1");
        Assert.True(player.transform.position.z - 5 < walked);

        // The turn sets the yaw to 90 and the camera's local pitch to −10.
        Game.Run("turn 90 10");
        Assert.Equal(90, player.transform.eulerAngles.y, 3);
        Assert.Equal(-10, movement.attachedCamera.transform.localEulerAngles.x, 3);
        Game.Run("wait 1");
        Vector3 standing = player.transform.position;
        // With movement locked, neither keys nor turning may move the player.
        movement.disableMovement = true;
        Game.Run("hold W 1", "turn 90 0");
        Assert.True(Vector3.Distance(standing, player.transform.position) < 0.1f);
        Assert.Equal(90, player.transform.eulerAngles.y, 3);
        movement.disableMovement = false;

        // A drop from 3 must land at or below 0.2 and past z 5.5.
        Fall(3, "");
        Game.Run("wait 0.5");
        Assert.InRange(player.transform.position.y, 0, 0.2f);
        Assert.True(player.transform.position.z > 5.5f);
        // Holding LeftControl must reach the floor in fewer frames than a plain drop from 10.
        Assert.True(Fall(10, "LeftControl") < Fall(10, ""));
    }
}
