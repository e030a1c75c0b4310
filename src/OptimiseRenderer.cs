/*
 * Records in visible whether any camera currently renders this object's Renderer.
 */
using UnityEngine;

public class OptimiseRenderer : MonoBehaviour
{
    public bool visible = false;
    private void OnBecameVisible()
    {
        visible = true;
    }

    private void OnBecameInvisible()
    {
        visible = false;
    }
}
