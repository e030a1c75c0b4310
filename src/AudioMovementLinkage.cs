/*
 * Sets an AudioSource's volume and pitch from how far its object moved between position samples,
 * so faster motion sounds louder and higher.
 */
using UnityEngine;

public class AudioMovementLinkage : MonoBehaviour
{
    public AudioSource audioSource;

    public Vector3 oldPosition;
    public Vector3 oldRotation;

    public Vector3 positionDelta;
    public Vector3 rotationDelta;

    public float multiplierVolume;
    public float multiplierPitch;

    float timeSincePoll = 0;

    /// <summary>
    /// Pitch read at Start; it is the baseline that the movement-based offset is added to.
    /// </summary>
    float origionalPitch;

    void Start()
    {
        if (!audioSource)
        {
            audioSource = GetComponent<AudioSource>();
        }

        origionalPitch = audioSource.pitch;

        oldPosition = transform.position;
        oldRotation = transform.eulerAngles;
    }

    // Update is called once per frame
    void Update()
    {
        timeSincePoll += Time.deltaTime;

        // Samples are taken at most once per frame and at least 0.01 s apart. positionDelta is
        // therefore a distance per sample, not per second.
        if (timeSincePoll > 0.01f)
        {
            timeSincePoll = 0;
            Poll();
        }

        audioSource.volume = Mathf.Lerp(audioSource.volume, positionDelta.magnitude * multiplierVolume, Time.deltaTime * 4);
        // Target pitch is the baseline plus the scaled distance, clamped to 0.25–2. Volume and
        // pitch each move about 4×deltaTime of the way to their targets each frame.
        audioSource.pitch = Mathf.Lerp(audioSource.pitch, Mathf.Clamp(origionalPitch + (positionDelta.magnitude * multiplierPitch), 0.25f, 2), Time.deltaTime * 4);
    }

    void Poll()
    {
        positionDelta = transform.position - oldPosition;
        rotationDelta = transform.eulerAngles - oldRotation;

        oldPosition = transform.position;
        oldRotation = transform.eulerAngles;
    }
}
