/*
 * Enabling this object sets the player's hasPackage flag to true.
 */
using UnityEngine;

public class TargetPackage : MonoBehaviour
{
    private void OnEnable()
    {
        FindObjectOfType<Mechanics>().hasPackage = true;
    }
}
