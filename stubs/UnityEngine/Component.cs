// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour: a component belongs to one GameObject and
// forwards the component searches to it; Behaviour.enabled sends OnEnable/OnDisable; MonoBehaviour runs coroutines.
// The engine calls the messages (Awake, OnEnable, Start, Update …) by name, see Engine.
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject
		{
			get { return owner; }
		}

		public Transform transform
		{
			get { return owner.transform; }
		}

		internal override string GetName()
		{
			return owner != null ? owner.name : base.GetName();
		}

		internal override void SetName(string value)
		{
			if (owner != null)
				owner.name = value;
			else
				base.SetName(value);
		}

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return owner.GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return owner.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return owner.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return owner.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return owner.GetComponentInParent<T>();
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;

		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (enabledField == value)
					return;
				enabledField = value;
				(this as MonoBehaviour)?.UpdateEnabled();
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;      // Awake has been called
		internal bool started;     // Start has been called
		internal bool signaled;    // OnEnable was the last of OnEnable/OnDisable sent

		// Sends OnEnable or OnDisable when the behaviour's enabled-and-active state changed.
		internal void UpdateEnabled()
		{
			bool on = awoken && !destroyed && enabled && owner.activeInHierarchy;
			if (on == signaled)
				return;
			signaled = on;
			Engine.Send(this, on ? "OnEnable" : "OnDisable");
		}

		// Runs the routine up to its first yield at once; a coroutine cannot start on an inactive object.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (destroyed || !owner.activeInHierarchy)
			{
				Debug.LogError("Coroutine not started: the game object '" + name + "' is inactive");
				return null;
			}
			return Coroutines.Start(this, routine, null);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.owner == this)
				Coroutines.Stop(routine);
		}

		public void StopAllCoroutines()
		{
			Coroutines.StopAll(this);
		}
	}
}
