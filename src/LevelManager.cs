/*
 * Builds a horizontal carousel of level cards, one per level, and lets the player swipe between
 * them and tap the focused card to start that level. Start creates and sorts the cards, then
 * OnDifficultyChange reads saved completion flags and picks the focused card. Next, Previous and
 * SetInitialLevel all slide the parent by 4 units per card and call ScaleAndSwapSortLayer to
 * rescale and re-sort around the focus. forwardCounter is the shared cursor, kept equal to
 * GameManager._obj.LEVEL_NUMBER - 1.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class LevelManager : MonoBehaviour 
{
	/// <summary>
	/// Card prefab; the code expects its root to have a SpriteRenderer and Collider2D and at least
	/// five children with SpriteRenderers at indices 0 to 4.
	/// </summary>
	public GameObject _level;
	int forwardCounter = 0;
	float tweenTime = 0.50f;
	private float mouseDelta;
	private float lastMousePosition;
	/// <summary>
	/// b_isLevelTapped is set when a press starts on a card, so only a press released without a
	/// swipe starts the level.
	/// </summary>
	private bool b_canMove = false, b_isLevelTapped = false;
	public static LevelManager _obj;
	bool b_mouseUp = true;
	/// <summary>
	/// Gap in sorting order between neighbouring cards; offsets inside one card run from 0 to 4.
	/// </summary>
	int sortOrderStep = 4;
	/// <summary>
	/// Stays false while a shake runs so ShakeTheLock cannot stack shakes.
	/// </summary>
	bool b_isShakeComplete = true;
	/// <summary>
	/// Indexed directly by GameManager._obj.DifficutyLevel, so it needs an entry at every
	/// difficulty value used.
	/// </summary>
	public Sprite[] difficultyGrid;
	
	void Awake()
	{
		_obj = this;

		// Needs the SoundManager singleton to exist already, since it is only reached through its
		// static _obj.
		SoundManager._obj.toggleSoundButton();
		SoundManager._obj.StopAllSounds();
		SoundManager._obj.PlayIntroMusic();

		// A missing key reads as 0, so this runs on first launch only: it marks level 1 of
		// difficulty 1 completed and seeds PD, the difficulty Start reads.
		if(PlayerPrefs.GetInt("FirstPlay") == 0)
		{
			PlayerPrefs.SetInt("FirstPlay",1);
			PlayerPrefs.SetInt("CompletedLevel1_1",1);
			PlayerPrefs.SetInt("Difficulty1",1);
			PlayerPrefs.SetInt("PD",1);
		}
	}

	void Start () 
	{
		GameManager._obj.DifficutyLevel = PlayerPrefs.GetInt("PD");
		Debug.Log("GameManager._obj.DifficutyLevel  :   "+GameManager._obj.DifficutyLevel);

		// Children are added in order, so GetChild(i) is the card just created.
		for(int i = 0;i<GameManager._obj.TOTAL_LEVELS;i++)
		{
			GameObject obj = Instantiate(_level,new Vector3(0,0,0),Quaternion.identity) as GameObject;
			obj.name = "Level_"+(i+1).ToString();
			obj.transform.parent = this.transform;

			// Loads Image1, Image2 and so on from Resources; a missing image leaves loadedTexture
			// null and reading its width throws.
			Texture2D loadedTexture = (Texture2D)Resources.Load<Texture>("Image"+(i+1)); 
			Sprite newSprite = Sprite.Create(loadedTexture,new Rect(0.0f,0.0f,loadedTexture.width,loadedTexture.height),new Vector2(0.5f,0.5f));
			transform.GetChild(i).GetComponent<SpriteRenderer>().sprite = newSprite;

			// Cards shrink by 0.2 per step from the first, e.g. i = 2 gives (0.9, 0.6).
			transform.GetChild(i).transform.localScale = new Vector2(1.3f - i * 0.2f,1 - i * 0.2f);
			transform.GetChild(i).transform.position = new Vector2(i * 4,0.5f);

			// Each card's base order is -4 * i, e.g. card 2 gets -8, child 0 gets -6 and child 4
			// gets -4.
			transform.GetChild(i).GetComponent<SpriteRenderer>().sortingOrder = -sortOrderStep*i;
			transform.GetChild(i).transform.GetChild(1).GetComponent<SpriteRenderer>().sortingOrder = -sortOrderStep*i;
			transform.GetChild(i).transform.GetChild(4).GetComponent<SpriteRenderer>().sortingOrder = (-sortOrderStep*i) + 4;
			transform.GetChild(i).transform.GetChild(3).GetComponent<SpriteRenderer>().sortingOrder = (-sortOrderStep*i) + 1;
			transform.GetChild(i).transform.GetChild(2).GetComponent<SpriteRenderer>().sortingOrder = (-sortOrderStep*i) + 1;
			transform.GetChild(i).transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = (-sortOrderStep*i) + 2;

			transform.GetChild(i).transform.GetChild(3).gameObject.SetActive (false);
			transform.GetChild(i).transform.GetChild(3).GetComponent<SpriteRenderer>().sprite = difficultyGrid[GameManager._obj.DifficutyLevel];

			// Key has the form CompletedLevel<difficulty>_<level>, e.g. CompletedLevel2_5.
			if(PlayerPrefs.GetInt("CompletedLevel" + GameManager._obj.DifficutyLevel+ "_" + (i+1).ToString()) == 1)
			{
				transform.GetChild(i).transform.GetChild(2).gameObject.SetActive(false);
				transform.GetChild(i).transform.GetChild(4).gameObject.SetActive(false);
				GameManager._obj.LEVEL_NUMBER = i+1;
			}
			else
			{
				transform.GetChild(i).transform.GetChild(2).gameObject.SetActive(true);
				transform.GetChild(i).transform.GetChild(4).gameObject.SetActive(true);
			}
		}

		Debug.Log("Level Numberr   :  "+GameManager._obj.LEVEL_NUMBER);

		transform.GetChild(0).GetComponent<Collider2D>().enabled = true;
		// OnDifficultyChange reassigns forwardCounter straight after this.
		forwardCounter = GameManager._obj.LEVEL_NUMBER-1;

		OnDifficultyChange();
	}


	public void OnDifficultyChange()
	{
		for(int i = 0; i < GameManager._obj.TOTAL_LEVELS; i++)
		{
			if(PlayerPrefs.GetInt("CompletedLevel" + GameManager._obj.DifficutyLevel+ "_" + (i+1).ToString()) == 1)
			{
				transform.GetChild(i).transform.GetChild(2).gameObject.SetActive(false);
				transform.GetChild(i).transform.GetChild(4).gameObject.SetActive(false);
				transform.GetChild(i).transform.GetChild(3).gameObject.SetActive(false);

					// Overwritten on each completed level, so it ends on the highest completed
					// index; with none completed it keeps its earlier value.
					forwardCounter = i;
			}
			else
			{
				transform.GetChild(i).transform.GetChild(2).gameObject.SetActive(true);
				transform.GetChild(i).transform.GetChild(4).gameObject.SetActive(true);
				transform.GetChild(i).transform.GetChild(3).gameObject.SetActive(false);
			}
		}
		Debug.Log("==============     "+PlayerPrefs.GetInt("LevelOver"+GameManager._obj.DifficutyLevel));
		Debug.Log("Level Numberrrr   :   "+forwardCounter);
		// Below the level count, the card in focus also shows child 3 with the difficulty sprite;
		// otherwise focus goes to the saved LastLevel for this difficulty.
		if(PlayerPrefs.GetInt("LevelOver"+GameManager._obj.DifficutyLevel) < GameManager._obj.TOTAL_LEVELS)
		{
			transform.GetChild(forwardCounter).transform.GetChild(3).gameObject.SetActive(true);
			transform.GetChild(forwardCounter).transform.GetChild(3).GetComponent<SpriteRenderer>().sprite = difficultyGrid[GameManager._obj.DifficutyLevel];
		}
		else
		{
			forwardCounter = PlayerPrefs.GetInt("LastLevel" + GameManager._obj.DifficutyLevel)-1;
		}
		// Restores the forwardCounter + 1 relation before the carousel slides.
		GameManager._obj.LEVEL_NUMBER = forwardCounter + 1;
		SetInitialLevel();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Input is ignored while any ButtonHandler overlay is open.
		if(ButtonHandler._obj.b_isMoreGameOn || ButtonHandler._obj.b_isSettingOpen || ButtonHandler._obj.b_isResetOn)
			return;
		
		if(Input.GetKeyDown (KeyCode.Mouse0))
		{
			lastMousePosition = Input.mousePosition.x;

			// A zero-direction raycast tests only the point under the cursor; since just the
			// focused card has its collider on, only it can register a tap.
			RaycastHit2D tapped_obj = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition),Vector2.zero);
			if(tapped_obj.collider != null && tapped_obj.collider.name.Contains("Level"))
			{
				b_isLevelTapped = true;
			}
		}
		else if(Input.GetKey (KeyCode.Mouse0))
		{
			mouseDelta = Input.mousePosition.x - lastMousePosition;
			// mouseDelta is pixels moved since the last frame. Any swipe cancels the pending tap,
			// even while the slide tween still runs.
			if(Mathf.Abs(mouseDelta) > 10f)
				b_isLevelTapped = false;
			// Moves are blocked while b_canMove is set, which lasts until the slide tween completes.
			if(Mathf.Abs(mouseDelta) > 10f && !b_canMove)
			{
				// Dragging right shows the previous card, dragging left the next.
				if(mouseDelta > 0)
				{
					Previous();
				}
				else
				{
					Next();
				}
			}
			// Storing the position every frame makes mouseDelta a per-frame speed, so a slow drag
			// never passes the 10-pixel threshold.
			lastMousePosition = Input.mousePosition.x;
		}
		else if(Input.GetKeyUp(KeyCode.Mouse0))
		{
			lastMousePosition = 0;
			mouseDelta = 0;
			Debug.Log("b_isLevelTapped    :   "+b_isLevelTapped);
			if(b_isLevelTapped)
			{
				b_isLevelTapped = false;
				ButtonHandler._obj.BTN_PlayGame();
			}
		}
	}

	void SetInitialLevel()
	{
		// Keeps GetChild from throwing when a saved index exceeds the card count.
		if(forwardCounter < transform.childCount)
		{
			ScaleAndSwapSortLayer();
			// Moving by -4 per card matches the 4-unit card spacing, e.g. forwardCounter 3 slides
			// to x = -12.
			transform.DOMoveX(-forwardCounter * 4,tweenTime).OnComplete(TweenComplete);
		}
	}

	public void ShakeTheLock()
	{
		if(b_isShakeComplete)
		{
			b_isShakeComplete = false;
			// Shakes child 4 of the focused card for 0.5 s with strength 1, vibrato 10 and
			// randomness 20.
			transform.GetChild(forwardCounter).transform.GetChild(4).DOShakeScale(0.5f,1,10,20).OnComplete(OnShakeComplete);
		}
	}

	void OnShakeComplete()
	{
		b_isShakeComplete = true;
	}

	public void Next()
	{
		// Stops at the last card; b_canMove is checked in Update, not here.
		if(forwardCounter < transform.childCount-1)
		{
			SoundManager._obj.PlayButtonSound();
			b_canMove = true;
			forwardCounter++;
			GameManager._obj.LEVEL_NUMBER ++;
			Debug.Log("Nexttttttttttt   :   "+GameManager._obj.LEVEL_NUMBER);
			ScaleAndSwapSortLayer();
			transform.DOMoveX(-forwardCounter * 4,tweenTime).OnComplete(TweenComplete);
		}
	}

	void TweenComplete()
	{
		b_canMove = false;
	}

	public void Previous()
	{
		// Stops at the first card.
		if(forwardCounter > 0)
		{
			SoundManager._obj.PlayButtonSound();
			b_canMove = true;
			
			forwardCounter--;
			
			GameManager._obj.LEVEL_NUMBER --;
			Debug.Log("Previous   :   "+GameManager._obj.LEVEL_NUMBER);
			ScaleAndSwapSortLayer();
			transform.DOMoveX(-forwardCounter * 4,tweenTime).OnComplete(TweenComplete);
		}
	}

	void ScaleAndSwapSortLayer()
	{
		// Cards from the focus onward get smaller and sort lower with distance, e.g.
		// forwardCounter 2 and i = 4 give scale (0.9, 0.6, 1) and base order -8.
		for(int i = forwardCounter;i<transform.childCount;i++)
		{
			Vector3 scale = new Vector3(1.3f+ (forwardCounter-i) * 0.2f,1 + (forwardCounter-i) * 0.2f,1);
			transform.GetChild(i).transform.DOScale(scale,tweenTime).SetEase(Ease.InOutBack);
			transform.GetChild(i).GetComponent<SpriteRenderer>().sortingOrder = (-sortOrderStep*i) + sortOrderStep*forwardCounter;
			transform.GetChild(i).transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = (-sortOrderStep*i) + sortOrderStep*forwardCounter + 2;
			transform.GetChild(i).transform.GetChild(1).GetComponent<SpriteRenderer>().sortingOrder = (-sortOrderStep*i) + sortOrderStep*forwardCounter;
			transform.GetChild(i).transform.GetChild(2).GetComponent<SpriteRenderer>().sortingOrder = (-sortOrderStep*i) + sortOrderStep*forwardCounter + 1;
			transform.GetChild(i).transform.GetChild(3).GetComponent<SpriteRenderer>().sortingOrder = (-sortOrderStep*i) + sortOrderStep*forwardCounter + 1;
			transform.GetChild(i).transform.GetChild(4).GetComponent<SpriteRenderer>().sortingOrder = (-sortOrderStep*i) + sortOrderStep*forwardCounter + 4;
			transform.GetChild(i).GetComponent<Collider2D>().enabled = false;

		}

		// Only the focused card keeps an enabled collider, which limits taps to it.
		transform.GetChild(forwardCounter).GetComponent<Collider2D>().enabled = true;

		for(int i = forwardCounter-1;i>=0;i--)
		{
			// Cards before the focus mirror the same falloff, e.g. one card back gets scale (1.1,
			// 0.8, 1) and base order -4.
			Vector3 scale = new Vector3(1.3f+(i-forwardCounter) * 0.2f,1 + (i-forwardCounter) * 0.2f,1);
			transform.GetChild(i).transform.DOScale(scale,tweenTime).SetEase(Ease.InOutBack);
			
			transform.GetChild(i).GetComponent<SpriteRenderer>().sortingOrder = (sortOrderStep*i) -  sortOrderStep*forwardCounter;
			transform.GetChild(i).transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = (sortOrderStep*i) -  sortOrderStep*forwardCounter + 2 ;
			transform.GetChild(i).transform.GetChild(1).GetComponent<SpriteRenderer>().sortingOrder = (sortOrderStep*i) -  sortOrderStep*forwardCounter;
			transform.GetChild(i).transform.GetChild(2).GetComponent<SpriteRenderer>().sortingOrder = (sortOrderStep*i) -  sortOrderStep*forwardCounter  + 1;
			transform.GetChild(i).transform.GetChild(4).GetComponent<SpriteRenderer>().sortingOrder = (sortOrderStep*i) -  sortOrderStep*forwardCounter  + 4;
			transform.GetChild(i).transform.GetChild(3).GetComponent<SpriteRenderer>().sortingOrder = (sortOrderStep*i) -  sortOrderStep*forwardCounter  + 1;

			transform.GetChild(i).GetComponent<Collider2D>().enabled = false;
		}
	}
}
