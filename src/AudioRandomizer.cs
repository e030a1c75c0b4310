/*
 * Keeps easing the attached AudioSource's volume and pitch toward random targets, redrawn from the
 * min/max ranges every randomizationInterval seconds.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class AudioRandomizer : MonoBehaviour
{
    public float maxVolume;
    public float minVolume;
    public float maxPitch;
    public float minPitch;

    public float randomizationInterval;
    float timeSinceRandomization;

    float desiredVolume;
    float desiredPitch;

    AudioSource audioSource;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        Randomize();
    }

    void Update()
    {
        timeSinceRandomization += Time.deltaTime;

        if(timeSinceRandomization >= randomizationInterval)
        {
            timeSinceRandomization = 0;

            Randomize();
        }

        // Each frame covers deltaTime*4 of the remaining gap, e.g. about 6.7% at 60 fps, so both
        // values approach their targets smoothly instead of jumping.
        audioSource.volume = Mathf.Lerp(audioSource.volume, desiredVolume, Time.deltaTime * 4);
        audioSource.pitch = Mathf.Lerp(audioSource.pitch, desiredPitch, Time.deltaTime * 4);
    }

    void Randomize()
    {
        desiredVolume = Random.Range(minVolume, maxVolume);
        desiredPitch = Random.Range(minPitch, maxPitch);
    }
}
