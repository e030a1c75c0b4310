/*
 * Fades a post-processing Volume's weight according to how far the camera is from this object. The
 * weight drops inside a safe radius and is further cut when something blocks the camera's line to
 * the volume.
 */
using UnityEngine;
using UnityEngine.Rendering;
 
public class VolumeBlend : MonoBehaviour
{
 
    public Volume targetVolume;
    public float minimumDistance;
    public float maximumDistance;
    public float safeDistance;
    public Camera targetCamera;


    private void Update()
    {
        float distance = Vector3.Distance(transform.position, targetCamera.transform.position);
        // Distance is mapped linearly onto 1..0 between the minimum and maximum. For example, with
        // min 2, max 10 and distance 6: (6−2)/(10−2) = 0.5, so the target is 0.5. At or below the
        // minimum the target is 1, and at or beyond the maximum it is 0.
        float target = (1.0f - zeroBasedClamp(distance, minimumDistance, maximumDistance) / zeroBasedClamp(maximumDistance, minimumDistance, maximumDistance));
        if (distance <= safeDistance)
        {
            target = 0;
        }
        RaycastHit hit;
        Vector3 targetDir = (targetVolume.transform.position - targetCamera.transform.position);

        // A hit on anything outside the volume's own hierarchy divides the weight by distance²/8,
        // e.g. halving it at 4 units; never by less than 1, so blocking never raises it.
        if(Physics.Raycast(targetCamera.transform.position, targetDir, out hit, Vector3.Distance(targetCamera.transform.position, targetVolume.transform.position)) && hit.transform.root != targetVolume.transform.root) 
        {
            Debug.DrawRay(targetCamera.transform.position, targetDir, Color.green, 5.0f);
            target /= Mathf.Max(1, Mathf.Pow(Vector3.Distance(targetVolume.transform.position, targetCamera.transform.position), 2) / 8);
        }
        else
        {
            Debug.DrawRay(targetCamera.transform.position, targetDir, Color.gray, 5.0f);
        }

        // The weight eases toward the target, closing about deltaTime×4 of the gap each frame
        // instead of jumping.
        targetVolume.weight = Mathf.Lerp(targetVolume.weight, target, Time.deltaTime * 4.0f);
    }
 
    /// <summary>
    /// Clamps the value to the range, then shifts it so the minimum maps to 0.
    /// </summary>
    private float zeroBasedClamp(float value, float minimum, float maximum)
    {
        return Mathf.Clamp(value, minimum, maximum) - minimum;
    }
}
