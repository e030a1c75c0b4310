// A stand-in for the Unity engine, not the engine: cameras, renderers, animators, sound, agents,
// post-processing volumes and text. It draws nothing and plays no sound; it keeps the values that
// the scripts set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
    }

    public class Material : Object
    {
        public Material(string name)
        {
            this.name = name;
        }
    }

    public class Renderer : Component
    {
        public Material material;
        internal bool seen;
    }

    /// <summary>
    /// Clips are engine data: the host gives, for a state name, the change that its clip makes.
    /// </summary>
    public class Animator : Behaviour
    {
        public Dictionary<string, Action<Animator>> clips = new Dictionary<string, Action<Animator>>();
        public string state;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void Play(string stateName)
        {
            state = stateName;
            if (clips.TryGetValue(stateName, out Action<Animator> clip))
            {
                clip(this);
            }
        }

        public void SetBool(string parameter, bool value)
        {
            bools[parameter] = value;
        }

        public bool GetBool(string parameter) => bools.TryGetValue(parameter, out bool value) && value;
    }

    /// <summary>
    /// Has no clips, so a sound that is played lasts the frame in which Play was called.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public float pitch = 1;
        int playedFrame = -1;

        public void Play()
        {
            playedFrame = Engine.frame;
        }

        public bool isPlaying => playedFrame == Engine.frame && enabled && gameObject.activeInHierarchy;
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
    }
}

namespace UnityEngine.AI
{
    /// <summary>
    /// Walks straight to its destination at its speed (there is no navigation mesh); a new
    /// agent's destination is where it stands.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public Vector3 velocity;
        Vector3? target;

        public Vector3 destination
        {
            get => target ?? transform.position;
            set => target = value;
        }
    }
}

namespace UnityEngine.Rendering
{
    public class Volume : Behaviour
    {
        public float weight = 1;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
