/*
 * Plays the next state from a list of Animator state names when the player presses F. The pointer
 * must be over the object and the scene's Mechanics object must be within 4 units. While the
 * pointer hovers, the object's label is written into Mechanics.isOver. EnemyAI's scan also calls
 * PerformAnim directly on objects whose label contains "Doorway".
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationTriger : MonoBehaviour
{
    public bool mouseOver;
    public Animator attachedAnimator;
    public List<string> animationQueue;
    public string objectName;
    /// <summary>
    /// Index of the next state name to play. PerformAnim keeps it between 0 and Count-1, and
    /// EnemyAI only triggers doorways whose index is 0.
    /// </summary>
    public int animationIndex;
    Mechanics mechanicsComponent;
    PointMetaData pointMetaData;
    public bool playOnStart;

    void Start()
    {
        mechanicsComponent = FindObjectOfType<Mechanics>();
        pointMetaData = GetComponent<PointMetaData>();
        if (playOnStart)
        {
            PerformAnim();
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F))
        {
            if (mouseOver)
            {
                if (Vector3.Distance(transform.position, mechanicsComponent.transform.position) < 4)
                {
                    if (attachedAnimator)
                    {
                        // The check ignores case. An object whose label contains "package" can't
                        // be triggered while the player already carries a package.
                        if (objectName.ToLower().Contains("package"))
                        {
                            if (mechanicsComponent.hasPackage)
                            {
                                // do nothing
                            }
                            else
                            {
                                PerformAnim();
                            }
                        }
                        else
                        {
                            PerformAnim();
                        }
                    }
                }
            }
        }
    }
    public void PerformAnim()
    {
        // With a queue of two names, the first call plays entry 0 and sets the index to 1. The
        // second call plays entry 1, the index reaches 2, and it wraps to 0.
        attachedAnimator.Play(animationQueue[animationIndex]);
        animationIndex += 1;
        
        if (animationIndex >= animationQueue.Count)
        {
            animationIndex = 0;
        }
    }

    private void OnMouseOver()
    {
        mouseOver = true;

        // Objects without PointMetaData always show their label. Objects with it show the label
        // only after more than 50 scan hits (51 or more), and show a placeholder before that.
        if ((pointMetaData && pointMetaData.pointsReceived > 50) || (!pointMetaData))
        {
            mechanicsComponent.isOver = objectName;
        }
        else
        {
            mechanicsComponent.isOver = "---";
        }
        
    }

    private void OnMouseExit()
    {
        mouseOver = false;
        mechanicsComponent.isOver = "";
    }
}
