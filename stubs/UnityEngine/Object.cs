// Stand-in for the Unity engine's object model (not the engine): objects, components, behaviours and
// the messages Unity sends them, run headless by Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }
		internal bool destroyed;

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Destruction takes effect at once here; Unity's Destroy waits until the end of the
		/// current frame, so there the object still differs from null until then.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj is GameObject go) go.Kill();
			else if (obj is Component c && !c.destroyed) c.gameObject.RemoveComponent(c);
			else if (obj != null) obj.destroyed = true;
		}

		public static void DestroyImmediate(Object obj) { Destroy(obj); }

		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.SetActive(false);
			copy.tag = source.tag;
			copy.transform.CopyFrom(source.transform);
			// Only the root's components are copied; Unity's Instantiate clones the children as
			// well.
			foreach (Component part in source.components.Skip(1))
				copy.components.Add(part.CloneFor(copy));
			copy.SetActive(source.activeSelf);
			if (original is Component) return (T)(Object)copy.components[source.components.IndexOf((Component)(Object)original)];
			return (T)(Object)copy;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in GameObject.all.Where(g => g.activeInHierarchy))
				foreach (Component c in go.components)
					if (c is T t) return t;
			return null;
		}

		// Finds a message method by name, public or private, on the type or its bases.
		internal static MethodInfo FindMethod(Type type, string method)
		{
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
				if (m != null) return m;
			}
			return null;
		}

		internal bool Call(string method, object arg = null)
		{
			MethodInfo m = FindMethod(GetType(), method);
			if (m == null) return false;
			Frame.Guard(() => m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg }));
			return true;
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool announcedActive;

		public string tag = "Untagged";
		public bool activeSelf { get; internal set; } = true;
		public RectTransform transform { get { return (RectTransform)components[0]; } }

		public GameObject(string name)
		{
			this.name = name;
			// Every object gets a RectTransform here, where Unity gives a plain Transform to an
			// object made with new GameObject.
			components.Add(new RectTransform { gameObject = this });
			all.Add(this);
			announcedActive = activeInHierarchy;
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
			Announce();
		}

		// Sends Awake/OnEnable or OnDisable to this object and its children where activeInHierarchy changed.
		internal void Announce()
		{
			bool now = activeInHierarchy;
			if (now != announcedActive)
			{
				announcedActive = now;
				foreach (Component c in components.ToList())
				{
					if (now) c.Wake();
					else c.Sleep();
				}
			}
			foreach (Transform child in transform.children.ToList())
				child.gameObject.Announce();
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			if (announcedActive) c.Wake();
			return c;
		}

		internal void RemoveComponent(Component c)
		{
			if (announcedActive) c.Sleep();
			if (c.awoken) c.Call("OnDestroy");
			c.destroyed = true;
			components.Remove(c);
		}

		internal void Kill()
		{
			if (destroyed) return;
			foreach (Transform child in transform.children.ToList())
				child.gameObject.Kill();
			foreach (Component c in components.Skip(1).ToList())
				RemoveComponent(c);
			transform.SetParent(null);
			destroyed = transform.destroyed = true;
			all.Remove(this);
		}

		public static GameObject Find(string name)
		{
			// The name is matched whole; Unity reads a name with slashes as a path through the
			// hierarchy.
			return all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// An undefined tag gives an empty array here, where Unity throws.
			return all.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}

		// Unity sends no message to an inactive object.
		public void SendMessage(string methodName, object value = null)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in components.ToList())
					received |= c.Call(methodName, value);
			if (!received) Debug.Log("SendMessage " + methodName + " has no receiver on " + name + "!");
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public RectTransform transform { get { return gameObject.transform; } }
		internal bool awoken, started;

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		internal Component CloneFor(GameObject go)
		{
			Component c = (Component)MemberwiseClone();
			c.gameObject = go;
			c.awoken = c.started = false;
			if (c is MonoBehaviour mb) mb.coroutines = new List<Coroutine>();
			return c;
		}

		internal void Wake()
		{
			if (!awoken)
			{
				awoken = true;
				Call("Awake");
			}
			if (!destroyed && this is Behaviour b && b.enabled) Call("OnEnable");
		}

		internal void Sleep()
		{
			if (this is Behaviour b && b.enabled) Call("OnDisable");
			if (this is MonoBehaviour mb) mb.StopAllCoroutines();
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// Setting enabled sends no OnEnable or OnDisable here, unlike Unity.
		/// </summary>
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine(routine);
			if (!gameObject.activeInHierarchy)
			{
				Debug.Log("Coroutine couldn't be started because " + gameObject.name + " is inactive");
				co.done = true;
				return co;
			}
			coroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in coroutines) co.done = true;
			coroutines.Clear();
		}

		public void Invoke(string methodName, float time) { Frame.invokes.Add(new Frame.Invocation(this, methodName, Time.time + time)); }
		public bool IsInvoking(string methodName) { return Frame.invokes.Any(i => i.owner == this && i.method == methodName); }
		public void CancelInvoke(string methodName) { Frame.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }

		internal void Tick()
		{
			foreach (Coroutine co in coroutines.ToList())
				co.Step();
			coroutines.RemoveAll(co => co.done);
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// Runs to its first yield at once, then resumes once a frame: null and WaitForEndOfFrame wait a frame,
	// a Coroutine or a WWW until it is done.
	public sealed class Coroutine : YieldInstruction
	{
		readonly IEnumerator routine;
		internal bool done;
		bool waiting;
		int waitFrame;

		internal Coroutine(IEnumerator routine) { this.routine = routine; }

		bool Ready()
		{
			if (!waiting) return true;
			if (routine.Current is Coroutine inner) return inner.done;
			if (routine.Current is WWW www) return www.isDone;
			// WaitForEndOfFrame waits a whole frame here, where Unity resumes it at the end of the
			// same frame.
			return Time.frameCount > waitFrame;
		}

		internal void Step()
		{
			while (!done && Ready())
			{
				bool more = false;
				Frame.Guard(() => more = routine.MoveNext());
				if (!more) { done = true; return; }
				waiting = true;
				waitFrame = Time.frameCount;
			}
		}
	}

	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		public Transform parent { get; private set; }
		public Vector3 localPosition { get; set; }

		public Vector3 position
		{
			// Only the parent's position is added; Unity also applies the parent's rotation and
			// scale.
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 world = position;
			if (parent != null) parent.children.Remove(this);
			parent = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays) position = world;
			gameObject.Announce();
		}

		public void Translate(float x, float y, float z) { localPosition += new Vector3(x, y, z); }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
		public Vector2 anchorMin { get; set; }
		public Vector2 anchorMax { get; set; }
		public Vector2 anchoredPosition { get; set; }
		/// <summary>
		/// The size comes from sizeDelta alone, which in Unity equals the rect's size only when
		/// anchorMin equals anchorMax.
		/// </summary>
		public Rect rect { get { return new Rect(sizeDelta.x, sizeDelta.y); } }

		internal void CopyFrom(RectTransform other)
		{
			localPosition = other.localPosition;
			sizeDelta = other.sizeDelta;
			anchorMin = other.anchorMin;
			anchorMax = other.anchorMax;
			anchoredPosition = other.anchoredPosition;
		}
	}
}
