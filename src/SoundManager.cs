/*
 * Keeps one persistent audio controller that plays background music on one AudioSource and
 * one-shot effects on another. Awake keeps the first instance across scene loads, and Instance
 * falls back to a scene search if it is not yet set. Start restores both volumes from saved
 * preferences, defaulting to 0.8.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour
{
	public static SoundManager Instance
	{
		get {
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
			}

			return instance;
		}
	}
	static SoundManager instance = null;
	[SerializeField] AudioMixer audioMixer;
	[SerializeField] AudioSource backGroundSound, effectSound;

	public AudioClip buttonAudioClip;
	public AudioClip talkAudioClip;

	void Awake()
    {
		// A later copy, such as one loaded with another scene, destroys its whole GameObject so
		// the first instance stays.
		if (instance != null)
		{
			Destroy(gameObject);

			return;
		}

		instance = this;

		DontDestroyOnLoad(this);
    }

	void Start()
    {
		SetEffectVolume(PlayerPrefs.GetFloat("effectvol", 0.8f));
		SetBackVolume(PlayerPrefs.GetFloat("backvol", 0.8f));
	}

	public void SetEffectVolume(float value)
    {
		effectSound.volume = value;
	}

	public void SetBackVolume(float value)
	{
		backGroundSound.volume = value;
	}

	public void ButtonTouchSound()
	{
		effectSound.PlayOneShot(buttonAudioClip);
	}
	public void TalkSound()
    {
		effectSound.PlayOneShot(talkAudioClip);
    }
	public void EffectSound(AudioClip _effectSound)
	{
		effectSound.PlayOneShot(_effectSound);
	}
	public void EffectSound(AudioClip _effectSound, float stereo)
	{
		// The pan stays set on the shared effect source, so later one-shot effects also use it.
		effectSound.panStereo = stereo;
		effectSound.PlayOneShot(_effectSound);
	}

	public void Background(AudioClip _backgroundSound)
    {
		backGroundSound.clip = _backgroundSound;
		backGroundSound.Play();
	}
	public void BackGroundAudioStop()
    {
		backGroundSound.Stop();
    }
}
