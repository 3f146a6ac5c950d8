// Stand-in for Unity: objects, components, messages, cloning and the frame loop.
// Written from the game's callers, not from Unity's source.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, DontSave = 52 }

	public class Object
	{
		internal bool _destroyed;
		string _name = "";
		public virtual string name { get => _name; set => _name = value; }
		public HideFlags hideFlags;

		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a._destroyed, bn = b is null || b._destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object b ? this == b : o == null && _destroyed;
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name;

		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null, default);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, null, default);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, position, rotation);
		public static void Destroy(Object o) { if (o != null) StandIn._toDestroy.Add(o); }
		public static void DestroyImmediate(Object o) => StandIn.DestroyNow(o);
		public static void DontDestroyOnLoad(Object o)
		{
			var go = o as GameObject ?? (o as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject._keep = true;
		}
		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object =>
			StandIn._objects.Where(g => g.activeInHierarchy).SelectMany(g => g._components).OfType<T>().Where(c => !c._destroyed).ToArray();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _active = true, _keep, _pending;
		public int layer;
		public Transform transform { get; }
		public GameObject gameObject => this;

		public GameObject(string name = "New Game Object", params Type[] components)
		{
			this.name = name;
			transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			StandIn.Register(this);
			Attach(transform);
			foreach (var t in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
		}

		internal void Attach(Component c)
		{
			c._gameObject = this;
			_components.Add(c);
			if (c is MonoBehaviour mb) StandIn._behaviours.Add(mb);
		}

		public bool activeSelf => _active;
		public bool activeInHierarchy => _active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (_active == value) return;
			bool was = activeInHierarchy;
			_active = value;
			if (was != activeInHierarchy) StandIn.Activation(this, !was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			Cloner.InitFields(c, 0);
			Attach(c);
			if (!_pending) StandIn.WakeComponent(c);
			return c;
		}

		public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();
		public T GetComponentInParent<T>() => GetComponent<T>() is T t && t != null ? t : transform.parent is null ? default : transform.parent.gameObject.GetComponentInParent<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			void Walk(GameObject g)
			{
				if (!includeInactive && !g.activeInHierarchy) return;
				list.AddRange(g._components.OfType<T>());
				foreach (var c in g.transform._children.ToArray()) Walk(c.gameObject);
			}
			Walk(this);
			return list.ToArray();
		}

		/// <summary>Calls the named message on every MonoBehaviour of this object, as the engine's events do.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (var mb in _components.OfType<MonoBehaviour>().ToArray())
				if (!mb._destroyed) StandIn.Call(mb, methodName, value);
		}
	}

	public class Component : Object
	{
		internal GameObject _gameObject;
		public GameObject gameObject => _gameObject;
		public override string name { get => _gameObject.name; set => _gameObject.name = value; }
		public Transform transform => _gameObject.transform;
		public T GetComponent<T>() => _gameObject.GetComponent<T>();
		public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
		public void SendMessage(string methodName, object value = null) => _gameObject.SendMessage(methodName, value);
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true, _awake, _onEnabled, _started;
		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (!(this is MonoBehaviour mb) || !_awake || !gameObject.activeInHierarchy) return;
				if (value && !_onEnabled) { _onEnabled = true; StandIn.Call(mb, "OnEnable"); }
				else if (!value && _onEnabled) { _onEnabled = false; StandIn.Call(mb, "OnDisable"); }
			}
		}
		public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
	}

	public class Coroutine
	{
		internal IEnumerator _routine;
		internal MonoBehaviour _owner;
		internal float _resumeAt;
		internal int _steppedFrame;
		internal bool _done;
	}

	public class WaitForSeconds
	{
		internal readonly float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine { _routine = routine, _owner = this };
			StandIn.Step(c);
			if (!c._done) StandIn._coroutines.Add(c);
			return c;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			var so = (T)Activator.CreateInstance(typeof(T), true);
			Cloner.InitFields(so, 0);
			return so;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		/// <summary>Reads Resources/path.* beside the program.</summary>
		public static T Load<T>(string path) where T : Object
		{
			var dir = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", System.IO.Path.GetDirectoryName(path) ?? "");
			if (!System.IO.Directory.Exists(dir)) return null;
			var file = System.IO.Directory.GetFiles(dir, System.IO.Path.GetFileName(path) + ".*").FirstOrDefault();
			if (file == null || !typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
			return (T)(Object)new TextAsset { name = System.IO.Path.GetFileName(path), text = System.IO.File.ReadAllText(file) };
		}
	}

	/// <summary>
	/// The stand-in's own engine state and frame loop; the host drives it. Not a Unity type.
	/// </summary>
	public static class StandIn
	{
		internal static readonly List<GameObject> _objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		internal static readonly List<Object> _toDestroy = new List<Object>();
		internal static readonly Stack<List<GameObject>> _deferred = new Stack<List<GameObject>>();
		static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Exceptions thrown by the game's messages, logged as the engine would and kept here.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();
		public static bool QuitRequested { get; internal set; }

		internal static void Register(GameObject go)
		{
			_objects.Add(go);
			if (_deferred.Count > 0) { go._pending = true; _deferred.Peek().Add(go); }
		}

		/// <summary>Runs build with waking held back, then wakes what it made, as loading a scene does.</summary>
		public static void Deferred(Action build)
		{
			var list = new List<GameObject>();
			_deferred.Push(list);
			try { build(); }
			finally { _deferred.Pop(); }
			if (_deferred.Count > 0) { _deferred.Peek().AddRange(list); return; }
			foreach (var go in list) go._pending = false;
			foreach (var go in list)
				foreach (var c in go._components.ToArray()) WakeComponent(c);
		}

		internal static void WakeComponent(Component c)
		{
			if (!(c is MonoBehaviour b) || b._destroyed || b.gameObject._pending || !b.gameObject.activeInHierarchy) return;
			if (!b._awake) { b._awake = true; Call(b, "Awake"); }
			if (b._enabled && !b._onEnabled && !b._destroyed && b.gameObject.activeInHierarchy) { b._onEnabled = true; Call(b, "OnEnable"); }
		}

		internal static void Activation(GameObject go, bool active)
		{
			if (go._pending) return;
			if (active && !go.activeInHierarchy) return;
			foreach (var c in go._components.ToArray())
			{
				if (active) WakeComponent(c);
				else if (c is MonoBehaviour b && b._onEnabled) { b._onEnabled = false; Call(b, "OnDisable"); }
			}
			foreach (var child in go.transform._children.ToArray())
				if (child.gameObject._active) Activation(child.gameObject, active);
		}

		internal static object Call(MonoBehaviour b, string name, object arg = null)
		{
			var key = (b.GetType(), name);
			if (!_methods.TryGetValue(key, out var m))
			{
				for (var t = b.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
				_methods[key] = m;
			}
			if (m == null) return null;
			try
			{
				var result = m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null);
				if (result is IEnumerator e) b.StartCoroutine(e);
				return result;
			}
			catch (TargetInvocationException ex) { LogError(ex.InnerException); return null; }
		}

		static void LogError(Exception ex)
		{
			Errors.Add(ex);
			Debug.LogError(ex.ToString());
		}

		internal static void Step(Coroutine c)
		{
			c._steppedFrame = Time.frameCount;
			try
			{
				if (!c._routine.MoveNext()) { c._done = true; return; }
				c._resumeAt = c._routine.Current is WaitForSeconds w ? Time.time + w._seconds : 0;
			}
			catch (Exception ex) { c._done = true; LogError(ex); }
		}

		static bool Live(MonoBehaviour b) => !b._destroyed && b._awake && b._enabled && b.gameObject.activeInHierarchy;

		static void Run(string message)
		{
			foreach (var b in _behaviours.ToArray())
				if (b._started && Live(b)) Call(b, message);
		}

		/// <summary>One frame: Starts, FixedUpdate, physics, Update, coroutines, LateUpdate, audio, destroys.</summary>
		public static void Frame()
		{
			Time.Advance();
			Input.BeginFrame();
			for (int pass = 0; pass < 10; pass++)
			{
				var pending = _behaviours.Where(b => !b._started && Live(b)).ToArray();
				if (pending.Length == 0) break;
				foreach (var b in pending)
					if (!b._started && Live(b)) { b._started = true; Call(b, "Start"); }
			}
			Run("FixedUpdate");
			Physics.Simulate(Time.fixedDeltaTime);
			Run("Update");
			foreach (var c in _coroutines.ToArray())
			{
				if (c._done || c._owner._destroyed || !c._owner.gameObject.activeInHierarchy) { _coroutines.Remove(c); continue; }
				if (c._steppedFrame != Time.frameCount && Time.time >= c._resumeAt) Step(c);
				if (c._done) _coroutines.Remove(c);
			}
			Run("LateUpdate");
			AudioSource.Simulate(Time.unscaledDeltaTime);
			foreach (var o in _toDestroy.ToArray()) DestroyNow(o);
			_toDestroy.Clear();
		}

		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			if (o is GameObject go) { DestroyObject(go); return; }
			if (o is Component c)
			{
				DestroyComponent(c);
				c.gameObject._components.Remove(c);
				return;
			}
			o._destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c._destroyed) return;
			if (c is MonoBehaviour b)
			{
				if (b._onEnabled) { b._onEnabled = false; Call(b, "OnDisable"); }
				if (b._awake) Call(b, "OnDestroy");
				_behaviours.Remove(b);
			}
			c._destroyed = true;
		}

		static void DestroyObject(GameObject go)
		{
			if (go._destroyed) return;
			foreach (var c in go._components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
			foreach (var child in go.transform._children.ToArray()) DestroyObject(child.gameObject);
			go.transform._parent?._children.Remove(go.transform);
			go.transform._parent = null;
			go.transform._destroyed = true;
			go._destroyed = true;
			_objects.Remove(go);
		}

		/// <summary>Destroys every object, kept ones too, and clears the engine's state: a fresh start for a test.</summary>
		public static void Reset()
		{
			foreach (var go in _objects.Where(g => g.transform.parent is null).ToArray()) DestroyObject(go);
			_objects.Clear(); _behaviours.Clear(); _coroutines.Clear(); _toDestroy.Clear(); Errors.Clear();
			QuitRequested = false;
			Time.Reset(); Input.Reset(); Physics.Reset(); Shader.Reset();
			SceneManagement.SceneManager.Reset();
		}
	}

	/// <summary>Instantiate's copy of a hierarchy, and the defaults that Unity's serializer gives fields.</summary>
	internal static class Cloner
	{
		static readonly HashSet<Type> EngineBases = new HashSet<Type>
			{ typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(RectTransform) };

		internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion rotation)
		{
			if (!(original is GameObject) && !(original is Component))
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = null;
			StandIn.Deferred(() =>
			{
				root = CloneObject(source, map);
				root.name = source.name + "(Clone)";
				foreach (var pair in map.ToArray())
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
				if (parent != null) root.transform.SetParent(parent, false);
				if (position.HasValue) { root.transform.position = position.Value; root.transform.rotation = rotation; }
			});
			return (Object)map[original];
		}

		static GameObject CloneObject(GameObject source, Dictionary<object, object> map)
		{
			var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
			go._active = source._active;
			go.layer = source.layer;
			go.hideFlags = source.hideFlags;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.CopyLocal(source.transform);
			foreach (var c in source._components)
			{
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)copy)._enabled = b._enabled;
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (var child in source.transform._children)
			{
				var childCopy = CloneObject(child.gameObject, map);
				childCopy.transform._parent = go.transform;
				go.transform._children.Add(childCopy.transform);
			}
			return go;
		}

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (var t = type; t != null && !EngineBases.Contains(t); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool engine = t.Assembly == typeof(Object).Assembly;
					if (engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly && Serialized(f.FieldType)))
						yield return f;
				}
		}

		static bool Serialized(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]);
			return SerializableClass(t);
		}

		static bool SerializableClass(Type t) => t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
			&& !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (var f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
				case string _: return v;
				case Array a when a.Rank > 1: return a.Clone();
				case Array a:
					var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
					return array;
				case IList list when v.GetType().IsGenericType:
					var copy = (IList)Activator.CreateInstance(v.GetType());
					foreach (var item in list) copy.Add(CopyValue(item, map));
					return copy;
			}
			var type = v.GetType();
			if (type.IsValueType || !(SerializableClass(type) || type.Assembly == typeof(Object).Assembly)) return v;
			var obj = Activator.CreateInstance(type, true);
			CopyFields(v, obj, map);
			return obj;
		}

		/// <summary>Serialized fields left null get what the serializer would give them: empty arrays, lists, strings and plain classes.</summary>
		internal static void InitFields(object target, int depth)
		{
			if (depth > 4 || target.GetType().Assembly == typeof(Object).Assembly) return;
			foreach (var f in Fields(target.GetType()))
			{
				if (f.GetValue(target) != null) continue;
				var t = f.FieldType;
				object value = null;
				if (t == typeof(string)) value = "";
				else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
				else if (SerializableClass(t) && t.GetConstructor(Type.EmptyTypes) != null) { value = Activator.CreateInstance(t); InitFields(value, depth + 1); }
				if (value != null) f.SetValue(target, value);
			}
		}
	}
}
