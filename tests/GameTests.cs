/*
 * Drives the game through Program.Start and Program.Do as typed commands would, then checks scene
 * names, saved prefs, object placement and sound state. A wait of N seconds runs N × 30 frames,
 * and screen points map to world units at 100 px each around (400, 300). A swipe of 100 px is
 * therefore one unit, and a tap at (400, 350) lands at world (0, 0.5), over the card in front.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is shared, so these run one at a time, from a clean engine and no saved prefs.
public class GameTests
{
	/// <summary>
	/// Reset kills every object but leaves statics such as GameManager._obj pointing at destroyed
	/// objects, which test false, so the next scene's managers take over.
	/// </summary>
	public GameTests()
	{
		Engine.Reset();
		PlayerPrefs.DeleteAll();
	}

	static void Do(params string[] commands)
	{
		foreach(string command in commands)
			Program.Do(command);
	}

	/// <summary>
	/// Prefs are saved before the menu is built so that its setup reads them, and the wait gives
	/// the scene 30 frames to settle.
	/// </summary>
	static void Menu(params string[] prefs)
	{
		foreach(string key in prefs)
			PlayerPrefs.SetInt(key.Split('=')[0], int.Parse(key.Split('=')[1]));
		Program.Start("MenuScene");
		Do("wait 1");
	}

	/// <summary>
	/// A negative dx drags left, and the 0.6 s wait runs 18 frames for any move to end.
	/// </summary>
	static void Swipe(int dx)
	{
		Do("down 400 350", "move " + (400 + dx) + " 350", "up", "wait 0.6");
	}

	static Transform Card(int n)
	{
		return GameObject.Find("Level_" + n).transform;
	}

	static AudioSource[] Sfx
	{
		get { return SoundManager._obj.gameSFX; }
	}

	[Fact]
	public void PreloadShowsTheSplashThenLoadsTheMenuAfterThreeSeconds()
	{
		Program.Start("Preload");
		Do("wait 0.1");
		Assert.Equal("Loading", Application.loadedLevelName);
		Do("wait 2.9");
		Assert.Equal("Loading", Application.loadedLevelName);
		Do("wait 0.1");
		Assert.Equal("MenuScene", Application.loadedLevelName);
	}

	[Fact]
	public void FirstStartUnlocksLevelOneAndStacksACardForEachImage()
	{
		Menu();
		Assert.Equal(new[] { 1, 1, 1 }, new[] { "FirstPlay", "CompletedLevel1_1", "PD" }.Select(PlayerPrefs.GetInt));
		Assert.Equal(5, LevelManager._obj.transform.childCount);
		for(int i = 0; i < 5; i++)
		{
			Transform card = Card(i + 1);
			Assert.Equal("Image" + (i + 1), card.GetComponent<SpriteRenderer>().sprite.name);
			// Cards sit 4 units apart and shrink by 0.2 per place: card 3 (i = 2) is at x = 8 with
			// scale 0.9 by 0.6.
			Assert.Equal(i * 4, card.position.x, 3);
			Assert.Equal(1.3 - i * 0.2, card.localScale.x, 3);
			Assert.Equal(1 - i * 0.2, card.localScale.y, 3);
			// Children 2 and 4 are the lock's shade and the lock, per Program.Card, shown on every
			// card but the first.
			Assert.Equal(i > 0, card.GetChild(2).gameObject.activeSelf);
			Assert.Equal(i > 0, card.GetChild(4).gameObject.activeSelf);
		}
		Assert.Equal(1, GameManager._obj.LEVEL_NUMBER);
		// Slot 0 is the Intro source in Program's order, and slot 3 below is the Button sound.
		Assert.True(Sfx[0].isPlaying);
	}

	[Fact]
	public void SwipesMoveBetweenCardsButNotPastTheEnds()
	{
		Menu();
		Swipe(100);
		Assert.Equal(1, GameManager._obj.LEVEL_NUMBER);
		Assert.False(Sfx[3].isPlaying);
		Swipe(-100);
		Assert.Equal(2, GameManager._obj.LEVEL_NUMBER);
		Assert.Equal(-4, LevelManager._obj.transform.position.x, 3);
		Assert.True(Sfx[3].isPlaying);
		Swipe(100);
		Assert.Equal(0, LevelManager._obj.transform.position.x, 3);
		for(int i = 0; i < 5; i++)
			Swipe(-100);
		Assert.Equal(5, GameManager._obj.LEVEL_NUMBER);
		// Five left swipes from card 1 stop at card 5: x = -(5 - 1) × 4 = -16.
		Assert.Equal(-16, LevelManager._obj.transform.position.x, 3);
	}

	[Fact]
	public void TappingTheFrontCardShakesALockOrPlaysAnOpenLevel()
	{
		Menu("FirstPlay=1", "PD=1", "CompletedLevel1_1=1", "CompletedLevel1_2=1");
		Assert.Equal(2, GameManager._obj.LEVEL_NUMBER);
		Swipe(-100);
		Transform padlock = Card(3).GetChild(4);
		Do("down 400 350", "up", "wait 0.1");
		Assert.NotEqual(1, padlock.localScale.x);
		Do("wait 0.5");
		Assert.Equal(1, padlock.localScale.x);
		Assert.Equal("MenuScene", Application.loadedLevelName);
		Swipe(100);
		// No wait is needed, because a scene asked for during the up frame is built at that
		// frame's end.
		Do("down 400 350", "up");
		Assert.Equal("GameScene", Application.loadedLevelName);
		Assert.Equal(2, GameManager._obj.LEVEL_NUMBER);
	}

	[Fact]
	public void SavedProgressOnAnotherDifficultyChoosesTheFrontCard()
	{
		Menu("FirstPlay=1", "PD=2", "CompletedLevel2_1=1", "CompletedLevel2_2=1", "CompletedLevel2_3=1");
		Assert.Equal(3, GameManager._obj.LEVEL_NUMBER);
		Assert.Equal(-8, LevelManager._obj.transform.position.x, 3);
		Transform grid = Card(3).GetChild(3);
		Assert.True(grid.gameObject.activeSelf);
		Assert.Equal("Grid2", grid.GetComponent<SpriteRenderer>().sprite.name);
		// The prefs stay, as only the constructor deletes them, so this menu also reads the ones
		// set above.
		Engine.Reset();
		Menu("LevelOver2=5", "LastLevel2=2");
		Assert.Equal(2, GameManager._obj.LEVEL_NUMBER);
		Assert.False(Card(3).GetChild(3).gameObject.activeSelf);
	}

	[Fact]
	public void SoundButtonMutesEverySourceAndBack()
	{
		Menu();
		Transform button = SoundManager._obj.soundHandler.transform;
		foreach(bool off in new[] { true, false })
		{
			// Runs soundOnOff on the first SoundManager, outside any frame; child 0 of the button
			// is On and child 1 is Off.
			Do("call SoundManager.soundOnOff");
			Assert.Equal(off ? 1 : 0, PlayerPrefs.GetInt("musicOn"));
			Assert.All(Sfx, s => Assert.Equal(off, s.mute));
			Assert.Equal(!off, button.GetChild(0).gameObject.activeSelf);
			Assert.Equal(off, button.GetChild(1).gameObject.activeSelf);
		}
	}

	[Fact]
	public void EachSoundPlaysOnItsSlotAndAllStopTogether()
	{
		Menu();
		SoundManager sound = SoundManager._obj;
		GameManager._obj.LEVEL_NUMBER = 4;
		sound.PlayAnimalSound();
		Assert.Equal("Animal4", Sfx[2].clip.name);
		Assert.True(Sfx[2].isPlaying);
		// Slots 3, 4 and 5 are Button, LevelComplete and PiecePlaced in Program's order.
		foreach(var (play, slot) in new (Action, int)[] { (sound.PlayButtonSound, 3), (sound.PlayLevelCompleteSound, 4), (sound.PlayPiecePlacedSound, 5) })
		{
			sound.StopAllSounds();
			Assert.DoesNotContain(Sfx, s => s.isPlaying);
			play();
			Assert.Equal(new[] { slot }, Enumerable.Range(0, 6).Where(i => Sfx[i].isPlaying));
		}
	}

	[Fact]
	public void StarsFillTheFirstSlotsOfTheirEntry()
	{
		Menu("StarCount_0=2");
		Image[] slots = GameObject.Find("LevelList").transform.GetChild(0).GetChild(1).GetComponentsInChildren<Image>();
		Assert.Equal(new[] { "star", "star", "EmptyStar" }, slots.Select(s => s.sprite.name));
	}

	[Fact]
	public void StarEffectRemovesItselfAfterItsTime()
	{
		Program.Start("NextScene");
		Do("wait 5");
		Assert.NotNull(GameObject.Find("StarEffect"));
		Do("wait 0.5");
		Assert.Null(GameObject.Find("StarEffect"));
	}

	[Fact]
	public void LevelCompleteScreenBringsItsPanelsIn()
	{
		Program.Start("NextScene");
		Do("wait 1.5");
		Assert.Equal(-466, GameObject.Find("LevelCompletePannel").GetComponent<RectTransform>().anchoredPosition.x, 2);
		Assert.Equal(127, GameObject.Find("PlayButton").GetComponent<RectTransform>().anchoredPosition.x, 2);
		Assert.Equal("_LightUp:0.3 _Color:1 _Transparency:0.3", GameObject.Find("sampleImage").renderer.material.ToString());
		Assert.True(GameManager._obj.b_canMoveBack);
	}

	[Fact]
	public void OverlaysAndDragsKeepTheMenuFromPlaying()
	{
		Menu();
		ButtonHandler buttons = ButtonHandler._obj;
		foreach(Action<bool> overlay in new Action<bool>[] { b => buttons.b_isMoreGameOn = b, b => buttons.b_isSettingOpen = b, b => buttons.b_isResetOn = b })
		{
			overlay(true);
			Swipe(-100);
			Do("down 400 350", "up", "wait 0.1");
			Assert.Equal(1, GameManager._obj.LEVEL_NUMBER);
			Assert.Equal("MenuScene", Application.loadedLevelName);
			overlay(false);
		}
		// Releasing after a 50 px drag must not start level 1, even though level 1 is open.
		Do("down 400 350", "move 450 350", "up", "wait 0.1");
		Assert.Equal("MenuScene", Application.loadedLevelName);
		PlayerPrefs.SetInt("CompletedLevel1_2", 1);
		Do("down 400 350", "move 300 350", "up", "down 550 350", "move 650 350", "up", "wait 0.6");
		Assert.Equal("MenuScene", Application.loadedLevelName);
	}

	[Fact]
	public void ComingBackToTheMenuKeepsOneSoundManagerAndGameManager()
	{
		Menu();
		// The tap opens level 1, which the first start unlocks, so GameScene loads and the
		// managers marked to survive loads stay.
		Do("down 400 350", "up", "wait 0.1");
		SoundManager sound = SoundManager._obj;
		GameManager game = GameManager._obj;
		Application.LoadLevel("MenuScene");
		// The menu's new GameManager finds the old one in Awake and destroys itself, and these
		// frames let that destruction run.
		Do("wait 0.1");
		Assert.Same(sound, SoundManager._obj);
		Assert.Same(game, GameManager._obj);
		Assert.Single(Engine.All(), o => o.GetComponent<SoundManager>());
		Assert.Single(Engine.All(), o => o.GetComponent<GameManager>());
	}
}
