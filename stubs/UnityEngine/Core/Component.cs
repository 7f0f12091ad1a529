// Stand-in for Unity's UnityEngine.Component and Behaviour: not Unity; a component knows its GameObject and finds its siblings; a Behaviour's enabled flag sends OnEnable/OnDisable.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;

		public Transform transform => go?.tr;

		public string tag { get { return go.tag; } set { go.tag = value; } }

		public bool CompareTag(string tag)
		{
			return go.tag == tag;
		}

		public T GetComponent<T>()
		{
			return go.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return go.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return go.GetComponents<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return go.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return go.GetComponentsInChildren<T>(includeInactive);
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;
		// enabledCalled: OnEnable was sent and OnDisable not yet; awoken: Awake was sent.
		internal bool enabledCalled, awoken;

		public bool enabled {
			get { return enabledField; }
			set { Engine.SetEnabled(this, value); }
		}

		public bool isActiveAndEnabled => enabledField && go is not null && go.activeInHierarchy;
	}
}
