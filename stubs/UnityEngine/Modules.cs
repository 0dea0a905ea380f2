// Stand-in for Unity's engine modules (UnityEngine.UI, .Audio, .SceneManagement,
// .Experimental.VFX), not Unity itself: each keeps what it is given.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
		public Color color = new Color(1f, 1f, 1f);
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }
}

namespace UnityEngine.Experimental.VFX
{
	public class VisualEffect : Component
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public void SetFloat(string name, float value) => values[name] = value;
		public void SetVector3(string name, Vector3 value) => values[name] = value;
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex;
	}

	// The host registers layouts by build index; a load takes effect at the end of the frame.
	public static class SceneManager
	{
		static readonly Dictionary<int, string> layouts = new Dictionary<int, string>();
		static int active = -1, pending = -1;

		public static void Register(int buildIndex, string layout) => layouts[buildIndex] = layout;

		public static Scene GetActiveScene() => new Scene { buildIndex = active };

		public static void LoadScene(int buildIndex)
		{
			pending = buildIndex;
			if (!PlayerLoop.inFrame) LoadPending();
		}

		internal static void LoadPending()
		{
			if (pending < 0) return;
			PlayerLoop.Unload();
			Layout.Load(layouts[pending]);
			active = pending;
			pending = -1;
		}

		internal static void Reset() => active = pending = -1;
	}
}
