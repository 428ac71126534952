// Stand-in for Unity's rendering, animation, particles, audio, camera and IMGUI: nothing is drawn
// or heard; each keeps the state the scripts set, and a one-shot sound prints its clip's name.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool enabled { get; set; } = true;
    }

    /// <summary>Remembers the last trigger, bool and state it was given; animation events are host calls.</summary>
    public class Animator : Behaviour
    {
        public string lastTrigger { get; private set; }
        public string lastState { get; private set; }
        public string lastBool { get; private set; }

        public void SetTrigger(string name) => lastTrigger = name;
        public void SetBool(string name, bool value) => lastBool = name + "=" + value;
        public void Play(string stateName) => lastState = stateName;
    }

    /// <summary>Plays for its duration in scaled time (1 s unless set), or until stopped.</summary>
    public class ParticleSystem : Component
    {
        private float stopAt = -1;

        public float duration { get; set; } = 1;
        public bool isPlaying => Time.time < stopAt;

        public void Play() => stopAt = Time.time + duration;
        public void Stop() => stopAt = -1;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            Console.WriteLine("[sound] " + (clip == null ? "none" : clip.name));
        }
    }

    /// <summary>An orthographic camera on a fixed 720 x 1280 screen.</summary>
    public class Camera : Behaviour
    {
        public const float ScreenWidth = 720;
        public const float ScreenHeight = 1280;

        public static Camera main => World.Components<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera") && c.gameObject.activeInHierarchy);

        public float orthographicSize { get; set; } = 5;

        private float PixelsPerUnit => ScreenHeight / (2 * orthographicSize);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            return new Vector3(ScreenWidth / 2 + d.x * PixelsPerUnit, ScreenHeight / 2 + d.y * PixelsPerUnit, d.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - ScreenWidth / 2) / PixelsPerUnit, c.y + (position.y - ScreenHeight / 2) / PixelsPerUnit, c.z + position.z);
        }
    }

    public static class GUILayout
    {
        /// <summary>True for the label the host clicked this frame.</summary>
        public static bool Button(string text)
        {
            return World.guiClick == text;
        }
    }
}
