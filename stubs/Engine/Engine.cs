// Stand-in for the game engine's player loop. Host side, used by the start and the tests only:
// Frame() runs one frame of the script lifecycle, Reset() clears the world, PressKey() holds a
// key down for the next frame, Pause() sends the app to the background or back.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		// Work that answers on a later frame (network replies, ad callbacks): true when done.
		internal static readonly List<Func<bool>> pending = new List<Func<bool>>();
		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public static void Frame() {
			Time.frameCount++;
			Time.time += Time.deltaTime;
			foreach (Func<bool> job in pending.ToArray())
				if (job())
					pending.Remove(job);
			List<Component> live = LiveScripts();
			foreach (Component c in live)
				if (Runs(c) && !c.started) {
					c.started = true;
					Call(c, "Start");
				}
			foreach (Component c in live)
				if (Runs(c))
					Call(c, "Update");
			foreach (Coroutine co in coroutines.ToArray())
				if (co.owner.destroyed)
					coroutines.Remove(co);
				else if (co.owner.gameObject.activeInHierarchy && co.frame < Time.frameCount && !co.Step())
					coroutines.Remove(co);
			foreach (Component c in live)
				if (Runs(c))
					Call(c, "LateUpdate");
			Input.keys.Clear();
		}

		public static void Frames(int count) {
			for (int i = 0; i < count; i++)
				Frame();
		}

		// Destroys every object and clears input, time and pending work.
		public static void Reset() {
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null)
					go.DestroyTree();
			objects.Clear();
			coroutines.Clear();
			pending.Clear();
			Input.keys.Clear();
			Time.time = 0;
			Time.frameCount = 0;
			Application.loadedLevelName = string.Empty;
			Application.platform = RuntimePlatform.Android;
		}

		// The app goes to the background (true) or comes back (false): OnApplicationPause.
		public static void Pause(bool paused) {
			Broadcast("OnApplicationPause", paused);
		}

		// Sends the message to every running script.
		internal static void Broadcast(string name, object value) {
			foreach (Component c in LiveScripts())
				if (Runs(c))
					Send(c, name, value);
		}

		// Calls the named method on the script, with the value where it takes one; false when it has none.
		internal static bool Send(Component c, string name, object value) {
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m != null)
				Invoke(m, c, m.GetParameters().Length == 0 ? null : new object[] { value });
			return m != null;
		}

		// The key reads as pressed during the next frame (Escape is the device's back key).
		public static void PressKey(KeyCode key) {
			Input.keys.Add(key);
		}

		private static List<Component> LiveScripts() {
			List<Component> list = new List<Component>();
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					list.AddRange(go.components);
			return list;
		}

		private static bool Runs(Component c) {
			return !c.destroyed && c.enabledNow && c.gameObject.activeInHierarchy;
		}

		// Activates or deactivates the scripts of a tree whose activity changed.
		internal static void Propagate(GameObject root, List<GameObject> was) {
			List<GameObject> now = root.ActiveTree();
			foreach (GameObject go in was)
				if (!now.Contains(go))
					foreach (Component c in go.components.ToArray())
						c.Deactivate();
			foreach (GameObject go in now)
				if (!was.Contains(go))
					go.Activate();
		}

		internal static void Call(Component c, string name) {
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m != null && m.GetParameters().Length == 0)
				Invoke(m, c, null);
		}

		// Throws what the script threw, not the reflection wrapper.
		internal static void Invoke(MethodInfo m, object target, object[] args) {
			try {
				m.Invoke(target, args);
			}
			catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		// The named method anywhere in the class hierarchy, private ones too.
		internal static MethodInfo FindMethod(Type type, string name) {
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1) {
						found = m;
						break;
					}
			methods[key] = found;
			return found;
		}
	}
}
