/*
 * Exercises the level's ambient scripts: a timed self-destruct, renderer visibility that follows
 * the camera, footstep audio that follows walking, low-pass muffling of the creature's sounds, a
 * drifting hum and a volume weight that depends on distance and walls. Each test starts a fresh
 * level through Game, advances time and input with Game.Run command lines, and then reads the
 * fields of the scripts that Game.Find returns.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AmbientTests
{
    [Fact]
    public void SelfDestructRemovesItsObjectAfterItsTime()
    {
        Game.Open("Level");
        SelfDestruct flash = Game.Find<SelfDestruct>();
        // The two waits bracket a lifetime just under three seconds: the object is still alive at
        // 2.95 s and gone by 3.05 s, and the implicit bool of Object reads false once it is
        // destroyed.
        Game.Run("wait 2.95");
        Assert.True(flash);
        Game.Run("wait 0.1");
        Assert.False(flash);
    }

    [Fact]
    public void RendererVisibilityFollowsTheCamera()
    {
        Game.Open("Level");
        OptimiseRenderer package = Game.Find<OptimiseRenderer>();
        Assert.True(package.visible);
        // Facing the player round to a yaw of 180 must turn the package's visible flag off within
        // 0.1 s.
        Game.Find<Mechanics>().transform.eulerAngles = new Vector3(0, 180, 0);
        Game.Run("wait 0.1");
        Assert.False(package.visible);
    }

    [Fact]
    public void FootstepsFollowTheWalk()
    {
        Mechanics player = Game.Live();
        AudioSource footsteps = Game.Find<AudioMovementLinkage>().audioSource;
        Game.Place(new Vector3(0, 0, 5), 0);
        // A second of sprinting forward must raise the volume above 0.3 and put the pitch between
        // 1.2 and 2; three seconds of standing must bring the volume below 0.05 and the pitch back
        // to 1 at one decimal place.
        Game.Run("hold W LeftShift 1");
        Assert.True(footsteps.volume > 0.3f);
        Assert.InRange(footsteps.pitch, 1.2f, 2);
        Game.Run("wait 3");
        Assert.True(footsteps.volume < 0.05f);
        Assert.Equal(1, footsteps.pitch, 1);
    }

    [Fact]
    public void BlockedCreatureSoundsAreMuffledAndClearAgain()
    {
        Mechanics player = Game.Live();
        AudioLowPassFilter hunt = Game.Find<EnemyAI>().huntAudio.GetComponent<AudioLowPassFilter>();
        // The starting cutoff must lie between 500/43 − 1 and 500/41 + 1, roughly 10.6 to 13.2.
        Assert.InRange(hunt.cutoffFrequency, 500 / 43f - 1, 500 / 41f + 1);
        Game.Place(new Vector3(0, 0, 36), 0);
        Game.Run("wait 3");
        // From z 36, three seconds later, the filter must have opened above 4900.
        Assert.True(hunt.cutoffFrequency > 4900);
    }

    [Fact]
    public void HumDriftsWithinItsRanges()
    {
        Game.Live();
        AudioSource hum = Game.Find<AudioRandomizer>().GetComponent<AudioSource>();
        float volume = hum.volume;
        Assert.InRange(volume, 0.2f, 0.6f);
        Assert.InRange(hum.pitch, 0.8f, 1.2f);
        Game.Run("wait 3");
        // Over three seconds the volume must change but stay within its range.
        Assert.NotEqual(volume, hum.volume);
        Assert.InRange(hum.volume, 0.2f, 0.6f);
    }

    [Fact]
    public void VolumeWeightFollowsDistanceAndDropsWhenBlocked()
    {
        Game.Live();
        VolumeBlend blend = Game.Find<VolumeBlend>();
        UnityEngine.Rendering.Volume volume = blend.targetVolume;
        Game.Place(new Vector3(0, 0, 27.5f), 0);
        Game.Run("wait 2");
        Assert.True(volume.weight < 0.02f);
        // The weight stays near zero until the doorway is opened; then it must equal 1 − (14.5 −
        // 5) / 15, about 0.37, to two decimals.
        Object.FindObjectsOfType<AnimationTriger>().First(a => a.objectName == "Doorway").PerformAnim();
        Game.Run("wait 3");
        Assert.Equal(1 - (14.5f - 5) / 15, volume.weight, 2);
        Game.Place(new Vector3(0, 0, 39.5f), 0);
        Game.Run("wait 2");
        Assert.Equal(0, volume.weight, 2);
        // With no safe distance, a wall between the camera and a volume 2 units away keeps the
        // weight at most 1.
        blend.safeDistance = 0;
        volume.transform.position = new Vector3(2.5f, 1.5f, 31);
        Game.Place(new Vector3(2.5f, 0, 29), 0);
        Game.Run("wait 2");
        Assert.InRange(volume.weight, 0.9f, 1);
    }
}
