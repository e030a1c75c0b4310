/*
 * Drives the creature's AI through sight, chase, loss of sight and a stop to scan; a contact kill
 * followed by a level reload; and whether player scans draw it or open a doorway. CreatureDots
 * counts the scan dots that land on a scaled-up parent, and Frames steps time in frames of about
 * 1/60 s until a condition holds.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class CreatureTests
{
    /// <summary>
    /// The dots that count are renderers named "Dot Mesh" whose parent's x scale is above 1.
    /// </summary>
    static int CreatureDots() => Object.FindObjectsOfType<Renderer>().Count(r => r.gameObject.name == "Dot Mesh" && r.transform.parent.localScale.x > 1);

    /// <summary>
    /// Gives up after 1200 frames, about 20 seconds; the caller's next assertion then reports the
    /// failure.
    /// </summary>
    static void Frames(System.Func<bool> until)
    {
        for (int i = 0; i < 1200 && !until(); i++)
        {
            Game.Run("wait 0.0167");
        }
    }

    [Fact]
    public void SightLeadsToAChaseAndLosingItToAStopAfterWhichScansDrawIt()
    {
        Mechanics player = Game.Live();
        EnemyAI creature = Game.Find<EnemyAI>();
        NavMeshAgent agent = creature.GetComponent<NavMeshAgent>();
        // At z 47, facing 180, the player is seen within 2 s and dots mark the creature; 1.2 s
        // later those dots are gone.
        Game.Place(new Vector3(0, 0, 47), 180);
        Game.Run("wait 2");
        Assert.True(creature.canSeePlayer);
        Assert.True(CreatureDots() > 0);
        Game.Run("wait 1.2");
        Assert.Equal(0, CreatureDots());

        // Once the hunt audio is on, the agent must be heading for the player and the walking flag
        // must be set.
        Frames(() => creature.huntAudio.enabled);
        Assert.Equal(player.transform.position, agent.destination);
        Assert.True(creature.attatchedAnimator.GetBool("walking"));

        // Out of sight at z −4.5, the agent keeps the player's position as its destination for 3.7
        // s; within the next 0.5 s it stops where it stands and starts scanning.
        Game.Place(new Vector3(0, 0, -4.5f), 0);
        Game.Run("wait 0.1");
        Assert.False(creature.canSeePlayer);
        Game.Run("wait 3.7");
        Assert.Equal(player.transform.position, agent.destination);
        Game.Run("wait 0.5");
        Assert.Equal(creature.transform.position, agent.destination);
        Assert.True(creature.attatchedAnimator.GetBool("scanning"));

        // A single click scan must pull the destination back to the player within the Frames
        // limit.
        Game.Run("press Mouse0");
        Frames(() => agent.destination == player.transform.position);
        Assert.Equal(player.transform.position, agent.destination);
    }

    [Fact]
    public void ContactKillsThePlayerThenTheLevelReloads()
    {
        Mechanics player = Game.Live();
        EnemyAI creature = Game.Find<EnemyAI>();
        NavMeshAgent agent = creature.GetComponent<NavMeshAgent>();
        // With two packages recovered the speed must become 3.9; the count is reset before the
        // contact part of the test.
        Game.Find<TextMenuManager>().packagesRecovered = 2;
        Game.Run("wait 0.1");
        Assert.Equal(3.9f, agent.speed, 3);
        Game.Find<TextMenuManager>().packagesRecovered = 0;

        Game.Place(new Vector3(0, 0, 47), 180);
        // The agent's speed dropping to 0 marks the kill: the player is held at z 47.5, the kill
        // noise plays, movement is disabled and the camera looks straight at the creature's
        // eyeLine.
        Frames(() => agent.speed == 0);
        Assert.Equal(47.5f, player.transform.position.z, 3);
        Assert.True(creature.killNoise.isPlaying);
        Assert.True(player.GetComponent<PlayerMovement>().disableMovement);
        Vector3 toEye = creature.eyeLine.position - player.attachedCamera.transform.position;
        Assert.True(Vector3.Distance(player.attachedCamera.transform.forward, toEye / toEye.magnitude) < 0.01f);
        Game.Run("wait 0.1");
        Assert.Contains("ASSIGNMENT FAILED.", Game.Hud);
        Assert.True(player.scanning);
        Assert.Equal(40, player.XDots);
        Game.Run("wait 2.2");
        // After 2.2 s more, the old creature reads as destroyed and "Level" is loaded again.
        Assert.False(creature);
        Assert.Equal("Level", Application.loadedLevelName);
    }

    [Fact]
    public void ScansBeforeASpotAreIgnoredAndOnlyANearDoorwayOpens()
    {
        Mechanics player = Game.Live();
        EnemyAI creature = Game.Find<EnemyAI>();
        AnimationTriger doorway = Object.FindObjectsOfType<AnimationTriger>().First(a => a.objectName == "Doorway");
        NavMeshAgent agent = creature.GetComponent<NavMeshAgent>();
        // The creature is placed at z 37 with a matching destination and turned to 180, so it has
        // no reason to move; the scan must then register pings and points on the doorway without
        // moving the creature or opening the door.
        creature.transform.position = agent.destination = new Vector3(0, 0, 37);
        creature.transform.eulerAngles = new Vector3(0, 180, 0);
        Game.Run("press Mouse0", "wait 4.5");
        Assert.True(player.pingsInLast10Seoncds > 0);
        Assert.Equal(new Vector3(0, 0, 37), creature.transform.position);
        Assert.True(doorway.GetComponent<PointMetaData>().pointsReceived > 0);
        Assert.Equal(0, doorway.animationIndex);

        // From z 35 the doorway must play its first animation, which puts the door at x 2.
        creature.transform.position = agent.destination = new Vector3(0, 0, 35);
        Game.Run("wait 4");
        Assert.Equal(1, doorway.animationIndex);
        Assert.Equal(2, doorway.transform.position.x);
    }
}
