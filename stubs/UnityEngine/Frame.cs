// Stand-in only (no Unity counterpart): the host's handle on the headless engine. Run drives frames
// (Start, Update, coroutines, Invoke), PressKey queues a key for the next frame, Reset forgets every
// object and all stand-in state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Frame
	{
		internal class Invocation
		{
			public MonoBehaviour owner; public string method; public float due;
			public Invocation(MonoBehaviour owner, string method, float due) { this.owner = owner; this.method = method; this.due = due; }
		}

		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<Action> nextFrame = new List<Action>();
		static HashSet<KeyCode> pressed = new HashSet<KeyCode>();

		public static IEnumerable<GameObject> Objects { get { return GameObject.all.ToList(); } }

		public static void PressKey(KeyCode key) { pressed.Add(key); }

		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++) RunOne();
		}

		static void RunOne()
		{
			Time.frameCount++;
			Time.unscaledTime += Time.unscaledDeltaTime;
			Time.time += Time.deltaTime;
			Input.down = pressed;
			pressed = new HashSet<KeyCode>();

			List<Behaviour> live = Live<Behaviour>();
			// A behaviour disabled or deactivated by another's Start in this loop is still marked
			// started and never gets Start, whereas Unity calls Start the first time it is enabled
			// and active.
			foreach (Behaviour b in live.Where(b => !b.started))
			{
				b.started = true;
				if (Alive(b)) b.Call("Start");
			}
			foreach (Behaviour b in live)
				if (Alive(b)) b.Call("Update");
			foreach (MonoBehaviour mb in Live<MonoBehaviour>())
				mb.Tick();
			foreach (Invocation inv in invokes.Where(v => v.due <= Time.time).ToList())
			{
				invokes.Remove(inv);
				if (!inv.owner.destroyed) inv.owner.Call(inv.method);
			}
			List<Action> later = nextFrame;
			nextFrame = new List<Action>();
			foreach (Action a in later) Guard(a);
			Input.down = new HashSet<KeyCode>();
		}

		static List<T> Live<T>() where T : Behaviour
		{
			return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).Where(b => b.enabled).ToList();
		}

		static bool Alive(Behaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

		// As in Unity, an exception in a script is logged and the frame goes on.
		internal static void Guard(Action action)
		{
			try { action(); }
			catch (Exception e)
			{
				while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
				Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
			}
		}

		public static void Reset()
		{
			foreach (GameObject go in GameObject.all.ToList())
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			GameObject.all.Clear();
			invokes.Clear();
			nextFrame.Clear();
			pressed.Clear();
			Input.down.Clear();
			Input.mousePosition = Vector3.zero;
			Time.Reset();
			Application.Reset();
			PlayerPrefs.Reset();
			SystemInfo.Reset();
			Social.Reset();
			SceneManagement.SceneManager.Reset();
			Analytics.Analytics.events.Clear();
			StandIns.Reset();
		}
	}
}
