// Does the engine's part on the stand-ins: builds each scene in code, starts at Preload (or the scene
// named on the command line), then runs frames of 1/30 s on the commands of standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
	/// <summary>
	/// The first argument, if any, names the starting scene, and each line of standard input then
	/// runs as one command until input ends.
	/// </summary>
	static void Main(string[] args)
	{
		Start(args.Length > 0 ? args[0] : "Preload");
		for(string line; (line = Console.ReadLine()) != null; )
			Do(line);
	}

	/// <summary>
	/// Registers every scene builder, asks for the given scene and runs one frame of zero length,
	/// at whose end that scene is built; its behaviours get Awake and Start only on the next frame.
	/// </summary>
	internal static void Start(string scene)
	{
		// One level per Image*.png beside the program, so with five such files the ranges below
		// cover levels 1 to 5.
		int levels = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), "Image*.png").Length;
		Engine.scenes["Preload"] = () => Add<Preload>("Preload");
		Engine.scenes["Loading"] = () => Add<Loading>("Loading").bg = Add<SpriteRenderer>("bg").gameObject;
		Engine.scenes["GameScene"] = () => { };
		Engine.scenes["NextScene"] = () =>
		{
			Add<GameManager>("GameManager").TOTAL_LEVELS = levels;
			NextScene next = Add<NextScene>("NextScene");
			RectTransform panel = Add<RectTransform>("LevelCompletePannel"), play = Add<RectTransform>("PlayButton");
			panel.anchoredPosition = new Vector2(-1266, 0);
			play.anchoredPosition = new Vector2(927, 0);
			next.LevelCompletePannel = panel.gameObject;
			next.PlayButton = play.gameObject;
			Add<Renderer>("sampleImage");
			Add<StarEffect>("StarEffect");
		};
		Engine.scenes["MenuScene"] = () =>
		{
			Add<Camera>("Main Camera").transform.position = new Vector3(0, 0, -10);
			Add<GameManager>("GameManager").TOTAL_LEVELS = levels;
			// The sound button is a child of the SoundManager, so it is kept across loads with it.
			SoundManager sound = Add<SoundManager>("SoundManager");
			sound.soundHandler = Add<Transform>("SoundButton", sound).gameObject;
			Add<SpriteRenderer>("On", sound.soundHandler.transform);
			Add<SpriteRenderer>("Off", sound.soundHandler.transform);
			sound.gameSFX = new[] { "Intro", "GameMusic", "Animal", "Button", "LevelComplete", "PiecePlaced" }.Select(n =>
			{
				AudioSource source = Add<AudioSource>(n, sound);
				source.clip = new AudioClip { name = n };
				return source;
			}).ToArray();
			// Range(2, levels - 1) names the clips Animal2 up to Animal{levels}: with five levels
			// that is Animal2 to Animal5.
			sound._animalSounds = Enumerable.Range(2, levels - 1).Select(n => new AudioClip { name = "Animal" + n }).ToArray();
			Add<ButtonHandler>("ButtonHandler");
			LevelManager menu = Add<LevelManager>("LevelManager");
			menu._level = Card();
			menu.difficultyGrid = Enumerable.Range(0, 4).Select(d => new Sprite { name = "Grid" + d }).ToArray();
			StarController list = Add<StarController>("LevelList");
			// Each entry's child 0 is its title and child 1 holds its three star slots, which all
			// start empty.
			for(int n = 1; n <= levels; n++)
			{
				Transform entry = Add<Transform>("Entry" + n, list);
				Add<Transform>("Title", entry);
				Transform slots = Add<Transform>("Stars", entry);
				for(int j = 0; j < 3; j++)
					Add<Image>("Slot" + j, slots).sprite = new Sprite { name = "EmptyStar" };
			}
		};
		Application.LoadLevel(scene);
		Engine.Frame(0);
	}

	/// <summary>
	/// The object starts as a root and moves under a live parent, keeping its world position; a
	/// type the object already has, such as Transform, is returned instead of a second one.
	/// </summary>
	static T Add<T>(string name, Component parent = null) where T : Component, new()
	{
		GameObject o = new GameObject(name);
		if(parent)
			o.transform.parent = parent.transform;
		return o.GetComponent<T>() ?? o.AddComponent<T>();
	}

	// The level card prefab: not an object of the scene. Children 0 and 1 are its face, 2 the lock's
	// shade, 3 the difficulty grid, 4 the lock.
	static GameObject Card()
	{
		GameObject card = Add<SpriteRenderer>("Level").gameObject;
		BoxCollider2D box = card.AddComponent<BoxCollider2D>();
		box.size = new Vector2(3, 2.2f);
		box.enabled = false;
		foreach(string part in new[] { "Face", "Frame", "Shade", "Grid", "Lock" })
			Add<SpriteRenderer>(part, card.transform);
		// Once it is off the roots list, frames, Find and Raycast don't see the card and scene
		// loads don't kill it, yet it can still be cloned.
		GameObject.roots.Remove(card);
		return card;
	}

	static float F(string s)
	{
		// The invariant culture makes a dot the decimal mark whatever the machine's locale.
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	internal static void Do(string line)
	{
		// An empty line has no first word and falls through to the usage message.
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch(w.FirstOrDefault())
		{
			case "wait":
				// Seconds become whole frames: wait 0.6 runs 18 frames and wait 0.1 runs 3.
				for(int i = (int)Math.Round(F(w[1]) * 30); i > 0; i--)
					Engine.Frame(1 / 30f);
				return;
			case "down":
			// move also presses the button, so a move with no down before it still starts a drag;
			// down, move and up each run one frame after setting the input.
			case "move":
				Input.mousePosition = new Vector3(F(w[1]), F(w[2]), 0);
				Input.held = true;
				break;
			case "up":
				Input.held = false;
				break;
			case "call":
				string[] m = w[1].Split('.');
				// The first match in parent-first scene order; First throws if there is none,
				// GetMethod sees only public methods, and no frame follows.
				Component c = Engine.All().SelectMany(o => o.components).First(x => x.GetType().Name == m[0]);
				c.GetType().GetMethod(m[1]).Invoke(c, null);
				return;
			case "show":
				GameObject.roots.ForEach(o => Show(o, ""));
				return;
			default:
				Console.WriteLine("Commands: wait S, down X Y, move X Y, up, call Component.Method, show");
				return;
		}
		Engine.Frame(1 / 30f);
	}

	static void Show(GameObject o, string indent)
	{
		if(!o.activeSelf)
			return;
		Console.WriteLine(indent + o.name + " at " + o.transform.position + " scale " + o.transform.localScale);
		// Skips the Transform, which every object gets first.
		foreach(Component c in o.components.Skip(1))
			Console.WriteLine(indent + "  " + c.GetType().Name + string.Concat(c.GetType().GetFields().Where(f => !f.IsStatic && !f.FieldType.IsArray).Select(f => " " + f.Name + "=" + f.GetValue(c))));
		foreach(Transform t in o.transform.children)
			Show(t.gameObject, indent + "  ");
	}
}
