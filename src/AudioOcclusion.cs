/*
 * Muffles sounds that have something between them and a camera. At Start it collects each
 * AudioSource outside this object's hierarchy that has an AudioLowPassFilter, and stores that
 * filter's cutoff. Each frame it casts a ray from the camera toward every collected source. If the
 * ray hits another hierarchy, the cutoff eases toward 500 divided by the distance from this object
 * to the source. Otherwise the cutoff eases back to the stored value.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

/// <summary>
/// One tracked source with its filter, and the cutoff read at collection time, which is restored
/// whenever nothing blocks the path.
/// </summary>
public class AudioSourceOcclusionData
{
    public AudioSource audioSourceComponent;
    public AudioLowPassFilter audioLowPassFilterComponent;
    public float origionalCutoffFreq;
}

public class AudioOcclusion : MonoBehaviour
{
    public Camera attachedCamera;
    public List<AudioSourceOcclusionData> audioSources = new List<AudioSourceOcclusionData>();
    public AudioMixer occluded;

    private void Start()
    {
        // Popultae Audio Source List
        foreach (AudioSource audioSource in FindObjectsOfType<AudioSource>())
        {
            // Sources under this object's own root are skipped, and so are sources without a
            // low-pass filter, since there would be nothing to adjust.
            if (audioSource.transform.root != transform.root && audioSource.GetComponent<AudioLowPassFilter>())
            {
                AudioSourceOcclusionData data = new AudioSourceOcclusionData();
                data.audioSourceComponent = audioSource;
                data.audioLowPassFilterComponent = audioSource.GetComponent<AudioLowPassFilter>();
                data.origionalCutoffFreq = data.audioLowPassFilterComponent.cutoffFrequency;
                audioSources.Add(data);
            }
        }
    }

    void Update()
    {
        foreach (AudioSourceOcclusionData data in audioSources)
        {
            RaycastHit hit;

            Vector3 directionToAudioSource = data.audioSourceComponent.transform.position - attachedCamera.transform.position;

            // The ray length equals the camera-to-source distance, so only colliders between the
            // camera and the source count.
            if (Physics.Raycast(attachedCamera.transform.position, directionToAudioSource, out hit, Vector3.Distance(attachedCamera.transform.position, data.audioSourceComponent.transform.position)))
            {
                // A hit on the source's own hierarchy, such as its own collider, counts as a clear
                // path.
                if (hit.transform.root != data.audioSourceComponent.transform.root)
                {
                    Debug.DrawRay(attachedCamera.transform.position, directionToAudioSource, Color.blue, 5);
                    // Example: a source 10 units from this object gives a 50 Hz target. At 60 fps,
                    // deltaTime×4 is about 0.067, so the cutoff closes roughly 7% of the gap each
                    // frame.
                    data.audioLowPassFilterComponent.cutoffFrequency = Mathf.Lerp(data.audioLowPassFilterComponent.cutoffFrequency, 500f/Vector3.Distance(transform.position, data.audioSourceComponent.transform.position), Time.deltaTime * 4);
                }
                else
                {

                    Debug.DrawRay(attachedCamera.transform.position, directionToAudioSource, Color.white, 5);
                    data.audioLowPassFilterComponent.cutoffFrequency = Mathf.Lerp(data.audioLowPassFilterComponent.cutoffFrequency, data.origionalCutoffFreq, Time.deltaTime * 4);
                }

            }
            else
            {
                Debug.DrawRay(attachedCamera.transform.position, directionToAudioSource, Color.white, 5);
                data.audioLowPassFilterComponent.cutoffFrequency = Mathf.Lerp(data.audioLowPassFilterComponent.cutoffFrequency, data.origionalCutoffFreq, Time.deltaTime * 4);
            }
        }
    }
}
