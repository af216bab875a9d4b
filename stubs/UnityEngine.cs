// Stand-in for the Unity engine (and its UI Image): only the members that src/ and the example call,
// with a plain frame loop (Engine). There is no renderer, sound device or physics engine behind it.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static float time;
		internal static string level;
		internal static List<(MonoBehaviour b, string m, float at)> invokes = new List<(MonoBehaviour, string, float)>();
		internal static List<(GameObject o, float at)> destroys = new List<(GameObject, float)>();
		internal static List<Func<float, bool>> tweens = new List<Func<float, bool>>();

		// Active objects of the scene, parents before their children.
		internal static IEnumerable<GameObject> All()
		{
			return GameObject.roots.ToList().SelectMany(Tree);
		}

		internal static IEnumerable<GameObject> Tree(GameObject o)
		{
			return o.activeSelf ? new[] { o }.Concat(o.transform.children.ToList().SelectMany(t => Tree(t.gameObject))) : new GameObject[0];
		}

		static void Call(MonoBehaviour b, string method)
		{
			if(b)
				b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
		}

		internal static void Frame(float dt)
		{
			time += dt;
			List<MonoBehaviour> all = All().SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
			List<MonoBehaviour> fresh = all.Where(b => !b.started).ToList();
			// Awake runs here, on the first frame after an object is made; Unity calls it as soon
			// as the object is created or its scene loads.
			fresh.ForEach(b => Call(b, "Awake"));
			foreach(MonoBehaviour b in fresh)
			{
				b.started = true;
				Call(b, "Start");
			}
			all.Where(b => b.enabled).ToList().ForEach(b => Call(b, "Update"));
			foreach(var i in invokes.Where(i => i.at <= time + 1e-4f).ToList())
			{
				invokes.Remove(i);
				Call(i.b, i.m);
			}
			tweens.RemoveAll(step => step(dt));
			foreach(var d in destroys.Where(d => d.at <= time + 1e-4f).ToList())
			{
				destroys.Remove(d);
				d.o.Kill();
			}
			Input.wasHeld = Input.held;
			if(level != null)
			{
				string name = level;
				level = null;
				GameObject.roots.Where(o => !o.kept).ToList().ForEach(o => o.Kill());
				Application.loadedLevelName = name;
				Console.WriteLine("Loaded scene " + name);
				scenes[name]();
			}
		}

		internal static void Reset()
		{
			GameObject.roots.ToList().ForEach(o => o.Kill());
			invokes.Clear();
			destroys.Clear();
			tweens.Clear();
			level = null;
			Input.held = Input.wasHeld = false;
		}
	}

	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		public static implicit operator bool(Object o)
		{
			return !(o is null) && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			return ReferenceEquals(a, b) || (!a && !b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override string ToString()
		{
			// Gives the bare name, while Unity's Object.ToString adds the type in brackets after
			// it.
			return name;
		}

		internal Object Copy()
		{
			return (Object)MemberwiseClone();
		}

		/// <summary>
		/// Only a GameObject can be copied here, since a component throws at the cast, and the
		/// rotation is ignored; Unity also takes a component and returns its copy.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = ((GameObject)original).Clone(original.name + "(Clone)");
			copy.transform.position = position;
			return copy;
		}

		/// <summary>
		/// A component throws at the cast here, while Unity's Destroy on a component removes only
		/// that component.
		/// </summary>
		public static void Destroy(Object obj, float t = 0)
		{
			Engine.destroys.Add(((GameObject)obj, Engine.time + t));
		}

		/// <summary>
		/// A GameObject passed here throws at the cast, while Unity accepts one.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			((Component)target).gameObject.kept = true;
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> roots = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool kept;
		public Transform transform;
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name)
		{
			this.name = name;
			roots.Add(this);
			transform = AddComponent<Transform>();
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
		}

		public static GameObject Find(string name)
		{
			return Engine.All().FirstOrDefault(o => o.name == name);
		}

		internal GameObject Clone(string name)
		{
			GameObject copy = new GameObject(name);
			copy.activeSelf = activeSelf;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localScale = transform.localScale;
			foreach(Component c in components.Skip(1))
			{
				Component cc = (Component)c.Copy();
				cc.gameObject = copy;
				copy.components.Add(cc);
			}
			foreach(Transform t in transform.children)
				t.gameObject.Clone(t.name).transform.parent = copy.transform;
			return copy;
		}

		internal void Kill()
		{
			destroyed = true;
			components.ForEach(c => c.destroyed = true);
			transform.children.ToList().ForEach(t => t.gameObject.Kill());
			if(transform.parent is null)
				roots.Remove(this);
			else
				transform.parent.children.Remove(transform);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return Engine.Tree(gameObject).SelectMany(o => o.components).OfType<T>().ToArray();
		}
	}

	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		Transform _parent;
		public Vector3 localPosition, localScale = new Vector3(1, 1, 1);

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		// Keeps the world position, as Unity does.
		public Transform parent
		{
			get { return _parent; }
			set
			{
				Vector3 p = position;
				if(_parent is null)
					GameObject.roots.Remove(gameObject);
				else
					_parent.children.Remove(this);
				_parent = value;
				if(value is null)
					GameObject.roots.Add(gameObject);
				else
					value.children.Add(this);
				position = p;
			}
		}

		public Vector3 position
		{
			// Adds up parent positions only, ignoring parent scale and rotation, which Unity
			// applies.
			get { return _parent is null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent is null ? value : value - _parent.position; }
		}
	}

	/// <summary>
	/// Sits beside the object's Transform instead of replacing it, so anchoredPosition never moves
	/// transform.position, unlike Unity, where RectTransform is the Transform.
	/// </summary>
	public class RectTransform : Component
	{
		public Vector2 anchoredPosition;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add((this, methodName, Engine.time + time));
		}
	}

	public class Camera : Behaviour
	{
		public static Camera main
		{
			// The first active camera, not the one tagged MainCamera as in Unity.
			get { return Engine.All().Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c); }
		}

		// Orthographic, on an 800 x 600 px screen with 100 px to a unit, centred on the camera.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			// p.z is ignored and the camera's z is kept, while Unity takes p.z as the distance in
			// front of the camera.
			return new Vector3((p.x - 400) / 100 + c.x, (p.y - 300) / 100 + c.y, c.z);
		}
	}

	public class Material : Object
	{
		internal Dictionary<string, float> values = new Dictionary<string, float>();

		public void SetFloat(string name, float value)
		{
			values[name] = value;
		}

		public override string ToString()
		{
			return string.Join(" ", values.Select(v => v.Key + ":" + v.Value));
		}
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public int sortingOrder;
	}

	public class Collider2D : Behaviour
	{
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
	}

	public static class Physics2D
	{
		// Only a zero-length ray: the first enabled box that holds the point.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			return new RaycastHit2D { collider = Engine.All().SelectMany(o => o.components).OfType<BoxCollider2D>().FirstOrDefault(b =>
			{
				Vector3 p = b.transform.position, s = b.transform.localScale;
				return b.enabled && Math.Abs(origin.x - p.x) <= b.size.x * s.x / 2 && Math.Abs(origin.y - p.y) <= b.size.y * s.y / 2;
			}) };
		}
	}

	public class AudioClip : Object
	{
	}

	// No sound device: Play and Stop only record whether it plays.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool mute, isPlaying;
		public float panLevel;

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
	}

	public class Sprite : Object
	{
		/// <summary>
		/// Keeps only the texture's name: rect and pivot are ignored and the sprite holds no
		/// texture, unlike Unity.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { name = texture.name };
		}
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		// Reads Resources/NAME.png beside the program; the size comes from the PNG header.
		public static Object Load(string path, Type systemTypeInstance)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
			if(!File.Exists(file))
				return null;
			byte[] png = File.ReadAllBytes(file);
			Texture2D texture = new Texture2D { name = path, width = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), height = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)) };
			return systemTypeInstance == typeof(Sprite) ? Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)) : texture;
		}
	}

	// Saved to a file in the working folder, one key=value a line.
	public static class PlayerPrefs
	{
		const string file = "PlayerPrefs.txt";
		static Dictionary<string, int> prefs = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();

		public static int GetInt(string key)
		{
			return prefs.GetValueOrDefault(key);
		}

		public static void SetInt(string key, int value)
		{
			prefs[key] = value;
			File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
		}

		public static void DeleteAll()
		{
			prefs.Clear();
			File.Delete(file);
		}
	}

	public enum KeyCode
	{
		Mouse0
	}

	// Mouse button 0 and the mouse position, set by the example for each frame.
	public static class Input
	{
		public static Vector3 mousePosition;
		internal static bool held, wasHeld;

		/// <summary>
		/// The key argument is ignored: these three report mouse button 0 only, while Unity tells
		/// keys apart.
		/// </summary>
		public static bool GetKeyDown(KeyCode key)
		{
			return held && !wasHeld;
		}

		public static bool GetKey(KeyCode key)
		{
			return held;
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return !held && wasHeld;
		}
	}

	public static class Application
	{
		public static string loadedLevelName;

		// The scene is built at the end of the frame.
		public static void LoadLevel(string name)
		{
			Engine.level = name;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Mathf
	{
		public static float Abs(float f)
		{
			return Math.Abs(f);
		}
	}

	public struct Vector2
	{
		public float x, y;
		public static Vector2 zero;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector3(Vector2 v)
		{
			return new Vector3(v.x, v.y, 0);
		}

		public static implicit operator Vector2(Vector3 v)
		{
			return new Vector2(v.x, v.y);
		}

		public override string ToString()
		{
			return ((Vector3)this).ToString();
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public override string ToString()
		{
			return FormattableString.Invariant($"({x:0.##}, {y:0.##}, {z:0.##})");
		}
	}

	public struct Quaternion
	{
		public static Quaternion identity;
	}

	public struct Rect
	{
		/// <summary>
		/// Stores none of its arguments, unlike Unity's Rect.
		/// </summary>
		public Rect(float x, float y, float width, float height)
		{
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
	}
}
