// Stand-in for Unity's AudioSource and AudioMixer: nothing is heard, every played clip is recorded and logged.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float panStereo;
        public bool loop;

        // Names of the clips this source played, in order (host/tests).
        [NonSerialized] public List<string> played = new List<string>();

        public static event Action<AudioSource, string> Played;

        /// <summary>
        /// Only Stop clears this, so unlike Unity it stays true after the clip would have ended,
        /// whether or not loop is set.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (!CanPlay() || clip == null)
                return;
            isPlaying = true;
            Record(clip);
        }

        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (CanPlay())
                Record(clip);
        }

        bool CanPlay()
        {
            if (enabled && gameObject.activeInHierarchy)
                return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        void Record(AudioClip played)
        {
            this.played.Add(played.name);
            Debug.Log("Audio: " + gameObject.name + " plays " + played.name);
            Played?.Invoke(this, played.name);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
    }
}
