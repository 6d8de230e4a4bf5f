// Stand-in for the Fabric audio plug-in's EventManager: audio events are accepted and remembered, nothing plays.
// A played event stays active (on its parent GameObject) until StopSound or FadeOut ends it or its parent is destroyed.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
	public class EventManager : MonoBehaviour
	{
		public class ActiveEvent
		{
			public string Name;
			public GameObject Parent;
		}

		private static EventManager _instance;

		// The events currently playing; events posted without a parent are kept on FabricManager's GameObject.
		public readonly List<ActiveEvent> ActiveEvents = new List<ActiveEvent>();

		// Created on first use next to FabricManager, so it survives scene loads with it.
		public static EventManager Instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject go = FabricManager.Instance.gameObject;
					_instance = go.GetComponent<EventManager>();
					if (_instance == null)
						_instance = go.AddComponent<EventManager>();
				}
				return _instance;
			}
		}

		public bool PostEvent(string eventName)
		{
			return Post(eventName, EventAction.PlaySound, null, null);
		}

		public bool PostEvent(string eventName, GameObject parentGameObject)
		{
			return Post(eventName, EventAction.PlaySound, null, parentGameObject);
		}

		public bool PostEvent(string eventName, EventAction eventAction)
		{
			return Post(eventName, eventAction, null, null);
		}

		public bool PostEvent(string eventName, EventAction eventAction, object parameter)
		{
			return Post(eventName, eventAction, parameter, null);
		}

		public bool PostEvent(string eventName, EventAction eventAction, object parameter, GameObject parentGameObject)
		{
			return Post(eventName, eventAction, parameter, parentGameObject);
		}

		public bool IsEventActive(string eventName, GameObject parentGameObject)
		{
			GameObject parent = parentGameObject != null ? parentGameObject : gameObject;
			ActiveEvents.RemoveAll(e => e.Parent == null);
			return ActiveEvents.Exists(e => e.Name == eventName && e.Parent == parent);
		}

		// Filters are not simulated; the call is accepted.
		public bool SetDSPParameter(string eventName, DSPType dspType, string parameter, float value, float time, float curve, GameObject parentGameObject)
		{
			return true;
		}

		private bool Post(string eventName, EventAction eventAction, object parameter, GameObject parentGameObject)
		{
			// Events whose parent object was destroyed are gone.
			ActiveEvents.RemoveAll(e => e.Parent == null);
			switch (eventAction)
			{
				case EventAction.PlaySound:
					GameObject parent = parentGameObject != null ? parentGameObject : gameObject;
					if (!ActiveEvents.Exists(e => e.Name == eventName && e.Parent == parent))
						ActiveEvents.Add(new ActiveEvent { Name = eventName, Parent = parent });
					break;
				case EventAction.StopSound:
				case EventAction.FadeOut:
					// Without a parent every instance ends. Event names are paths, so stopping "music" also
					// ends "music/area/map".
					ActiveEvents.RemoveAll(e => (e.Name == eventName || e.Name.StartsWith(eventName + "/"))
						&& (parentGameObject == null || e.Parent == parentGameObject));
					break;
			}
			return true;
		}
	}
}
