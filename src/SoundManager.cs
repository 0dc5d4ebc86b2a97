/*
 * Plays named clips from soundList and keeps effect and background volumes in PlayerPrefs. Each
 * Play overload scans the list for a clip whose name equals the id and returns false when none
 * matches. Each volume is read from PlayerPrefs once, then cached. The mute flags set volume to 0
 * or to the 0.2 default, so unmuting restores the default rather than the earlier level. Changing
 * effect volume updates every playing source except bgAudio.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour 
{
	public AudioSource bgAudio;
	public AudioSource effectAudio;

	/// <summary>
	/// -1 means not yet read; any negative value makes the getter load from PlayerPrefs.
	/// </summary>
	private float _effectVolume = -1f;
	private float _bgVolume = -1f;
	public AudioClip[] soundList;
	public string currBGSound;

	public const float defaultEffectVolume = 0.2f;
	public const float defaultBGVolume = 0.2f;

	public static SoundManager instance
	{
		get{ return GAMEManager.instance.soundMgr; }
	}

	public bool effectMute 
	{
		get{
			// Exact comparison with 0, so a tiny nonzero volume counts as unmuted.
			return effectVolume == 0 ? true : false;
		}
		set{
			effectVolume = value == true ? 0 : defaultEffectVolume;
		}
	}
	private float effectVolume 
	{
		get{ 
			if(_effectVolume < 0)
				_effectVolume  = PlayerPrefs.GetFloat("EffectVolume", 0.2f);
			return _effectVolume;
		}
		set{ 
			PlayerPrefs.SetFloat("EffectVolume", value);
			// The cache is written before UpdateEffectVolume, which reads effectVolume.
			_effectVolume = value;
			UpdateEffectVolume();
		}
	}

	public bool bgMute 
	{
		get{
			return bgVolume == 0 ? true : false;
		}
		set{
			bgVolume = value == true ? 0 : defaultBGVolume;
		}
	}
	private float bgVolume 
	{
		get{ 
			if(_bgVolume < 0)
				_bgVolume  = PlayerPrefs.GetFloat("BGVolume", defaultBGVolume);
			return _bgVolume;
		}
		set{ 
			PlayerPrefs.SetFloat("BGVolume", value);
			// Only bgAudio changes; other sources keep their volume.
			bgAudio.volume = value;
			_bgVolume = value;
		}
	}

	public virtual bool Play(string soundId)
	{
		for(int i = 0; i < soundList.Length; i++)
		{
			if(soundList[i].name == soundId)
			{
				effectAudio.PlayOneShot(soundList[i], effectVolume);
				
				return true;
			}
		}
		
		return false;
	}
	
	public virtual bool Play(GameObject parent, string soundId, bool loop = false)
	{
		for(int i = 0; i < soundList.Length; i++)
		{
			if(soundList[i].name == soundId)
			{
				if(!loop)
				{
					AudioSource.PlayClipAtPoint(soundList[i], parent.transform.position, effectVolume);
				}
				else
				{
					// An existing AudioSource on parent is reused, so its current clip is
					// replaced.
					AudioSource audio = parent.GetComponent<AudioSource>();
					if(audio == null)
					{
						audio = parent.AddComponent<AudioSource>();
					}
					
					audio.loop = loop;
					
					audio.volume = effectVolume;
					
					audio.clip = soundList[i];

					audio.Play();
				}
				
				return true;
			}
		}
		
		return false;
	}
	
	public virtual bool Play(AudioSource audio, string soundId, bool loop = false)
	{
		for(int i = 0; i < soundList.Length; i++)
		{
			if(soundList[i].name == soundId)
			{
				audio.loop = loop;
				
				audio.volume = effectVolume;
				audio.clip = soundList[i];
				
				audio.Play();
				
				return true;
			}
		}
		
		return false;
	}
	
	public virtual bool PlayBGSound(string soundId)
	{
		for(int i = 0; i < soundList.Length; i++)
		{
			if(soundList[i].name == soundId)
			{
				// Set only on a match; an unknown id leaves the previous value.
				currBGSound = soundId;
				if(bgAudio.isPlaying)
				{
					bgAudio.Stop();
				}

				bgAudio.clip = soundList[i];
				
				bgAudio.volume = bgVolume;
				
				bgAudio.Play();
				
				return true;
			}
		}		
		return false;
	}

	public virtual void StopBGSound()
	{
		if(bgAudio.isPlaying)
		{
			bgAudio.Stop();
		}

		currBGSound = string.Empty;
	}

	void UpdateEffectVolume()
	{
		// Stopped sources are skipped and keep their old volume until played again.
		AudioSource[] audioObjects = GameObject.FindObjectsOfType<AudioSource>();
		for(int i = 0; i < audioObjects.Length; i++)
		{
			if(audioObjects[i] == bgAudio)
				continue;

			if(audioObjects[i].isPlaying)
			{
				audioObjects[i].volume = effectVolume;
			}
		}
	}
}
