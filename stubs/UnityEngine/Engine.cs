// The frame loop that Unity's player runs (not a Unity type): the host calls Engine.Frame() once per frame. It keeps
// the objects of the scene, calls the MonoBehaviour messages by name (found by reflection, any visibility, cached
// per type), runs coroutines, physics triggers and animators, destroys objects and loads scenes at the end of the
// frame. An exception thrown by a message or a coroutine is logged and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<(Object obj, double time)> pendingDestroy = new List<(Object, double)>();
		internal static string pendingScene;
		internal static string activeScene = "";
		static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();
		static Collider mousePressed;

		public static int FrameCount { get; private set; }

		public static float FixedStep { get; set; } = 1f / 30f;

		// Set by the host: makes the root objects of the named scene when it is loaded.
		public static Action<string> SceneBuilder;

		public static void Frame()
		{
			Time.delta = FixedStep * Time.timeScale;
			Time.now += Time.delta;
			Time.unscaledNow += FixedStep;

			// Start, before a behaviour's first Update (also for behaviours made by other Starts).
			for (int i = 0; i < behaviours.Count; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (!b.started && !b.destroyed && b.awoken && b.enabled && b.owner.activeInHierarchy)
				{
					b.started = true;
					Send(b, "Start");
				}
			}
			if (Time.delta > 0f)
			{
				CallAll("FixedUpdate");
				Guard(Physics.Step);
			}
			MouseMessages();
			CallAll("Update");
			Coroutines.RunFrame();
			Guard(() => Animator.StepAll(Time.delta));
			CallAll("LateUpdate");

			Coroutines.RunEndOfFrame();
			DestroyPending();
			if (pendingScene != null)
				LoadPendingScene();
			objects.RemoveAll(go => go.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			Coroutines.all.RemoveAll(c => c.done);
			Input.EndFrame();
			FrameCount++;
		}

		// Destroys every scene object (prefab templates stay, as the game may hold them), forgets the loaded assets (a new
		// run reads them afresh, so what a run changed in a ScriptableObject is gone) and resets time, scene, input and the random sequence.
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parentT == null && !go.InTemplate)
					DestroyNow(go);
			Resources.Forget();
			objects.RemoveAll(go => go.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			Coroutines.all.Clear();
			pendingDestroy.Clear();
			pendingScene = null;
			activeScene = "";
			mousePressed = null;
			FrameCount = 0;
			Time.Reset();
			Input.Reset();
			Random.seed = 1;
		}

		static void CallAll(string message)
		{
			int n = behaviours.Count;
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (b.started && !b.destroyed && b.enabled && b.owner.activeInHierarchy)
					Send(b, message);
			}
		}

		// OnMouseUpAsButton to the object whose collider was under the mouse at both press and release.
		static void MouseMessages()
		{
			if (Input.GetMouseButtonDown(0))
				mousePressed = ColliderUnderMouse();
			if (Input.GetMouseButtonUp(0))
			{
				Collider c = ColliderUnderMouse();
				if (c != null && c == mousePressed)
					c.gameObject.InvokeMessage("OnMouseUpAsButton");
				mousePressed = null;
			}
		}

		static Collider ColliderUnderMouse()
		{
			Camera cam = Camera.main;
			if (cam == null)
				return null;
			return Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit) ? hit.collider : null;
		}

		static void Guard(Action step)
		{
			try
			{
				step();
			}
			catch (Exception e)
			{
				LogException(e);
			}
		}

		internal static void LogException(Exception e)
		{
			string top = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
			Debug.LogError(e.GetType().Name + ": " + e.Message + (top.Length > 0 ? "\n" + top : ""));
		}

		static MethodInfo FindMessage(Type type, string name, int argCount)
		{
			if (messages.TryGetValue((type, name, argCount), out MethodInfo found))
				return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount);
			messages[(type, name, argCount)] = found;
			return found;
		}

		// Calls a message on one behaviour (or ScriptableObject) if it has it; a behaviour's returned IEnumerator
		// (e.g. IEnumerator Start) runs as a coroutine.
		internal static void Send(Object target, string name, params object[] args)
		{
			MethodInfo m = FindMessage(target.GetType(), name, args.Length);
			if (m == null)
				return;
			try
			{
				object result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
				if (result is IEnumerator routine && target is MonoBehaviour b && !b.destroyed && b.owner.activeInHierarchy)
					b.StartCoroutine(routine);
			}
			catch (Exception e)
			{
				LogException(e);
			}
		}

		// Awake (first time) and OnEnable, or OnDisable, down the tree of objects whose own active flag is set.
		internal static void ActivationChanged(GameObject go, bool active)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour b) || b.destroyed)
					continue;
				if (active)
				{
					if (!go.activeInHierarchy)
						return;
					if (!b.awoken)
					{
						b.awoken = true;
						Send(b, "Awake");
					}
					b.UpdateEnabled();
				}
				else
				{
					b.UpdateEnabled();
					Coroutines.StopAll(b);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.owner.activeSelfField && !child.destroyed)
					ActivationChanged(child.owner, active);
		}

		static void DestroyPending()
		{
			for (int round = 0; round < 100; round++)
			{
				var due = pendingDestroy.Where(p => p.time <= Time.now + 1e-5).ToList();
				if (due.Count == 0)
					return;
				pendingDestroy.RemoveAll(p => p.time <= Time.now + 1e-5);
				foreach (var p in due)
					DestroyNow(p.obj);
			}
		}

		// OnDisable and OnDestroy on the behaviours, then the object (with its children) is gone.
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed || obj is Transform)
				return;
			if (obj is GameObject go)
			{
				var tree = new List<GameObject>();
				Collect(go, tree);
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour b && b.signaled)
						{
							b.signaled = false;
							Send(b, "OnDisable");
						}
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour b && b.awoken && !b.destroyed)
							Send(b, "OnDestroy");
				if (go.destroyed)
					return;
				go.transform.parentT?.children.Remove(go.transform);
				go.transform.parentT = null;
				foreach (GameObject g in tree)
				{
					g.destroyed = true;
					foreach (Component c in g.components)
					{
						c.destroyed = true;
						if (c is MonoBehaviour b)
							Coroutines.StopAll(b);
					}
				}
			}
			else if (obj is Component comp)
			{
				if (comp is MonoBehaviour b)
				{
					if (b.signaled)
					{
						b.signaled = false;
						Send(b, "OnDisable");
					}
					if (b.awoken)
						Send(b, "OnDestroy");
					Coroutines.StopAll(b);
				}
				comp.owner.components.Remove(comp);
				comp.destroyed = true;
			}
			else
				obj.destroyed = true;
		}

		static void Collect(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.children)
				Collect(child.owner, tree);
		}

		static void LoadPendingScene()
		{
			string scene = pendingScene;
			pendingScene = null;
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parentT == null && !go.dontDestroyOnLoad && !go.InTemplate)
					DestroyNow(go);
			activeScene = scene;
			Time.levelLoadTime = Time.now;
			if (SceneBuilder != null)
				Guard(() => SceneBuilder(scene));
		}
	}
}
