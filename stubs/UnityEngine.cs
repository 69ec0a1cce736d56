// Stand-in for the Unity engine: only the members that the game's scripts, the example (the host)
// and the other stand-ins call, and Host, the frame loop that stands for Unity's player loop.
// There is no rendering, physics or sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using N = System.Numerics;

namespace UnityEngine
{
	public class Object
	{
		internal string objName;
		internal bool destroyed;

		public string name => this is Component c ? c.gameObject.objName : objName;

		static bool Gone(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Gone(a) || Gone(b) ? Gone(a) && Gone(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>(false).FirstOrDefault();

		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
			GameObject.roots.SelectMany(r => GameObject.Walk(r, includeInactive))
				.SelectMany(g => g.components.Prepend<Object>(g.transform).Prepend(g)).OfType<T>().ToArray();

		/// <summary>
		/// Only a GameObject can be copied in this stub: a component original makes the cast null
		/// and throws, while Unity copies the component's whole object and returns the copy's
		/// component.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object =>
			Instantiate(original, (original as GameObject).transform.position, (original as GameObject).transform.rotation);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			var copy = (original as GameObject).Copy(original.name + "(Clone)");
			copy.transform.localPosition = position;
			copy.transform.localRotation = rotation;
			GameObject.roots.Add(copy);
			copy.Wake();
			return copy as T;
		}

		/// <summary>
		/// Destruction happens at once in this stub, OnDestroy included, while Unity delays it
		/// until the end of the current frame.
		/// </summary>
		public static void Destroy(Object o)
		{
			if (o == null) return;
			if (o is Component c)
			{
				c.gameObject.components.Remove(c);
				c.destroyed = true;
				if (c is MonoBehaviour b && b.woken) b.Send("OnDestroy");
				MonoBehaviour.routines.RemoveAll(r => r.owner == c);
				return;
			}
			var g = (GameObject)o;
			if (g.transform.parent == null) GameObject.roots.Remove(g); else g.transform.parent.children.Remove(g.transform);
			foreach (var x in GameObject.Walk(g, true).ToList())
			{
				x.destroyed = x.transform.destroyed = true;
				foreach (var part in x.components.ToList()) Destroy(part);
			}
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> roots = new List<GameObject>();
		internal static bool loading;
		internal List<Component> components = new List<Component>();

		/// <summary>
		/// Any string is accepted as a tag here, while Unity throws for a tag that is not defined.
		/// </summary>
		public string tag = "Untagged";
		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool inScene)
		{
			objName = name;
			transform = new Transform { gameObject = this };
			if (inScene) roots.Add(this);
		}

		internal bool activeInHierarchy => activeSelf && (transform.parent == null ? roots.Contains(this) : transform.parent.gameObject.activeInHierarchy);

		internal static IEnumerable<GameObject> Walk(GameObject g, bool inactive) =>
			g.activeSelf || inactive ? g.transform.children.SelectMany(c => Walk(c.gameObject, inactive)).Prepend(g) : Enumerable.Empty<GameObject>();

		/// <summary>
		/// No OnEnable or OnDisable is sent here, and deactivating keeps the object's coroutines
		/// running, while Unity sends both and stops coroutines on deactivation.
		/// </summary>
		public void SetActive(bool value)
		{
			activeSelf = value;
			if (value) Wake();
		}

		// Awake for each behaviour below this object that is active in the scene and has not woken.
		internal void Wake()
		{
			if (loading || !activeInHierarchy) return;
			foreach (var b in GetComponentsInChildren<MonoBehaviour>())
				if (!b.woken && b != null)
				{
					b.woken = true;
					b.Send("Awake");
				}
		}

		internal GameObject Copy(string name)
		{
			var copy = new GameObject(name, false) { tag = tag, activeSelf = activeSelf };
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			copy.transform.localScale = transform.localScale;
			foreach (var c in components) copy.components.Add(c.Clone(copy));
			foreach (var child in transform.children) child.gameObject.Copy(child.name).transform.Attach(copy.transform);
			return copy;
		}

		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

		public T[] GetComponents<T>() where T : Component => components.OfType<T>().ToArray();

		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T { gameObject = this };
			components.Add(c);
			Wake();
			return c;
		}

		public T[] GetComponentsInChildren<T>() where T : Component => Walk(this, false).SelectMany(g => g.components).OfType<T>().ToArray();

		public static GameObject Find(string name) => FindObjectsOfType<GameObject>(false).FirstOrDefault(g => g.name == name);

		/// <summary>
		/// A message that no behaviour has is ignored here, while Unity's SendMessage by default
		/// logs an error for it.
		/// </summary>
		public void SendMessage(string method, object arg)
		{
			foreach (var b in GetComponents<MonoBehaviour>()) b.Send(method, arg);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		/// <summary>
		/// The copy is shallow: lists, arrays and references to objects in the copied hierarchy
		/// still point at the original's, while Unity clones serialized lists and arrays and remaps
		/// such references to the copies.
		/// </summary>
		internal Component Clone(GameObject owner)
		{
			var c = (Component)MemberwiseClone();
			c.gameObject = owner;
			if (c is MonoBehaviour b) b.woken = b.started = false;
			return c;
		}

		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

		public T GetComponentInParent<T>() where T : Component
		{
			for (var t = transform; t != null; t = t.parent)
				if (t.GetComponent<T>() is T c) return c;
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component => gameObject.GetComponentsInChildren<T>();

		public bool CompareTag(string tag) => gameObject.tag == tag;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool woken, started;
		internal static List<(MonoBehaviour owner, IEnumerator routine)> routines = new List<(MonoBehaviour, IEnumerator)>();

		// Calls a message by name, public or not; a behaviour without it ignores it.
		internal void Send(string method, object arg = null)
		{
			var m = GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
		}

		public void StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext()) routines.Add((this, routine));
		}

		public void StopAllCoroutines() => routines.RemoveAll(r => r.owner == this);
	}

	public class Transform : Component, IEnumerable
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);
		internal List<Transform> children = new List<Transform>();
		Transform up;

		Vector3 lossyScale => up == null ? localScale : Vector3.Of(up.lossyScale.n * localScale.n);

		public Vector3 position
		{
			get => up == null ? localPosition : up.position + up.rotation * Vector3.Of(up.lossyScale.n * localPosition.n);
			set => localPosition = up == null ? value : Vector3.Of((up.rotation.inverse * (value - up.position)).n / up.lossyScale.n);
		}

		public Quaternion rotation
		{
			get => up == null ? localRotation : up.rotation * localRotation;
			set => localRotation = up == null ? value : up.rotation.inverse * value;
		}

		public Vector3 eulerAngles
		{
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value.x, value.y, value.z);
		}

		// Keeps the world position and rotation, as Unity does.
		public Transform parent
		{
			get => up;
			set
			{
				var p = position;
				var r = rotation;
				Attach(value);
				position = p;
				rotation = r;
			}
		}

		internal void Attach(Transform p)
		{
			if (up == null) GameObject.roots.Remove(gameObject); else up.children.Remove(this);
			up = p;
			if (p == null) GameObject.roots.Add(gameObject); else p.children.Add(this);
		}

		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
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

		public static Vector3 zero => new Vector3(0, 0, 0);
		internal N.Vector3 n => new N.Vector3(x, y, z);
		internal static Vector3 Of(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
		public static Vector3 operator +(Vector3 a, Vector3 b) => Of(a.n + b.n);
		public static Vector3 operator -(Vector3 a, Vector3 b) => Of(a.n - b.n);
		public static Vector3 operator *(Vector3 a, float d) => Of(a.n * d);
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Quaternion
	{
		const float Degree = MathF.PI / 180;
		internal N.Quaternion q;

		public static Quaternion identity => new Quaternion { q = N.Quaternion.Identity };
		internal Quaternion inverse => new Quaternion { q = N.Quaternion.Inverse(q) };

		// Unity's order: z first, then x, then y.
		public static Quaternion Euler(float x, float y, float z) => new Quaternion { q = N.Quaternion.CreateFromYawPitchRoll(y * Degree, x * Degree, z * Degree) };

		public Vector3 eulerAngles
		{
			get
			{
				float x = q.X, y = q.Y, z = q.Z, w = q.W;
				return new Vector3(Angle(MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1))),
					Angle(MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
					Angle(MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));
			}
		}

		static float Angle(float radians) => (radians / Degree + 360) % 360;
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { q = a.q * b.q };
		public static Vector3 operator *(Quaternion a, Vector3 v) => Vector3.Of(N.Vector3.Transform(v.n, a.q));
	}

	public static class Time
	{
		public static float timeScale = 1;
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		internal static float time;
	}

	// Kept in a file beside the program's binary, which the next start reads.
	public static class PlayerPrefs
	{
		/// <summary>
		/// Unity also saves prefs when the application quits; here nothing reaches the file unless
		/// Save is called.
		/// </summary>
		static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
		static readonly Dictionary<string, object> keys = !File.Exists(file) ? new Dictionary<string, object>() :
			File.ReadAllLines(file).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1] == "int" ? int.Parse(p[2]) : (object)float.Parse(p[2], CultureInfo.InvariantCulture));

		public static int GetInt(string key, int defaultValue = 0) => keys.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue) => keys.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		public static void SetInt(string key, int value) => keys[key] = value;
		public static void SetFloat(string key, float value) => keys[key] = value;
		public static void DeleteAll() => keys.Clear();

		public static void Save() =>
			File.WriteAllLines(file, keys.Select(k => k.Key + (k.Value is int ? "\tint\t" : "\tfloat\t") + Convert.ToString(k.Value, CultureInfo.InvariantCulture)));
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Application
	{
		public static void LoadLevel(int index) => SceneManager.LoadScene(index);
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// Enabled state is not checked here, while Unity's Camera.main takes only an enabled
		/// camera tagged MainCamera.
		/// </summary>
		public static Camera main => FindObjectsOfType<Camera>(false).FirstOrDefault(c => c.CompareTag("MainCamera"));
	}

	public enum KeyCode { Z }

	public static class Input
	{
		internal static List<KeyCode> down = new List<KeyCode>(), pressed = new List<KeyCode>();
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
	}

	public static class Random
	{
		public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
	}

	public class Rigidbody : Component
	{
		public float mass = 1;
		public Vector3 velocity;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class WheelCollider : Collider
	{
		public float radius, brakeTorque;
	}

	public class MeshCollider : Collider { }

	public class ParticleSystem : Component
	{
		public bool enableEmission;
		public float startSpeed, startSize;
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class Canvas : Behaviour { }

	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}

	public sealed class WaitForSeconds : CustomYieldInstruction
	{
		readonly float end;
		public WaitForSeconds(float seconds) { end = Time.time + seconds; }
		public override bool keepWaiting => Time.time < end;
	}

	// The host's part, which is no Unity API: prefab assets, keys, scene building and the frame loop.
	public static class Host
	{
		public static Action<int> BuildScene;

		// A GameObject outside the scene, as a prefab asset is; Instantiate puts a copy into the scene.
		public static GameObject Prefab(string name) => new GameObject(name, false);

		public static void Press(KeyCode key) => Input.pressed.Add(key);

		// One frame of the given real time: clocks, then Start, Update and the coroutines.
		public static void Frame(float seconds)
		{
			Time.unscaledDeltaTime = seconds;
			Time.realtimeSinceStartup += seconds;
			Time.time += seconds * Time.timeScale;
			Input.down = Input.pressed;
			Input.pressed = new List<KeyCode>();
			var live = Object.FindObjectsOfType<MonoBehaviour>(false);
			foreach (var b in live)
				if (b.enabled && !b.started && b != null)
				{
					b.started = true;
					b.Send("Start");
				}
			// Only Start and Update are sent each frame in this stub; Unity also calls
			// FixedUpdate, LateUpdate and its other callbacks.
			foreach (var b in live)
				if (b.enabled && b.started && b != null && b.gameObject.activeInHierarchy) b.Send("Update");
			foreach (var r in MonoBehaviour.routines.ToList())
				if (MonoBehaviour.routines.Contains(r) && !(r.routine.Current is CustomYieldInstruction y && y.keepWaiting) && !r.routine.MoveNext())
					MonoBehaviour.routines.Remove(r);
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text;
	}

	public class Image : Component
	{
		public enum Type { Simple, Filled }
		public Type type;
		public float fillAmount = 1;
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex;
	}

	public static class SceneManager
	{
		static int active;

		// How many scenes the build lists; the host sets it.
		public static int sceneCountInBuildSettings;

		public static Scene GetActiveScene() => new Scene { buildIndex = active };

		/// <summary>
		/// Loading finishes within this call in this stub, while Unity's LoadScene completes on the
		/// next frame.
		/// </summary>
		public static void LoadScene(int index)
		{
			foreach (var root in GameObject.roots.ToList()) Object.Destroy(root);
			active = index;
			Debug.Log("Scene " + index + " loaded");
			GameObject.loading = true;
			Host.BuildScene?.Invoke(index);
			GameObject.loading = false;
			foreach (var root in GameObject.roots.ToList()) root.Wake();
		}
	}
}
