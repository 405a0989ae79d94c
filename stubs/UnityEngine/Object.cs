// Stand-in for Unity's UnityEngine.Object, GameObject and components: not the engine, only the
// members the scripts, the replacements, the start and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Instantiate casts the original to GameObject, so passing a component throws
	/// InvalidCastException in this stub, while Unity also clones a component along with its
	/// GameObject.
	/// </summary>
	public class Object
	{
		public string name;
		internal bool destroyed;

		internal Object Copy() { return (Object)MemberwiseClone(); }

		// A destroyed object compares equal to null, as in Unity.
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { return a ? ReferenceEquals(a, b) : !b; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object other ? this == other : base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static Object Instantiate(Object original)
		{
			GameObject copy = Engine.Clone((GameObject)original);
			Engine.Awaken(copy);
			return copy;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = Engine.Clone((GameObject)original);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Engine.Awaken(copy);
			return copy;
		}

		// Done at the end of the frame, or of the frame in which the seconds have passed.
		public static void Destroy(Object obj, float t = 0) { Engine.destroys.Add((obj, Time.time + t)); }

		public static void DestroyImmediate(Object obj) { Engine.Remove(obj); }
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			Engine.Walk(gameObject, go => { if (go.activeInHierarchy) foreach (Component c in go.components) if (c is T t) found.Add(t); });
			return found.ToArray();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
		internal bool awoken, started;
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time) { Engine.invokes.Add((this, methodName, Time.time + time)); }

		public void StartCoroutine(string methodName)
		{
			Engine.Routine r = new Engine.Routine { owner = this, body = (IEnumerator)Engine.Call(this, methodName) };
			Engine.Advance(r);
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public Transform transform;
		internal List<Component> components = new List<Component>();
		internal bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.scene.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			if (!was && activeInHierarchy)
				Engine.Awaken(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)AddComponent(typeof(T));
		}

		Component AddComponent(Type type)
		{
			foreach (RequireComponent need in type.GetCustomAttributes<RequireComponent>())
				if (GetComponent(need.type) == null)
					AddComponent(need.type);
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (c is Behaviour b && !Engine.loading && Engine.scene.Contains(this) && activeInHierarchy)
				Engine.Wake(b);
			return c;
		}

		Component GetComponent(Type type) { return components.Find(c => type.IsInstanceOfType(c)); }

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		/// <summary>
		/// Matches only an exact name, unlike Unity, which treats a name containing '/' as a path
		/// through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) { return Engine.scene.Find(go => go.name == name && go.activeInHierarchy); }

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws for an
		/// undefined tag.
		/// </summary>
		public static GameObject FindWithTag(string tag) { return Engine.scene.Find(go => go.tag == tag && go.activeInHierarchy); }

		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public class SerializeField : Attribute { }

	public class MultilineAttribute : Attribute { public MultilineAttribute(int lines) { } }

	public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
