// Stand-in for the game engine's audio and animation (UnityEngine). Audio sources keep their state
// and play a clip for its length in real time; nothing is heard. An Animator keeps its parameters;
// its clips are scene content that the host attaches: a clip runs as a coroutine when its trigger is
// set, or when the animator is enabled for the entry clip (trigger "").
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency == 0 ? 0 : (float)samples / frequency;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake;
        [NonSerialized] bool playing;
        [NonSerialized] float startedAt, offset;

        float Elapsed => offset + (playing ? (Time.realtimeSinceStartup - startedAt) * Mathf.Abs(pitch) : 0);
        public bool isPlaying => playing && clip != null && (loop || Elapsed < clip.length);
        public float time
        {
            get => clip == null ? 0 : loop && clip.length > 0 ? Elapsed % clip.length : Mathf.Min(Elapsed, clip.length);
            set { offset = value; startedAt = Time.realtimeSinceStartup; }
        }
        public int timeSamples { get => clip == null ? 0 : (int)(time * clip.frequency); set => time = clip == null ? 0 : (float)value / clip.frequency; }

        /// <summary>Plays from the set time, or from the start when already playing or at the end.</summary>
        public void Play()
        {
            if (playing || clip == null || !loop && offset >= clip.length) offset = 0;
            startedAt = Time.realtimeSinceStartup;
            playing = clip != null;
        }
        internal override void EngineEnable() { if (playOnAwake) Play(); }
        public void Stop() { playing = false; offset = 0; }
        public void Pause() { offset = Elapsed; playing = false; }
        /// <summary>Plays a clip over whatever the source plays, leaving its state alone.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }

    public struct AudioConfiguration
    {
    }

    public static class AudioSettings
    {
        static AudioConfiguration config;
        public static AudioConfiguration GetConfiguration() => config;
        /// <summary>Restarts audio with this configuration: every source stops.</summary>
        public static bool Reset(AudioConfiguration configuration)
        {
            config = configuration;
            foreach (var s in Object.FindObjectsOfType<AudioSource>()) s.Stop();
            return true;
        }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        Dictionary<string, Func<Animator, IEnumerator>> clips = new Dictionary<string, Func<Animator, IEnumerator>>();

        /// <summary>The host's part: what the clip started by this trigger does ("" for the entry clip).</summary>
        public void AddClip(string trigger, Func<Animator, IEnumerator> clip) => clips[trigger] = clip;

        public void SetTrigger(string name)
        {
            if (clips.TryGetValue(name, out var clip) && gameObject.activeInHierarchy) Runtime.StartCoroutine(this, clip(this));
        }
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0;
        /// <summary>Changes nothing: a layer's weight only tells the renderer how to blend.</summary>
        public void SetLayerWeight(int layer, float weight) { }

        internal override void EngineEnable()
        {
            if (clips.TryGetValue("", out var entry)) Runtime.StartCoroutine(this, entry(this));
        }
    }
}
