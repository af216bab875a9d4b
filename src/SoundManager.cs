/*
 * Singleton that persists across scenes and owns the game's audio sources, the saved mute setting
 * and the on/off button display. Every play and stop method addresses a fixed index in gameSFX, so
 * that array needs at least six sources in a set order.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {
	public static SoundManager _obj;
	public GameObject soundHandler;
	public AudioSource[] gameSFX;
	public bool isSoundOn = false;
	public AudioClip[] _animalSounds;

	// Use this for initialization
	void Awake () {
		// A copy created when a later scene loads destroys itself, so the first instance survives.
		if(_obj)
		{
			Destroy(gameObject);
		}
		else
		{
			_obj = this;
			DontDestroyOnLoad(this);
		}

		// musicOn is stored inverted: 0, the default for a missing key, means sound on.
		if(PlayerPrefs.GetInt("musicOn")==0)
		{
			isSoundOn = true;
		}
	}

	public void soundOnOff()
	{
		if(PlayerPrefs.GetInt("musicOn")== 0)
		{
			PlayerPrefs.SetInt("musicOn", 1);
			isSoundOn = false;
		}
		else
		{
			PlayerPrefs.SetInt("musicOn", 0);
			isSoundOn = true;
		}
		
		// Refreshes the button and mute state after each flip.
		toggleSoundButton();
	}

	void EnableSoundHandler()
	{
		toggleSoundButton();
	}

	public void toggleSoundButton()
	{
		// When soundHandler is unset, the sources are not muted or unmuted either.
		if(soundHandler != null)
		{
			if(isSoundOn)
			{
				soundHandler.transform.GetChild(0).gameObject.SetActive(true);
				soundHandler.transform.GetChild(1).gameObject.SetActive(false);
			}
			else
			{
				soundHandler.transform.GetChild(0).gameObject.SetActive(false);
				soundHandler.transform.GetChild(1).gameObject.SetActive(true);
			}
			for(int i =0;i<gameSFX.Length;i++)
			{
				gameSFX[i].mute = !isSoundOn;
			}
		}
	}

	public void StopAllSounds()
	{
		for(int i =0;i<gameSFX.Length;i++)
		{
			gameSFX[i].Stop();
		}
	}

	public void StopIntroMusic()
	{
		gameSFX[0].Stop();	
	}

	public void PlayIntroMusic()
	{
		gameSFX[0].Play();
	}

	public void StopGameMusic()
	{
		gameSFX[1].Stop();
	}

	public void PlayGameMusic()
	{
		gameSFX[1].Play();
	}

	public void PlayAnimalSound()
	{
		Debug.Log("====================    "+GameManager._obj.LEVEL_NUMBER);
		// The clip index is LEVEL_NUMBER - 2, e.g. level 3 plays _animalSounds[1], so LEVEL_NUMBER
		// must be at least 2.
		gameSFX[2].clip = _animalSounds[GameManager._obj.LEVEL_NUMBER-2];
		// panLevel sets how much 3D positioning applies; 0.15 keeps the sound mostly 2D.
		gameSFX[2].panLevel = 0.15f;
		gameSFX[2].Play();	
	}

	public void StopAnimalSound()
	{
		gameSFX[2].Stop();
	}

	public void PlayButtonSound()
	{
		gameSFX[3].Play();	
	}

	public void PlayPiecePlacedSound()
	{
		gameSFX[5].Play();	
	}

	public void PlayLevelCompleteSound()
	{
		gameSFX[4].Play();
	}
}
