/*
 * Drives a single on-screen text readout every frame and maps mouse input onto the scan settings
 * of the linked Mechanics component. Update picks one branch per frame by priority: a timed
 * package-recovered message, then the completion screen, then the death screen, then the live scan
 * HUD from 16 s after level load, and otherwise a timed boot sequence. PlayerDied and
 * RecoveredAPackage only set state (flags, a counter and a hold timer), and Update acts on it on
 * later frames. Escape returns to the "Menu" scene from any branch.
 */
using System;
using UnityEngine;
using TMPro;


public class TextMenuManager : MonoBehaviour
{
    /// <summary>
    /// Must sit on the same GameObject as a PlayerMovement component, because several branches
    /// reach it through GetComponent on this reference.
    /// </summary>
    public Mechanics mechanicsComponent;
    public TextMeshProUGUI textDisplay;
    /// <summary>
    /// Chooses which pair the scroll wheel changes: dot counts when true, scale when false. Right
    /// mouse toggles it.
    /// </summary>
    public bool changingResolution;
    public bool playedDead;
    public bool playerExitedWithPackage;
    /// <summary>
    /// Seconds left to keep the recovery message on screen. While it is above zero, Update skips
    /// every other branch, so the text set by RecoveredAPackage stays put.
    /// </summary>
    private float holdRecoverMessage;

    /// <summary>
    /// Reaching exactly 3 switches Update to the completion screen.
    /// </summary>
    public int packagesRecovered;

    /// <summary>
    /// Only raises the flag. The death text appears on the next Update unless a recovery hold or
    /// the completion branch takes precedence.
    /// </summary>
    public void PlayerDied() 
    {
        playedDead = true;
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape)) 
        {
            Application.LoadLevel("Menu");
        }


        // The order of this if/else chain is the display priority.
        if(holdRecoverMessage > 0) 
        {
            // Movement comes back on the frame the timer crosses zero. For example, with 0.01 s
            // left and a deltaTime of 0.016, movement is re-enabled, the timer drops to -0.006,
            // and the next frame falls through to the other branches.
            if(holdRecoverMessage - Time.deltaTime < 0) 
            {
                mechanicsComponent.GetComponent<PlayerMovement>().disableMovement = false;
            }
            holdRecoverMessage -= Time.deltaTime;
        }
        else if(playerExitedWithPackage) 
        {
            // This branch runs every frame after the third package, so the text is rebuilt and the
            // lock and enemy flag are reapplied each frame.
            textDisplay.text = "<color=green>ASSIGNMENT COMPLETED SUCCESSFULLY.</color>\n<color=#121212>GOOD WORK UNIT v4/51, THANK YOU FOR YOUR SERVICE.\nUNFORTUNATELY YOUR EXIT CAN NOT BE PERMITTED DUE TO THE NATURE OF THIS ASSIGNMENT AREA. PLEASE REMAIN STATIONARY.";
            textDisplay.text += "\n\n\n\nThanks for playing Enter & Survey!\nPlease leave your thoughts on the itch.io page.\n\nCheers!";
            mechanicsComponent.GetComponent<PlayerMovement>().disableMovement = true;
            // Only the first EnemyAI that FindObjectOfType returns is affected.
            FindObjectOfType<EnemyAI>().constantCanSeePlayer = true;
        }
        else if(playedDead) 
        {
            // No input is read in this branch, so scroll and right-click do nothing after death.
            textDisplay.text = "<color=red>[WARNING] [SENSE_CORE] EXTREME PRESURE\n[WARNING] [MEMSAFE] BUFFER OVERFLOW IN UNSAFE CODE REGION POSSIBLE\n[WARNING] [SENSE_CORE] DESTRUCTION OF EXTERIOR PLATING\n[ERROR] [CORE_BLIT] FATAL ERROR WHILE RUNNING MAIN.CS\n[INFO] [CORE_BLIT] TERMINATING RUNNING THREADS DUE TO INTERNAL FATAL ERROR ON CORE_BLIT/MAIN.CS\n[WARNING] [CORE_BLIT] REVERTED TO STATE MACHINE RUNNING DUE TO TERMINATION OF CONTROLLING NEURAL NETWORK THREAD\n\n";
            textDisplay.text += "ASSIGNMENT FAILED.";
        } 
        else if(Time.timeSinceLevelLoad >= 16) 
        {
            string messageToScanIndicator = changingResolution ? "SCAN RESOLTUION" : "SCAN SCALE";
            // Scale is shown ten times larger and rounded to one decimal, so an XScale of 0.3
            // reads "3". The rounding also hides float drift from the repeated 0.1 steps.
            textDisplay.text = "[ SCOUT v4/51 (RL) (<color=green>ONLINE</color>) ]\n[" + messageToScanIndicator + "]\n<color=yellow>SCAN RESOLUTION : " + mechanicsComponent.XDots + " x " + mechanicsComponent.YDots + "\n<color=yellow>SCAN SCALE : " + MathF.Round(mechanicsComponent.XScale * 10, 1) + " x " + MathF.Round(mechanicsComponent.YScale * 10, 1);
            textDisplay.text += "\n" + mechanicsComponent.isOver;


            if(mechanicsComponent.hasPackage) 
            {
                textDisplay.text += "\n<color=blue>RETURN PACKAGE TO EXIT</color>";
            }

            // The movement lock doubles as the "scanning" indicator here.
            if(mechanicsComponent.GetComponent<PlayerMovement>().disableMovement) 
            {
                textDisplay.text += "\n<color=red>SCANNING...</color>";
            }

            if(Input.GetKeyDown(KeyCode.Mouse1)) 
            {
                changingResolution = !changingResolution;
            }

            // Scroll input needs a delta beyond ±0.2 and is ignored while a scan runs. At most one
            // step up or down is applied per frame.
            if(Input.mouseScrollDelta.y > 0.2f && !mechanicsComponent.scanning) 
            {
                if(changingResolution) 
                {
                    // X and Y always move together, which keeps the grid square. The clamps below
                    // depend on this.
                    mechanicsComponent.YDots += 1;
                    mechanicsComponent.XDots += 1;
                    mechanicsComponent.beep2.Play();
                } 
                else 
                {
                    mechanicsComponent.YScale += 0.1f;
                    mechanicsComponent.XScale += 0.1f;
                    mechanicsComponent.beep2.Play();
                }
                
            }

            if(Input.mouseScrollDelta.y < -0.2f && !mechanicsComponent.scanning) 
            {
                if(changingResolution) 
                {
                    mechanicsComponent.YDots -= 1;
                    mechanicsComponent.XDots -= 1;
                    mechanicsComponent.beep2.Play();
                } 
                else 
                {
                    mechanicsComponent.YScale -= 0.1f;
                    mechanicsComponent.XScale -= 0.1f;
                    mechanicsComponent.beep2.Play();
                }
            }

            // Clamping runs after the scroll change in the same frame, so no out-of-range value is
            // ever displayed. For example, 25 dots minus 1 gives 24, which is reset to 25. Only X
            // is tested, and both axes are set from it.
            if(mechanicsComponent.XDots < 25) 
            {
                mechanicsComponent.XDots = 25;
                mechanicsComponent.YDots = 25;
            }

            if(mechanicsComponent.XDots > 80) 
            {
                mechanicsComponent.XDots = 80;
                mechanicsComponent.YDots = 80;
            }
        
            // Scale is kept within 0.1–2, which the display shows as 1–20.
            if(mechanicsComponent.XScale < 0.1) 
            {
                mechanicsComponent.XScale = 0.1f;
                mechanicsComponent.YScale = 0.1f;
            }

            if(mechanicsComponent.XScale > 2) 
            {
                mechanicsComponent.XScale = 2;
                mechanicsComponent.YScale = 2;
            }
        }
        else 
        {
            // All boot checks use >=, so every block up to the current time runs and the last
            // matching one wins. At t = 1.25 the text ends as "BOOTING....".
            if(Time.timeSinceLevelLoad >= 0) 
            {
                textDisplay.text = "BOOTING..";
            }
            if(Time.timeSinceLevelLoad >= 1.1f) 
            {
                textDisplay.text = "BOOTING...";
            }
            if(Time.timeSinceLevelLoad >= 1.2f) 
            {
                textDisplay.text = "BOOTING....";
            }
            if(Time.timeSinceLevelLoad >= 1.3f) 
            {
                textDisplay.text = "<color=green>BOOTING!";
                // Play is called on every frame in the 1.3–2 s window.
                if(Time.timeSinceLevelLoad < 2)
                    mechanicsComponent.beep1.Play();
            }

            if(Time.timeSinceLevelLoad >= 2 && Time.timeSinceLevelLoad < 2.8f) 
            {
                textDisplay.text = "<color=yellow>[WARN] [SYS_INIT ^CORE] NO INITIALISATION MODULE IN PRIMARY BOOT SECTOR";
                // Scan is invoked on each frame from 2 s up to 2.8 s.
                FindObjectOfType<Mechanics>().Scan();
            }

            if(Time.timeSinceLevelLoad >= 2.8f) 
            {
                textDisplay.text += "\n<color=red>[ERROR] [SYS_INIT ^CORE] NULL BOOT SECTOR!";
                if(Time.timeSinceLevelLoad < 3.1f)
                    mechanicsComponent.beep1.Play();
            }

            // From 3.1 s each assignment replaces the whole text, which drops the appended error
            // line.
            if(Time.timeSinceLevelLoad >= 3.1f) 
            {
                textDisplay.text = "<color=red>[UNEXPECTED BEHAVIOUR] [SYS_INIT ^CORE] BOOTING INTO SAFE MODE\n[#____]";
            }
            if(Time.timeSinceLevelLoad >= 3.2f) 
            {
                textDisplay.text = "<color=red>[UNEXPECTED BEHAVIOUR] [SYS_INIT ^CORE] BOOTING INTO SAFE MODE\n[###__]";
            }
            if(Time.timeSinceLevelLoad >= 3.3f) 
            {
                textDisplay.text = "<color=red>[UNEXPECTED BEHAVIOUR] [SYS_INIT ^CORE] BOOTING INTO SAFE MODE\n[#####]";
            }
            if(Time.timeSinceLevelLoad >= 3.4f) 
            {
                textDisplay.text = "<color=red>[UNEXPECTED BEHAVIOUR] [SYS_INIT ^CORE] BOOTING INTO SAFE MODE!";
            }
            if(Time.timeSinceLevelLoad >= 4) 
            {
                textDisplay.text = "\n\n\n\n\n\n[ SCOUT v4/51 PROD. (<color=green>OK!</color>) ]";
            }
            if(Time.timeSinceLevelLoad >= 5) 
            {
                textDisplay.text = "\n\n\n\n\n\n<color=#121212>ASSIGNMENT : ENTER & SURVEY AREA, LOCATE PACKAGES OF INTEREST\nMISSION NOTES : <color=red>IT HEARS WHEN YOU SCAN</color>\nUNIT : RD LASER SCOUT v4/51 PROD.</color>";
            }
            // For the whole 15–16 s window this runs every frame: it clears the text, unlocks
            // movement on the first PlayerMovement found, and calls beep1.Play again.
            if(Time.timeSinceLevelLoad >= 15) 
            {
                textDisplay.text = "";
                FindObjectOfType<PlayerMovement>().disableMovement = false;
                mechanicsComponent.beep1.Play();
            }
        }
    }

    /// <summary>
    /// On the third recovery this only sets the completion flag. Before that, it locks movement for
    /// 5 s and shows the remaining count; for example, the second package shows "PACKAGE #2" and
    /// "REMAINING 1".
    /// </summary>
    public void RecoveredAPackage() 
    {
        packagesRecovered += 1;
        if(packagesRecovered == 3) 
        {
            playerExitedWithPackage = true;
            return;
        }
        mechanicsComponent.GetComponent<PlayerMovement>().disableMovement = true;
        // Update counts this down and re-enables movement when it passes zero.
        holdRecoverMessage = 5;
        textDisplay.text = "<color=green>PACKAGE #" + packagesRecovered + " RECOVERED.</color>\nRETURN TO ASSIGNMENT\nRECOVER REMAINING " + (3 - packagesRecovered) + " PACKAGES.";
    }
}
