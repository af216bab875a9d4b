using UnityEngine;

/// <summary>
/// The menu's buttons. While an overlay flag is set, LevelManager ignores swipes and taps.
/// </summary>
public class ButtonHandler : MonoBehaviour
{
	public static ButtonHandler _obj;
	public bool b_isMoreGameOn, b_isSettingOpen, b_isResetOn;

	void Awake()
	{
		_obj = this;
	}

	/// <summary>
	/// Plays the front card's level if it is open on this difficulty, else shakes its lock.
	/// </summary>
	public void BTN_PlayGame()
	{
		if(PlayerPrefs.GetInt("CompletedLevel" + GameManager._obj.DifficutyLevel + "_" + GameManager._obj.LEVEL_NUMBER) == 1)
		{
			SoundManager._obj.PlayButtonSound();
			Application.LoadLevel("GameScene");
		}
		else
		{
			LevelManager._obj.ShakeTheLock();
		}
	}
}
