// Stand-in for Unity's engine (UnityEngine), not Unity itself: time, input, a plain physics step
// with sphere triggers and a floor raycast, the camera ray, renderers, lights, audio that makes no
// sound, and Resources read from layouts and files beside the running assembly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	// One frame is one fixed step.
	public static class Time
	{
		public static float timeScale = 1f;
		public static float time;
		internal static double unscaledTime;

		/// <summary>
		/// Unity's deltaTime is the measured length of the last frame; here it changes only with
		/// timeScale, so 50 frames make one second at timeScale 1.
		/// </summary>
		public static float deltaTime => 0.02f * timeScale;

		internal static void Advance()
		{
			time += deltaTime;
			unscaledTime += 0.02;
		}

		internal static void Reset()
		{
			time = 0f;
			unscaledTime = 0;
			timeScale = 1f;
		}
	}

	// The host says which keys are held; a key is down in the frame it starts being held.
	public static class Input
	{
		static HashSet<string> held = new HashSet<string>(), down = new HashSet<string>();
		public static Vector3 mousePosition;

		public static void Hold(IEnumerable<string> keys)
		{
			var now = new HashSet<string>(keys);
			down = new HashSet<string>(now.Except(held));
			held = now;
		}

		internal static void EndFrame() => down.Clear();

		public static bool GetKeyDown(string name) => down.Contains(name);

		public static bool GetKey(string name)
		{
			Match m = Regex.Match(name, @"^joystick (\d+) button ([45])$");
			// Any other name just reads the held set, so an unknown key name gives false here
			// where Unity throws.
			if (!m.Success) return held.Contains(name);
			int pad = int.Parse(m.Groups[1].Value);
			if (pad < 1 || pad > InControl.InputManager.Devices.Count) return false;
			InControl.InputDevice d = InControl.InputManager.Devices[pad - 1];
			return (m.Groups[2].Value == "4" ? d.LeftBumper : d.RightBumper).IsPressed;
		}

		public static float GetAxis(string axis)
		{
			switch (axis)
			{
				// Jumps straight to -1, 0 or 1, without the gradual rise and fall Unity applies to
				// keyboard axes; an unknown axis gives 0 here where Unity throws.
				case "Horizontal": return Held("d", "right") - Held("a", "left");
				case "Vertical": return Held("w", "up") - Held("s", "down");
				case "Fire1": return Held("left ctrl", "mouse 0");
				default: return 0f;
			}
		}

		static float Held(string a, string b) => held.Contains(a) || held.Contains(b) ? 1f : 0f;
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
	}

	public static class LayerMask
	{
		static readonly List<string> names = new List<string> { "Default" };

		public static int NameToLayer(string name)
		{
			// An unknown name is given the next free layer here; Unity returns -1 for a layer that
			// is not defined.
			if (!names.Contains(name)) names.Add(name);
			return names.IndexOf(name);
		}

		public static int GetMask(params string[] layers) => layers.Aggregate(0, (mask, l) => mask | 1 << NameToLayer(l));
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;

		public void MoveRotation(Quaternion rot) => transform.rotation = rot;
	}

	public class Collider : Component
	{
		public bool isTrigger;
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
	}

	// Axis-aligned about its object's position.
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
	}

	public static class Physics
	{
		internal static HashSet<(SphereCollider, SphereCollider)> touching = new HashSet<(SphereCollider, SphereCollider)>();

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = default;
			float best = float.MaxValue;
			// Only box colliders can be hit here, where Unity's Raycast tests every collider
			// shape.
			foreach (BoxCollider box in PlayerLoop.components.OfType<BoxCollider>().Where(b => b.enabled && (layerMask & 1 << b.gameObject.layer) != 0))
			{
				Vector3 c = box.transform.position, h = box.size / 2f;
				float near = 0f, far = maxDistance;
				float[] o = { ray.origin.x - c.x, ray.origin.y - c.y, ray.origin.z - c.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z }, e = { h.x, h.y, h.z };
				for (int i = 0; i < 3 && near <= far; i++)
				{
					if (Math.Abs(d[i]) < 1e-8f) { if (Math.Abs(o[i]) > e[i]) far = -1f; continue; }
					float t1 = (-e[i] - o[i]) / d[i], t2 = (e[i] - o[i]) / d[i];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near <= far && near < best)
				{
					best = near;
					hit.point = ray.origin + ray.direction * near;
				}
			}
			return best < float.MaxValue;
		}

		// Moves the bodies, then sends trigger messages for overlapping spheres.
		internal static void Step()
		{
			foreach (Rigidbody rb in PlayerLoop.components.OfType<Rigidbody>().Where(r => !r.isKinematic).ToList())
			{
				// No gravity or collisions: bodies move only by their own velocity, unlike Unity,
				// where a Rigidbody falls by default.
				rb.transform.position += rb.velocity * Time.deltaTime;
				float angle = rb.angularVelocity.magnitude * Time.deltaTime * Mathf.Rad2Deg;
				if (angle > 0f) rb.transform.rotation = Quaternion.AngleAxis(angle, rb.angularVelocity) * rb.transform.rotation;
			}
			// Triggers are found between sphere colliders only; Unity reports them for any
			// collider shapes.
			var spheres = PlayerLoop.components.OfType<SphereCollider>().Where(s => s.enabled).ToList();
			var now = new HashSet<(SphereCollider, SphereCollider)>();
			for (int i = 0; i < spheres.Count; i++)
				for (int j = i + 1; j < spheres.Count; j++)
				{
					SphereCollider a = spheres[i], b = spheres[j];
					if ((a.isTrigger || b.isTrigger) && (HasBody(a) || HasBody(b))
						&& Vector3.Distance(a.transform.position, b.transform.position) <= a.radius + b.radius)
						now.Add((a, b));
				}
			foreach (var pair in now) Send(touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter", pair);
			foreach (var pair in touching.Where(p => !now.Contains(p) && spheres.Contains(p.Item1) && spheres.Contains(p.Item2)).ToList())
				Send("OnTriggerExit", pair);
			touching = now;
		}

		static bool HasBody(Collider c)
		{
			for (Transform t = c.transform; t; t = t.parent)
				if (t.GetComponent<Rigidbody>() != null) return true;
			return false;
		}

		static void Send(string message, (SphereCollider a, SphereCollider b) pair)
		{
			PlayerLoop.Send(pair.a.gameObject, message, pair.b);
			PlayerLoop.Send(pair.b.gameObject, message, pair.a);
		}
	}

	public class Camera : Component
	{
		public float fieldOfView = 60f;

		public static Camera main => PlayerLoop.components.OfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.CompareTag("MainCamera"));

		// A perspective ray through a 1920 x 1080 screen.
		public Ray ScreenPointToRay(Vector3 pos)
		{
			float h = (float)Math.Tan(fieldOfView / 2f * Mathf.Deg2Rad);
			var dir = new Vector3((pos.x / 1920f * 2f - 1f) * h * 1920f / 1080f, (pos.y / 1080f * 2f - 1f) * h, 1f);
			return new Ray(transform.position, transform.rotation * dir);
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public void SetFloat(string property, float value) => floats[property] = value;
	}

	public class Renderer : Component
	{
		public Material material = new Material();
		/// <summary>
		/// Both properties give the same object here; in Unity, material makes a copy for this
		/// renderer apart from the shared one.
		/// </summary>
		public Material sharedMaterial => material;
	}

	public class MeshRenderer : Renderer { }

	public class Light : Component
	{
		public float intensity;
	}

	public class AudioClip : Object
	{
		public int samples;
		public int frequency;
	}

	// Keeps the clip and that it plays; makes no sound. The host hears of each start.
	public class AudioSource : Component
	{
		public static event Action<AudioSource> started;

		public AudioClip clip;
		public Audio.AudioMixerGroup outputAudioMixerGroup;
		/// <summary>
		/// Set and never cleared here, where Unity's isPlaying turns false when the clip ends.
		/// </summary>
		public bool isPlaying;

		public void Play() => PlayScheduled(AudioSettings.dspTime);

		public void PlayScheduled(double time)
		{
			// The scheduled time is ignored: the clip counts as playing at once.
			isPlaying = true;
			started?.Invoke(this);
		}
	}

	public static class AudioSettings
	{
		public static double dspTime => Time.unscaledTime;
	}

	// Reads Resources/ beside the running assembly: .txt a prefab layout, .mat a material, .wav a clip.
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path)
		{
			if (loaded.TryGetValue(path, out Object o)) return o;
			string file = new[] { ".txt", ".mat", ".wav" }.Select(e => Path.Combine(root, path + e)).FirstOrDefault(File.Exists);
			if (file == null) return null;
			switch (Path.GetExtension(file))
			{
				case ".txt": o = Layout.Load(File.ReadAllText(file), true)[0]; break;
				case ".mat": o = new Material(); break;
				default:
					byte[] wav = File.ReadAllBytes(file);
					int data = FindChunk(wav, "data");
					o = new AudioClip { frequency = BitConverter.ToInt32(wav, FindChunk(wav, "fmt ") + 4), samples = BitConverter.ToInt32(wav, data - 4) / BitConverter.ToInt16(wav, FindChunk(wav, "fmt ") + 12) };
					break;
			}
			o.name = Path.GetFileNameWithoutExtension(file);
			return loaded[path] = o;
		}

		public static Object[] LoadAll(string folder, Type type)
		{
			string dir = Path.Combine(root, folder);
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir).OrderBy(f => f).Select(f => Load(folder + "/" + Path.GetFileNameWithoutExtension(f))).Where(type.IsInstanceOfType).ToArray();
		}

		// Offset of a RIFF chunk's body.
		static int FindChunk(byte[] wav, string id)
		{
			for (int i = 12; i + 8 <= wav.Length; i += 8 + BitConverter.ToInt32(wav, i + 4))
				if (System.Text.Encoding.ASCII.GetString(wav, i, 4) == id) return i + 8;
			throw new InvalidDataException("no " + id + " chunk");
		}
	}

	// Plain-text layouts: "Name key=value ..." object lines, "+ Type field=value ..." component lines
	// below them, children indented two more spaces, "#" comment lines.
	internal static class Layout
	{
		public static List<GameObject> Load(string text, bool asset = false)
		{
			var roots = new List<GameObject>();
			var path = new List<GameObject>();
			foreach (string raw in text.Split('\n'))
			{
				string line = raw.TrimEnd('\r'), body = line.TrimStart();
				if (body == "" || body.StartsWith("#")) continue;
				int depth = (line.Length - body.Length) / 2;
				List<string> tokens = body.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
				if (tokens[0] == "+")
				{
					GameObject owner = path[depth];
					Type type = AppDomain.CurrentDomain.GetAssemblies()
						.Where(a => a == typeof(Component).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == typeof(Component).Assembly.GetName().Name))
						.SelectMany(a => a.GetTypes()).First(t => t.Name == tokens[1] && typeof(Component).IsAssignableFrom(t));
					Component c = type == typeof(Transform) ? owner.transform : owner.AddComponent(type);
					foreach (string setting in tokens.Skip(2)) Set(c, setting);
					continue;
				}
				var keys = new Dictionary<string, string>();
				while (tokens.Count > 1 && Regex.IsMatch(tokens[tokens.Count - 1], "^(tag|layer|position|rotation)="))
				{
					string[] kv = tokens[tokens.Count - 1].Split('=');
					keys[kv[0]] = kv[1];
					tokens.RemoveAt(tokens.Count - 1);
				}
				var go = new GameObject(string.Join(" ", tokens), asset);
				if (keys.TryGetValue("tag", out string tag)) go.tag = tag;
				if (keys.TryGetValue("layer", out string layer)) go.layer = LayerMask.NameToLayer(layer);
				if (depth == 0) roots.Add(go);
				else go.transform.Attach(path[depth - 1].transform);
				if (keys.TryGetValue("position", out string pos)) go.transform.localPosition = Vector(pos);
				if (keys.TryGetValue("rotation", out string rot)) go.transform.localRotation = Quaternion.Euler(Vector(rot));
				path.RemoveRange(depth, path.Count - depth);
				path.Add(go);
			}
			return roots;
		}

		static void Set(Component c, string setting)
		{
			string[] kv = setting.Split('=');
			FieldInfo f = null;
			for (Type t = c.GetType(); f == null; t = t.BaseType)
				f = t.GetField(kv[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			f.SetValue(c, f.FieldType == typeof(Vector3) ? Vector(kv[1]) : Convert.ChangeType(kv[1], f.FieldType, CultureInfo.InvariantCulture));
		}

		static Vector3 Vector(string s)
		{
			float[] v = s.Split(',').Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();
			return new Vector3(v[0], v[1], v[2]);
		}
	}
}
