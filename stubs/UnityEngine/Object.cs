// Stand-in for Unity's engine (UnityEngine), not Unity itself: objects, components, the transform
// tree and the player loop, in the plainest form that the game's scripts need to run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get => objectName; set => objectName = value; }

		public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
		public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
		public static bool operator !=(Object a, Object b) => !(a == b);

		// Copies the whole tree; references inside it point at the copies, lists and arrays are new.
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<object, object>();
			GameObject copy = original.CloneTree(map);
			foreach (var pair in map.ToList())
				if (pair.Key is Component c) c.CopyFieldsTo((Component)pair.Value, map);
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		public static void Destroy(Object obj) => Destroy(obj, 0f);

		public static void Destroy(Object obj, float t)
		{
			// Only a GameObject is destroyed here; a component passed in is left alone, where
			// Unity would remove that component.
			if (obj is GameObject go && go) PlayerLoop.DestroyAt(go, Time.time + t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			Transform t = target is Component c ? c.transform : ((GameObject)target).transform;
			while (t.parent) t = t.parent;
			PlayerLoop.kept.Add(t.gameObject);
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();
		internal readonly bool asset;

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			this.asset = asset;
			if (!asset) PlayerLoop.objects.Add(this);
			transform = AddComponent<Transform>();
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		internal Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (!asset) PlayerLoop.components.Add(c);
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public bool CompareTag(string t) => tag == t;

		/// <summary>
		/// Compares the whole name only; Unity's Find also takes a path with '/' and skips inactive
		/// objects.
		/// </summary>
		public static GameObject Find(string name) => PlayerLoop.objects.FirstOrDefault(o => o.name == name);
		public static GameObject[] FindGameObjectsWithTag(string t) => PlayerLoop.objects.Where(o => o.tag == t).ToArray();
		public static GameObject FindGameObjectWithTag(string t) => FindWithTag(t);
		/// <summary>
		/// A tag that is not defined gives null here; Unity throws for it.
		/// </summary>
		public static GameObject FindWithTag(string t) => PlayerLoop.objects.FirstOrDefault(o => o.tag == t);

		internal GameObject CloneTree(Dictionary<object, object> map)
		{
			var copy = new GameObject(name) { tag = tag, layer = layer };
			map[this] = copy;
			map[transform] = copy.transform;
			foreach (Component c in components.Skip(1)) map[c] = copy.AddComponent(c.GetType());
			foreach (Transform child in transform.children.ToList())
				child.gameObject.CloneTree(map).transform.Attach(copy.transform);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public bool enabled = true;
		internal bool started;

		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();

		// As Unity's serialisation: public and [SerializeField] fields, each list and array new.
		internal void CopyFieldsTo(Component copy, Dictionary<object, object> map)
		{
			copy.enabled = enabled;
			for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly)
						f.SetValue(copy, Remap(f.GetValue(this), map));
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value is Array a)
			{
				var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) arr.SetValue(Remap(a.GetValue(i), map), i);
				return arr;
			}
			if (value is IList list)
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object o in list) copy.Add(Remap(o, map));
				return copy;
			}
			return value != null && map.TryGetValue(value, out object mapped) ? mapped : value;
		}
	}

	public class MonoBehaviour : Component { }

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent { get => parentTransform; set => SetParent(value); }

		public Vector3 position
		{
			// Parent scale never enters the world position here, unlike Unity.
			get => parent ? parent.position + parent.rotation * localPosition : localPosition;
			set => localPosition = parent ? Quaternion.Inverse(parent.rotation) * (value - parent.position) : value;
		}

		public Quaternion rotation
		{
			get => parent ? parent.rotation * localRotation : localRotation;
			set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
		}

		public Vector3 forward => rotation * Vector3.forward;

		public void SetParent(Transform p)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			Attach(p);
			position = pos;
			rotation = rot;
		}

		internal void Attach(Transform p)
		{
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
				if ((t = t.children.FirstOrDefault(c => c.name == part)) == null) return null;
			return t;
		}

		public void LookAt(Vector3 target) => rotation = Quaternion.LookRotation(target - position);
	}

	// The host's side of the engine: runs frames, keeps the scene's objects and their destroys.
	public static class PlayerLoop
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
		static readonly Dictionary<GameObject, float> destroys = new Dictionary<GameObject, float>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		internal static bool inFrame;

		public static IEnumerable<GameObject> Objects => objects.ToList();

		public static void Reset()
		{
			foreach (GameObject o in objects.ToList()) DestroyNow(o);
			kept.Clear();
			destroys.Clear();
			Time.Reset();
			Input.Hold(new string[0]);
			InControl.InputManager.Devices.Clear();
			Physics.touching.Clear();
			SceneManagement.SceneManager.Reset();
		}

		public static void Frame()
		{
			inFrame = true;
			Time.Advance();
			StartNew();
			Send("FixedUpdate");
			Physics.Step();
			StartNew();
			Send("Update");
			Send("LateUpdate");
			foreach (var due in destroys.Where(d => d.Value <= Time.time).ToList()) DestroyNow(due.Key);
			Input.EndFrame();
			InControl.InputManager.EndFrame();
			inFrame = false;
			SceneManagement.SceneManager.LoadPending();
		}

		internal static void DestroyAt(GameObject go, float time)
		{
			if (!destroys.TryGetValue(go, out float due) || time < due) destroys[go] = time;
		}

		internal static void DestroyNow(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
			go.transform.Attach(null);
			go.destroyed = true;
			foreach (Component c in go.components)
			{
				c.destroyed = true;
				components.Remove(c);
			}
			objects.Remove(go);
			kept.Remove(go);
			destroys.Remove(go);
		}

		internal static void Unload()
		{
			foreach (GameObject root in objects.Where(o => !o.transform.parent && !kept.Contains(o)).ToList()) DestroyNow(root);
		}

		static void StartNew()
		{
			for (int i = 0; i < components.Count; i++)
			{
				Component c = components[i];
				if (!c.started && c.enabled)
				{
					c.started = true;
					// Start is the only setup message: no Awake, OnEnable or OnDestroy is ever
					// sent here, unlike Unity.
					Invoke(c, "Start");
				}
			}
		}

		static void Send(string message)
		{
			foreach (Component c in components.ToList()) if (c.started && c.enabled && c) Invoke(c, message);
		}

		internal static void Send(GameObject go, string message, object arg)
		{
			// Disabled components get no trigger messages here; Unity sends them to disabled
			// MonoBehaviours too.
			foreach (Component c in go.components.ToList()) if (c.started && c.enabled && c) Invoke(c, message, arg);
		}

		static void Invoke(Component c, string message, params object[] args)
		{
			var key = (c.GetType(), message);
			if (!messages.TryGetValue(key, out MethodInfo m))
				messages[key] = m = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			m?.Invoke(c, m.GetParameters().Length == 0 ? null : args);
		}
	}
}
