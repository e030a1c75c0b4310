/*
 * Builds the two scenes in code, as the level builders that Host.Open registers. Level lays out a
 * corridor of tagged boxes along z and four package points. It adds dot and package prefabs and a
 * player whose camera, movement and mechanics share one set of glow materials. It also builds the
 * HUD text, the exit door, a doorway that slides open, the creature with its sounds and volume,
 * and a randomized hum. The helpers below create objects, collider boxes with their pivot at the
 * bottom, animation triggers and sound sources.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;

/// <summary>
/// Builds the two scenes that the scripts name, in code: no scene files and no art, only
/// placeholder materials. Boxes have their pivot at the bottom centre.
/// </summary>
public static class Scenes
{
    public static void Menu()
    {
        // Host reads the panel's activeSelf after each click, and the panel starts inactive.
        UIManager menu = new GameObject("Menu").AddComponent<UIManager>();
        menu.mustViewControls = new GameObject("Must View Controls");
        menu.mustViewControls.SetActive(false);
    }

    public static void Level()
    {
        // Corridor from the exit (z -3) to the doorway (z 30), the creature's room behind it.
        foreach ((string name, string tag, Vector3 position, Vector3 size) in new[]
        {
            ("Floor", "Blue Surface", new Vector3(0, -1, 22), new Vector3(10, 1, 54)),
            ("Left Wall", "Green Surface", new Vector3(-4.25f, 0, 22), new Vector3(0.5f, 4, 54)),
            ("Right Wall", "Yellow Surface", new Vector3(4.25f, 0, 22), new Vector3(0.5f, 4, 54)),
            ("Back Wall", "Green Surface", new Vector3(0, 0, -3.75f), new Vector3(8, 4, 0.5f)),
            ("Room Wall Left", "Red Surface", new Vector3(-2.5f, 0, 30), new Vector3(3, 4, 0.5f)),
            ("Room Wall Right", "Red Surface", new Vector3(2.5f, 0, 30), new Vector3(3, 4, 0.5f)),
            ("End Wall", "Red Surface", new Vector3(0, 0, 48.25f), new Vector3(8, 4, 0.5f)),
        })
        {
            // The floor spans y -1 to 0, so its top is where the player's feet start. The side
            // walls' inner faces lie at x ±4, and the room walls at z 30 leave a gap from x -1 to
            // 1.
            Box(name, tag, position, size).AddComponent<PointMetaData>();
        }
        for (int i = 0; i < 4; i++)
        {
            // Four points alternate sides: (-2,0,6), (2,0,10), (-2,0,14), (2,0,18).
            Make("Package Point", new Vector3(i % 2 == 0 ? -2 : 2, 0, 6 + 4 * i)).tag = "PackagePoint";
        }

        // One instance of each glow material is shared; the player's mechanics and the creature
        // both get redGlow.
        Material greenGlow = new Material("Green Glow"), yellowGlow = new Material("Yellow Glow");
        Material redGlow = new Material("Red Glow"), blueGlow = new Material("Blue Glow");

        GameObject dot = Prefab("Dot");
        // Status counts renderers by this child's name and groups them by material name.
        Make("Dot Mesh", Vector3.zero, dot.transform).AddComponent<Renderer>().material = new Material("Dot");

        GameObject package = Prefab("Package");
        package.tag = "Yellow Surface";
        // A 0.5 cube whose collider centre sits 0.25 above its pivot.
        Box(package, new Vector3(0.5f, 0.5f, 0.5f));
        // The package's trigger has a single queued state, "pick up".
        AnimationTriger packageTrigger = Trigger(package, "Package", "pick up");
        // Runs when the animator plays "pick up": the TargetPackage script turns on and the
        // package object is hidden.
        packageTrigger.attachedAnimator.clips["pick up"] = a =>
        {
            a.GetComponent<TargetPackage>().enabled = true;
            a.gameObject.SetActive(false);
        };
        package.AddComponent<PointMetaData>();
        package.AddComponent<Renderer>().material = new Material("Package");
        package.AddComponent<OptimiseRenderer>();
        package.AddComponent<TargetPackage>().enabled = false;

        // The player: a 1 x 2 x 1 box with its pivot at the feet, the camera at eye height.
        GameObject player = Box("Player", "Player", Vector3.zero, new Vector3(1, 2, 1));
        // Make sets world positions, so the camera also lands at (0,1.6,0), exactly at the holder,
        // 1.6 above the feet.
        Transform cameraHolder = Make("Camera Holder", new Vector3(0, 1.6f, 0), player.transform).transform;
        Camera camera = Make("Camera", new Vector3(0, 1.6f, 0), cameraHolder).AddComponent<Camera>();
        PlayerMovement movement = player.AddComponent<PlayerMovement>();
        movement.attacedRigidbody = player.AddComponent<Rigidbody>();
        movement.attachedCamera = camera;
        movement.cameraHolder = cameraHolder;
        movement.selfBodyAnimator = player.AddComponent<Animator>();
        movement.disableMovement = true;
        Mechanics mechanics = player.AddComponent<Mechanics>();
        mechanics.attachedCamera = camera;
        mechanics.pointDot = dot;
        mechanics.targetPackage = package;
        mechanics.greenGlow = greenGlow;
        mechanics.yellowGlow = yellowGlow;
        mechanics.redGlow = redGlow;
        mechanics.blueGlow = blueGlow;
        // The beeps carry no low-pass filter; only sources made with muffled set get one.
        mechanics.beep1 = Sound("Beep 1", player.transform, false);
        mechanics.beep2 = Sound("Beep 2", player.transform, false);
        player.AddComponent<AudioOcclusion>().attachedCamera = camera;
        AudioMovementLinkage footsteps = Make("Footsteps", Vector3.zero, player.transform).AddComponent<AudioMovementLinkage>();
        footsteps.audioSource = footsteps.gameObject.AddComponent<AudioSource>();
        footsteps.multiplierVolume = 2;
        footsteps.multiplierPitch = 2;

        GameObject hud = new GameObject("HUD");
        TextMenuManager textMenu = hud.AddComponent<TextMenuManager>();
        // This is the text that Host watches and prints. Status reads packagesRecovered from the
        // same object.
        textMenu.textDisplay = hud.AddComponent<TextMeshProUGUI>();
        textMenu.mechanicsComponent = mechanics;

        // The exit door behind the start: its clips only mark it open or shut.
        GameObject exit = Box("Exit Door", "Green Surface", new Vector3(0, 0, -3.25f), new Vector3(2, 3, 0.5f));
        // Its states have no clips, so playing them only records the state name.
        Trigger(exit, "Exit", "open", "close");
        exit.AddComponent<ExitDoor>();

        // Two units wide at x 0, it fills the gap between the room walls.
        GameObject doorway = Box("Doorway", "Red Surface", new Vector3(0, 0, 30), new Vector3(2, 4, 0.5f));
        AnimationTriger doorwayTrigger = Trigger(doorway, "Doorway", "open", "close");
        // Open moves it to x 2, so it spans 1 to 3 behind the right room wall and clears the gap;
        // close puts it back.
        doorwayTrigger.attachedAnimator.clips["open"] = a => a.transform.position = new Vector3(2, 0, 30);
        doorwayTrigger.attachedAnimator.clips["close"] = a => a.transform.position = new Vector3(0, 0, 30);
        doorway.AddComponent<PointMetaData>();

        // The creature, in its room, facing away from the player.
        GameObject creature = Box("Creature", "Enemy", new Vector3(0, 0, 42), new Vector3(1, 3, 1));
        creature.AddComponent<NavMeshAgent>();
        EnemyAI enemy = creature.AddComponent<EnemyAI>();
        // Eye Line is 2.5 up on a creature whose box is 3 tall.
        enemy.eyeLine = Make("Eye Line", new Vector3(0, 2.5f, 42), creature.transform).transform;
        // -1 sets every bit, so the mask covers every layer.
        enemy.layerMask = -1;
        enemy.pointDot = dot;
        enemy.redGlow = redGlow;
        enemy.attatchedAnimator = creature.AddComponent<Animator>();
        enemy.summoningAudio = Sound("Summoning", creature.transform, true);
        enemy.scanLineAudio = Sound("Scan Line", creature.transform, false);
        // Summoning and Hunt are muffled, and Status prints their filters' cutoffs.
        enemy.huntAudio = Sound("Hunt", creature.transform, true);
        enemy.killNoise = Sound("Kill Noise", creature.transform, false);
        GameObject volume = Make("Volume", new Vector3(0, 1.5f, 42), creature.transform);
        VolumeBlend blend = volume.AddComponent<VolumeBlend>();
        blend.targetVolume = volume.AddComponent<Volume>();
        blend.targetCamera = camera;
        blend.safeDistance = 3;
        blend.minimumDistance = 5;
        blend.maximumDistance = 20;

        // With no parent, Sound places the source at the origin, so it is moved here to
        // mid-corridor at z 24.
        AudioRandomizer hum = Sound("Hum", null, true).gameObject.AddComponent<AudioRandomizer>();
        hum.transform.position = new Vector3(3, 2, 24);
        hum.minVolume = 0.2f;
        hum.maxVolume = 0.6f;
        hum.minPitch = 0.8f;
        hum.maxPitch = 1.2f;
        hum.randomizationInterval = 3;

        // One unit ahead of the start point, at eye height.
        Make("Boot Flash", new Vector3(0, 1.6f, 1)).AddComponent<SelfDestruct>().destroyAfter = 3;
    }

    static GameObject Make(string name, Vector3 position, Transform parent = null)
    {
        GameObject made = new GameObject(name);
        // The parent is set before the position, so the given position is a world position in both
        // cases.
        made.transform.parent = parent;
        made.transform.position = position;
        return made;
    }

    static GameObject Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        prefab.prefab = true;
        return prefab;
    }

    static GameObject Box(string name, string tag, Vector3 position, Vector3 size)
    {
        GameObject box = Make(name, position);
        box.tag = tag;
        Box(box, size);
        return box;
    }

    static void Box(GameObject box, Vector3 size)
    {
        BoxCollider collider = box.AddComponent<BoxCollider>();
        // The centre is raised by half the height, making the given position the box's bottom
        // centre; size (10,1,54) at y -1 spans y -1 to 0.
        collider.center = new Vector3(0, size.y / 2, 0);
        collider.size = size;
    }

    static AnimationTriger Trigger(GameObject target, string objectName, params string[] states)
    {
        AnimationTriger trigger = target.AddComponent<AnimationTriger>();
        // The animator goes on the same object, and the queue copies the states in the order
        // given.
        trigger.attachedAnimator = target.AddComponent<Animator>();
        trigger.animationQueue = new List<string>(states);
        trigger.objectName = objectName;
        return trigger;
    }

    // A source at its parent's middle; muffled sources carry a low-pass filter.
    static AudioSource Sound(string name, Transform parent, bool muffled)
    {
        // For the creature at (0,0,42) this gives (0,1,42); a null parent gives the origin.
        GameObject source = Make(name, parent ? parent.position + new Vector3(0, 1, 0) : Vector3.zero, parent);
        if (muffled)
        {
            source.AddComponent<AudioLowPassFilter>();
        }
        return source.AddComponent<AudioSource>();
    }
}
