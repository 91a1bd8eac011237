// Stand-in for the game engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform). Not the engine: it keeps the live objects and runs the
// script lifecycle so the game's scripts can run on this machine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		private string objectName;
		internal bool destroyed;

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		// A destroyed object equals null, as in the engine.
		public static bool operator ==(Object a, Object b) {
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object other) {
			return other is Object && this == (Object)other;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		private static bool IsNull(Object o) {
			return ReferenceEquals(o, null) || o.destroyed;
		}

		// Clones a GameObject with its children and components, or the object a component sits on,
		// and points references inside the clone at the cloned parts.
		public static T Instantiate<T>(T original) where T : Object {
			return (T)Instantiate((Object)original);
		}

		public static Object Instantiate(Object original) {
			if (original is Component) {
				Component c = (Component)original;
				GameObject copy = (GameObject)Instantiate(c.gameObject);
				return copy.components[c.gameObject.components.IndexOf(c)];
			}
			if (!(original is GameObject)) {
				Object plain = (Object)original.MemberwiseClone();
				plain.destroyed = false;
				return plain;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree((GameObject)original, map);
			foreach (Object clone in map.Values)
				if (clone is Component)
					Remap(clone, map);
			foreach (Object clone in map.Values)
				if (clone is GameObject && ((GameObject)clone).activeInHierarchy)
					((GameObject)clone).Activate();
			return root;
		}

		private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map) {
			// Each object in the cloned tree gets "(Clone)" added to its name, children included,
			// unlike Unity, which renames only the root copy.
			GameObject copy = new GameObject(source.name + "(Clone)", source.activeSelf);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.CopyFrom(source.transform);
			foreach (Component c in source.components) {
				if (c is Transform)
					continue;
				Component cc = (Component)c.MemberwiseClone();
				cc.Attach(copy);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children.ToArray()) {
				GameObject childCopy = CloneTree(child.gameObject, map);
				childCopy.transform.SetParentQuiet(copy.transform);
			}
			return copy;
		}

		private static void Remap(Object clone, Dictionary<Object, Object> map) {
			for (Type t = clone.GetType(); t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.Name == "children" || f.Name == "parentTransform")
						continue;
					object value = f.GetValue(clone);
					Object found;
					if (value is Object && map.TryGetValue((Object)value, out found))
						f.SetValue(clone, found);
					else if (value is Array && ((Array)value).Rank == 1 || value is IList && value.GetType().IsGenericType) {
						IList list = (IList)(value is Array ? ((Array)value).Clone() : Activator.CreateInstance(value.GetType(), value));
						for (int i = 0; i < list.Count; i++)
							if (list[i] is Object && map.TryGetValue((Object)list[i], out found))
								list[i] = found;
						f.SetValue(clone, list);
					}
				}
			}
		}

		/// <summary>
		/// Destruction takes effect at once and scripts get OnDisable but never OnDestroy, unlike
		/// Unity, which waits until the current frame's update loop has run and then calls
		/// OnDestroy.
		/// </summary>
		public static void Destroy(Object obj) {
			if (obj == null)
				return;
			if (obj is GameObject)
				((GameObject)obj).DestroyTree();
			else if (obj is Component)
				((Component)obj).Detach();
			else
				obj.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (go != null)
				go.keep = true;
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			List<T> found = new List<T>();
			foreach (GameObject go in Engine.objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is T)
							found.Add((T)(Object)c);
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool keep;
		private bool active;
		private readonly Transform objectTransform;

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) : this(name, true) {
		}

		internal GameObject(string name, bool active) {
			this.name = name;
			this.active = active;
			objectTransform = new Transform();
			objectTransform.Attach(this);
			Engine.objects.Add(this);
		}

		public Transform transform {
			get { return objectTransform; }
		}

		public GameObject gameObject {
			get { return this; }
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public T AddComponent<T>() where T : Component {
			Component c = (Component)Activator.CreateInstance(typeof(T), true);
			c.Attach(this);
			if (activeInHierarchy)
				c.Activate();
			return (T)c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components)
				if (c is T)
					return (T)(object)c;
			return default(T);
		}

		public void SetActive(bool value) {
			if (active == value)
				return;
			List<GameObject> was = ActiveTree();
			active = value;
			Engine.Propagate(this, was);
		}

		// The objects of this tree that are active in the hierarchy now.
		internal List<GameObject> ActiveTree() {
			List<GameObject> list = new List<GameObject>();
			CollectTree(list);
			list.RemoveAll(g => !g.activeInHierarchy);
			return list;
		}

		internal void CollectTree(List<GameObject> list) {
			list.Add(this);
			foreach (Transform child in transform.children)
				child.gameObject.CollectTree(list);
		}

		internal void Activate() {
			foreach (Component c in components.ToArray())
				c.Activate();
		}

		internal void DestroyTree() {
			List<GameObject> tree = new List<GameObject>();
			CollectTree(tree);
			foreach (GameObject go in tree) {
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						c.Deactivate();
			}
			foreach (GameObject go in tree) {
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
				Engine.objects.Remove(go);
			}
			transform.SetParentQuiet(null);
		}

		public void SendMessage(string methodName) {
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value) {
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		// Calls the named method, private ones too, on every script of this object; an object not
		// active in the hierarchy gets nothing, as in the engine.
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			if (!activeInHierarchy)
				return;
			bool received = false;
			foreach (Component c in components.ToArray())
				received |= Engine.Send(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}
	}

	public class Component : Object {
		private GameObject owner;
		internal bool awoken;
		internal bool started;
		internal bool enabledNow;

		public GameObject gameObject {
			get { return owner; }
		}

		public Transform transform {
			get { return owner.transform; }
		}

		public override string name {
			get { return owner.name; }
			set { owner.name = value; }
		}

		internal void Attach(GameObject go) {
			owner = go;
			awoken = false;
			started = false;
			enabledNow = false;
			destroyed = false;
			go.components.Add(this);
		}

		internal void Detach() {
			if (owner.activeInHierarchy)
				Deactivate();
			owner.components.Remove(this);
			destroyed = true;
		}

		internal virtual bool IsEnabled {
			get { return true; }
		}

		// Awake on first activation, then OnEnable when enabled.
		internal void Activate() {
			if (destroyed)
				return;
			if (!awoken) {
				awoken = true;
				Engine.Call(this, "Awake");
			}
			if (IsEnabled && !enabledNow && !destroyed && owner.activeInHierarchy) {
				enabledNow = true;
				Engine.Call(this, "OnEnable");
			}
		}

		internal void Deactivate() {
			if (enabledNow) {
				enabledNow = false;
				Engine.Call(this, "OnDisable");
			}
		}

		public T GetComponent<T>() {
			return owner.GetComponent<T>();
		}

		public void SendMessage(string methodName) {
			owner.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value) {
			owner.SendMessage(methodName, value);
		}
	}

	public class Behaviour : Component {
		private bool on = true;

		public bool enabled {
			get { return on; }
			set {
				if (on == value)
					return;
				on = value;
				if (gameObject.activeInHierarchy) {
					if (value)
						Activate();
					else
						Deactivate();
				}
			}
		}

		internal override bool IsEnabled {
			get { return on; }
		}
	}

	public class MonoBehaviour : Behaviour {
		// Runs to the first yield now, then one step a frame.
		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine co = new Coroutine(this, routine);
			if (co.Step())
				Engine.coroutines.Add(co);
			return co;
		}
	}

	public sealed class Coroutine {
		internal readonly MonoBehaviour owner;
		private readonly IEnumerator routine;
		internal int frame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			this.routine = routine;
		}

		// One step a frame: yield return null and WaitForEndOfFrame both wait for the next one.
		internal bool Step() {
			frame = Time.frameCount;
			// The yielded value is never read, so whatever is yielded waits one frame, unlike
			// Unity, where a yielded nested coroutine or wait object sets how long the routine
			// waits.
			return routine.MoveNext();
		}
	}

	public class Transform : Component {
		internal readonly List<Transform> children = new List<Transform>();
		private Transform parentTransform;

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;

		public Transform parent {
			get { return parentTransform; }
			set {
				List<GameObject> was = gameObject.ActiveTree();
				// Local position, scale and angles are left as they were, unlike Unity, where
				// setting parent keeps the world position and so changes the local values.
				SetParentQuiet(value);
				Engine.Propagate(gameObject, was);
			}
		}

		internal void SetParentQuiet(Transform value) {
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = value;
			if (value != null)
				value.children.Add(this);
		}

		internal void CopyFrom(Transform other) {
			localPosition = other.localPosition;
			localScale = other.localScale;
			localEulerAngles = other.localEulerAngles;
		}
	}
}
