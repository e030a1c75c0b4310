/*
 * Counts scan ray hits; AnimationTriger shows labels only past 50.
 */
using UnityEngine;

public class PointMetaData : MonoBehaviour
{
    public int pointsReceived = 0;
}
