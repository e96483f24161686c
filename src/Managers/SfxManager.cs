/*
 * Plays named sound effects, mutes music and effects together, and stores the audio and vibration
 * choices in PlayerPrefs, where 0 means enabled, so a missing key reads as on. The toggles update
 * icons through ReferenceManager.instance, while Awake sets the images serialized here.
 * ToggleMusicVolume sweeps a low-pass filter rather than the volume.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Managers
{
    [System.Serializable]
    public class NamedAudioClip
    {
        public string name;
        public AudioClip clip;

        /// <summary>
        /// Passed to PlayOneShot as its volume scale.
        /// </summary>
        [Range(0, 1f)]
        public float volume;
    }
    
    public class SfxManager : MonoBehaviour
    {
        public static SfxManager instance;

        [Header("Audio")]
        [SerializeField] private Sprite audioOnSprite;
        [SerializeField] private Sprite audioOffSprite;
        [SerializeField] private Image audioImage;

        [Header("Vibration")]
        [SerializeField] private Sprite vibrationOnSprite;
        [SerializeField] private Sprite vibrationOffSprite;
        [SerializeField] private Image vibrationImage;
        
        [Space]
        [SerializeField] private AudioSource musicSource;
        [SerializeField] private AudioSource sfxSource;
        [SerializeField] private AudioLowPassFilter filter;

        /// <summary>
        /// Names must be unique: Add throws on a repeated name in Awake, and Single in PlaySingle
        /// throws on more than one match.
        /// </summary>
        [SerializeField] private List<NamedAudioClip> clips;
        private Dictionary<string, AudioClip> clipDictionary = new Dictionary<string, AudioClip>();

        public static bool IsVibrationEnabled { get; private set; }

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
            
            DontDestroyOnLoad(gameObject);
            
            var isAudioEnabled = PlayerPrefs.GetInt("audioEnabled") == 0;
            
            musicSource.mute = !isAudioEnabled;
            sfxSource.mute = !isAudioEnabled;

            audioImage.sprite = isAudioEnabled ? audioOnSprite : audioOffSprite;

            IsVibrationEnabled = PlayerPrefs.GetInt("vibrationEnabled") == 0;
            vibrationImage.sprite = IsVibrationEnabled ? vibrationOnSprite : vibrationOffSprite;

            foreach (var namedAudioClip in clips)
            {
                clipDictionary.Add(namedAudioClip.name, namedAudioClip.clip);
            }
        }

        public void ToggleMusicVolume(bool increase)
        {
            if (!musicSource.mute)
                StartCoroutine(LerpVolume(increase));
        }

        private IEnumerator LerpVolume(bool increase)
        {
            var time = 1f;
            
            for (float t = 0; t < time; t += Time.deltaTime)
            {
                // Over one second the cutoff moves between 1500 and 22000 Hz. Increasing opens it
                // from 1500, decreasing closes it from 22000, and t 0.5 gives 11750 either way.
                filter.cutoffFrequency = Mathf.Lerp(1500, 22000, 1 / time * (increase ? t : (time - t)));
                yield return null;
            }
        }

        public void ToggleAudio()
        {
            sfxSource.mute = !sfxSource.mute;
            // Both sources flip together, and the stored flag follows sfxSource's new state.
            musicSource.mute = !musicSource.mute;

            ReferenceManager.instance.AudioImage.sprite = !sfxSource.mute ? audioOnSprite : audioOffSprite;
            PlayerPrefs.SetInt("audioEnabled", !sfxSource.mute ? 0 : 1);
        }
        
        public void ToggleVibration()
        {
            IsVibrationEnabled = !IsVibrationEnabled;
            ReferenceManager.instance.VibrationImage.sprite = IsVibrationEnabled ? vibrationOnSprite : vibrationOffSprite;

            PlayerPrefs.SetInt("vibrationEnabled", IsVibrationEnabled ? 0 : 1);
        }

        public void PlaySingle(string clipName)
        {
            // Checks whether the source component is enabled, not whether it is muted; muting is
            // left to the source itself.
            if (!sfxSource.enabled)
                return;
            
            // An unknown name is ignored instead of making Single throw.
            if (!clips.Any(x => x.name == clipName))
                return;
            
            var namedClip = clips.Single(x => x.name == clipName);
            
            sfxSource.PlayOneShot(namedClip.clip, namedClip.volume);
        }
    }
}
