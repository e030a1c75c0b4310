/*
 * Destroys its game object destroyAfter seconds after the component starts.
 */
using UnityEngine;

public class SelfDestruct : MonoBehaviour
{
    public float destroyAfter;

    private void Start()
    {
        Destroy(gameObject, destroyAfter);
    }
}
