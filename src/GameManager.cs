using UnityEngine;

/// <summary>
/// Single instance kept across scene loads, made the way SoundManager makes its own. TOTAL_LEVELS is
/// the number of level images shipped.
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager _obj;
	public int TOTAL_LEVELS;
	public int LEVEL_NUMBER;
	public int DifficutyLevel;
	public bool b_canMoveBack;

	void Awake()
	{
		if(_obj)
		{
			Destroy(gameObject);
		}
		else
		{
			_obj = this;
			DontDestroyOnLoad(this);
		}
	}
}
