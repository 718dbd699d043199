// Stand-in for UnityEngine.GameObject (Unity 3/4 API): components, activity, tags and layers, messages, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_Active = true;
		Transform m_Transform;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Transform = (Transform)AddComponentInternal(typeof(Transform));
			EngineLoop.Register(this);
			foreach (Type t in components)
				AddComponent(t);
		}

		internal GameObject(string name, bool noTransform)
		{
			this.name = name;
		}
		internal void SetTransform(Transform t) { m_Transform = t; }

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }
		/// <summary>
		/// Any number is kept as the layer, while Unity accepts only layers 0 to 31 and reports an
		/// error for others.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string, defined or not, is kept as the tag, and CompareTag only compares strings;
		/// Unity reports an error for a tag missing from the project's tag list.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
		public bool CompareTag(string t) { return m_Tag == t; }
		public bool isStatic { get; set; }

		// Unity 3: each object has its own active flag.
		public bool active
		{
			get { return m_Active && !m_Destroyed; }
			set { SetActiveInternal(value); }
		}
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (!t.gameObject.active) return false;
				return true;
			}
		}
		/// <summary>
		/// Unity 4's SetActive(false) also makes the children inactive in the hierarchy and
		/// disables their scripts. Here, as with the Unity 3 active setter, only this object's own
		/// flag and scripts change, so its children keep getting Update.
		/// </summary>
		public void SetActive(bool value) { SetActiveInternal(value); }
		public void SetActiveRecursively(bool value)
		{
			SetActiveInternal(value);
			foreach (Transform child in transform.Children())
				child.gameObject.SetActiveRecursively(value);
		}

		void SetActiveInternal(bool value)
		{
			if (m_Active == value || m_Destroyed) return;
			m_Active = value;
			foreach (Component c in m_Components.ToArray())
			{
				if (value) EngineLoop.OnActivated(c);
				else EngineLoop.OnDeactivated(c);
			}
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				if (c.GetType().Name == type && !c.m_Destroyed) return c;
			return null;
		}
		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) list.Add(c);
			Array result = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++) result.SetValue(list[i], i);
			return result as Component[] ?? list.ToArray();
		}
		public T[] GetComponents<T>() { return ToArray<T>(GetComponents(typeof(Component))); }

		/// <summary>
		/// Children are searched even under an inactive object, because active is each object's own
		/// flag here; Unity 4 skips everything inside an inactive parent.
		/// </summary>
		public Component GetComponentInChildren(Type type)
		{
			if (active)
			{
				Component c = GetComponent(type);
				if (c != null) return c;
			}
			foreach (Transform child in transform.Children())
			{
				Component c = child.gameObject.GetComponentInChildren(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			Array result = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++) result.SetValue(list[i], i);
			return result as Component[] ?? list.ToArray();
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, list);
			return ToArray<T>(list.ToArray());
		}
		internal void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (includeInactive || active)
				foreach (Component c in m_Components)
					if (type.IsInstanceOfType(c) && !c.m_Destroyed) list.Add(c);
			foreach (Transform child in transform.Children())
				child.gameObject.CollectInChildren(type, includeInactive, list);
		}
		static T[] ToArray<T>(Component[] all)
		{
			List<T> list = new List<T>();
			foreach (Component c in all)
				if (c is T t) list.Add(t);
			return list.ToArray();
		}

		public Component AddComponent(Type type)
		{
			Component c = AddComponentInternal(type);
			EngineLoop.OnAdded(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			Type type = EngineLoop.FindType(className);
			if (type == null)
			{
				Debug.LogError("AddComponent: script '" + className + "' not found");
				return null;
			}
			return AddComponent(type);
		}
		internal Component AddComponentInternal(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			c.name = name;
			Serialization.InitSerializedFields(c);
			m_Components.Add(c);
			return c;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Broadcast(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		bool Broadcast(string methodName, object value)
		{
			if (!active) return false;
			bool got = Messages.Send(this, methodName, value);
			foreach (Transform child in transform.Children())
				got |= child.gameObject.Broadcast(methodName, value);
			return got;
		}
		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool got = false;
			for (Transform t = transform; t != null; t = t.parent)
				got |= Messages.Send(t.gameObject, methodName, value);
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name.StartsWith("/");
			string[] path = name.Trim('/').Split('/');
			foreach (GameObject go in EngineLoop.AllObjects)
			{
				if (!go.active || go.name != path[path.Length - 1]) continue;
				Transform t = go.transform.parent;
				bool ok = true;
				for (int i = path.Length - 2; i >= 0 && ok; i--, t = t == null ? null : t.parent)
					ok = t != null && t.name == path[i];
				if (ok && rooted) ok = t == null;
				if (ok) return go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		/// <summary>
		/// A tag that is not defined gives null here, where Unity reports an error instead.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineLoop.AllObjects)
				if (go.active && go.m_Tag == tag) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in EngineLoop.AllObjects)
				if (go.active && go.m_Tag == tag) list.Add(go);
			return list.ToArray();
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
		public ConstantForce constantForce { get { return GetComponent<ConstantForce>(); } }
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
