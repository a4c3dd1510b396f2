// Stand-in for the Unity engine: audio, animation, physics and text assets; they keep values and play or simulate nothing.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;

        // True from Play until Stop or Pause.
        public bool isPlaying { get; private set; }

        // The clips given to PlayOneShot, in order.
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => oneShots.Add(clip);
    }

    public class Animation : Behaviour
    {
        // The target weight last given to each animation.
        public readonly Dictionary<string, float> weights = new Dictionary<string, float>();

        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
        {
            weights[animation] = targetWeight;
        }
    }

    public class Animator : Behaviour
    {
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public bool isKinematic;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
            {
                velocity += Change(force, mode);
            }
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
            {
                angularVelocity += Change(torque, mode);
            }
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        // The change of velocity, over one physics step for the continuous modes.
        Vector3 Change(Vector3 amount, ForceMode mode)
        {
            float step = mode == ForceMode.Force || mode == ForceMode.Acceleration ? 0.02f : 1f;
            return amount * (mode == ForceMode.Force || mode == ForceMode.Impulse ? step / mass : step);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class Cloth : Component
    {
    }

    public class InteractiveCloth : Cloth
    {
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this(new byte[0])
        {
        }

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? ""))
        {
        }

        public TextAsset(byte[] bytes)
        {
            data = bytes ?? new byte[0];
        }

        public string text => Encoding.UTF8.GetString(data);
        public byte[] bytes => (byte[])data.Clone();
    }
}
