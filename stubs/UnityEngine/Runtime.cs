// Stand-in for Unity: time, input, cursor, application, debug output, scenes and attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		static readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();
		public const float FrameLength = 0.02f;
		public static float timeScale = 1f;
		/// <summary>
		/// Every frame lasts exactly FrameLength times timeScale, while Unity measures each frame's
		/// real duration.
		/// </summary>
		public static float deltaTime => FrameLength * timeScale;
		public static float fixedDeltaTime => FrameLength * timeScale;
		public static float unscaledDeltaTime => FrameLength;
		public static float time { get; private set; }
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup => (float)Clock.Elapsed.TotalSeconds;
		internal static void Advance() { frameCount++; time += deltaTime; }
		internal static void Reset() { timeScale = 1; time = 0; frameCount = 0; }
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, LeftShift, RightShift, LeftControl,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9
	}

	/// <summary>Input for the current frame, set by the host before it runs the frame.</summary>
	public static class Input
	{
		static HashSet<string> _held = new HashSet<string>(), _pressed = new HashSet<string>(), _now = new HashSet<string>(), _down = new HashSet<string>();
		static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
		public static Vector3 mousePosition { get; set; }

		/// <summary>Host: holds or releases a key ("key:Escape"), button ("Interact") or mouse button ("mouse:0") this frame.</summary>
		public static void Hold(string name, bool held) { if (!held) _held.Remove(name); else if (_held.Add(name)) _pressed.Add(name); }
		public static void SetAxis(string name, float value) => _axes[name] = value;
		/// <summary>What is held this frame, and what was pressed since the last frame.</summary>
		internal static void BeginFrame() { _down = _pressed; _pressed = new HashSet<string>(); _now = new HashSet<string>(_held.Concat(_down)); }
		internal static void Reset() { _held.Clear(); _pressed.Clear(); _now.Clear(); _down.Clear(); _axes.Clear(); mousePosition = Vector3.zero; }

		static bool Down(string n) => _down.Contains(n);
		public static bool GetKey(KeyCode k) => _now.Contains("key:" + k);
		public static bool GetKeyDown(KeyCode k) => Down("key:" + k);
		public static bool GetButton(string name) => _now.Contains(name);
		public static bool GetButtonDown(string name) => Down(name);
		public static bool GetMouseButtonDown(int button) => Down("mouse:" + button);
		public static bool anyKeyDown => _down.Count > 0;
		public static float GetAxis(string name) => _axes.TryGetValue(name, out var v) ? v : 0f;
		/// <summary>
		/// Gives the same stored value as GetAxis, while Unity smooths keyboard axes in GetAxis and
		/// not in GetAxisRaw.
		/// </summary>
		public static float GetAxisRaw(string name) => GetAxis(name);
	}

	public enum CursorLockMode { None, Locked }

	public static class Cursor
	{
		public static bool visible = true;
		public static CursorLockMode lockState;
	}

	public static class Application
	{
		public static bool isPlaying => true;
		/// <summary>
		/// Only sets a flag for the host, while Unity closes the player.
		/// </summary>
		public static void Quit() => StandIn.QuitRequested = true;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
		public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	public class HideInInspector : Attribute { }
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	public class ExecuteInEditMode : Attribute { }
	public class DisallowMultipleComponent : Attribute { }
	public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	public class CreateAssetMenuAttribute : Attribute { public string menuName; public int order; }
}

namespace UnityEngine.Serialization
{
	public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.Assertions
{
	/// <summary>Nothing in the game calls it; the namespace is imported.</summary>
	public static class Assert { }
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
		static string _active = "";

		/// <summary>Host: the code that builds a scene, as its scene file would hold it.</summary>
		public static void Register(string name, Action build) => Builders[name] = build;

		public static Scene GetActiveScene() => new Scene { name = _active };

		/// <summary>Builds the scene at once; Single first destroys every object not kept by DontDestroyOnLoad.</summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (!Builders.TryGetValue(sceneName, out var build)) { Debug.LogError("Scene '" + sceneName + "' is not registered"); return; }
			if (mode == LoadSceneMode.Single)
			{
				_active = sceneName;
				foreach (var go in StandIn._objects.Where(g => g.transform.parent is null && !g._keep).ToArray())
					Object.DestroyImmediate(go);
			}
			StandIn.Deferred(build);
		}

		internal static void Reset() => _active = "";
	}
}
