/*
 * Makes this door the drop-off point. Each frame it sets its AnimationTriger label by whether the
 * player carries a package. Pressing F while hovering with a package reports it to
 * TextMenuManager, clears hasPackage and plays both beeps.
 */
using UnityEngine;

public class ExitDoor : MonoBehaviour
{
    Mechanics player;
    AnimationTriger animationTrigger;
    bool mouseOver;
    int numberOfPackagesRecovered;

    void Start()
    {
        player = FindObjectOfType<Mechanics>();
        animationTrigger = GetComponent<AnimationTriger>();
    }

    // Update is called once per frame
    void Update()
    {
        if (player.hasPackage)
        {
            // Only this label contains "Doorway", so EnemyAI's scan opens the door only while the
            // player carries a package. The label is also what AnimationTriger shows through
            // Mechanics.isOver.
            animationTrigger.objectName = "<color=red>Exit Doorway</color>";
        }
        else
        {
            animationTrigger.objectName = "<color=red>DO NOT EXIT WITHOUT PACKAGE</color>";
        }


        if (mouseOver)
        {
            if (Input.GetKeyDown(KeyCode.F))
            {
                // The same F press can also reach this object's AnimationTriger.Update, which
                // plays the door animation on its own checks.
                if (player.hasPackage)
                {
                    FindObjectOfType<TextMenuManager>().RecoveredAPackage();
                    player.hasPackage = false;
                    FindObjectOfType<Mechanics>().beep1.Play();
                    FindObjectOfType<Mechanics>().beep2.Play();
                }
            }
        }
    }

    private void OnMouseEnter()
    {
        mouseOver = true;
    }

    private void OnMouseExit()
    {
        mouseOver = false;
    }
}
