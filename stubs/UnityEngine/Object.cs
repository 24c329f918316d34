// Stand-in for the Unity engine (not the engine): objects, components and transforms, with only
// the members that the game's scripts call. Host.cs runs them.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable 660, 661
	public class Object
	{
		public virtual string name { get; set; }
		internal bool destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool aGone = a is null || a.destroyed, bGone = b is null || b.destroyed;
			return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static implicit operator bool(Object o) => o != null;

		public static GameObject Instantiate(GameObject original)
		{
			var map = new Dictionary<Object, Object>();
			GameObject clone = Clone(original, map);
			clone.name = original.name + "(Clone)";
			// Fields that point into the original's hierarchy point into the clone's, as the engine does.
			foreach (Object copy in map.Values)
				if (copy is Component)
					for (var type = copy.GetType(); type != typeof(Object); type = type.BaseType)
						foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (field.GetValue(copy) is Object target && map.TryGetValue(target, out Object mapped))
								field.SetValue(copy, mapped);
			Host.Log.Add("spawn " + clone.name);
			return clone;
		}

		public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays)
		{
			GameObject clone = Instantiate(original);
			clone.transform.SetParent(parent, worldPositionStays);
			return clone;
		}

		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			GameObject clone = Instantiate(original);
			clone.transform.SetPositionAndRotation(position, rotation);
			return clone;
		}

		static GameObject Clone(GameObject original, Dictionary<Object, Object> map)
		{
			var clone = new GameObject(original.name) { layer = original.layer };
			map[original] = clone;
			map[original.transform] = clone.transform;
			clone.transform.localPosition = original.transform.localPosition;
			clone.transform.localRotation = original.transform.localRotation;
			clone.transform.localScale = original.transform.localScale;
			foreach (Component component in original.components)
			{
				if (component is Transform) continue;
				// MemberwiseClone copies every field, private and unserialized ones included,
				// whereas Unity builds the copy from serialized fields only and leaves the rest at
				// their initial values.
				var copy = (Component)component.MemberwiseClone();
				copy.gameObject = clone;
				copy.started = false;
				clone.components.Add(copy);
				map[component] = copy;
			}
			foreach (Transform child in original.transform.children)
				Clone(child.gameObject, map).transform.SetParent(clone.transform, false);
			return clone;
		}

		public static void Destroy(Object obj, float t = 0f)
		{
			Host.doomed.Add((obj, Time.time + t));
		}
	}
#pragma warning restore 660, 661

	public class GameObject : Object
	{
		public int layer;
		public Transform transform;
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Host.objects.Add(this);
		}

		/// <summary>
		/// Unlike Unity's GameObject.Find, this matches the whole string as one name, never as a
		/// hierarchy path, and checks no active flag.
		/// </summary>
		public static GameObject Find(string name) => Host.objects.Find(o => o.name == name && !o.destroyed);

		public T AddComponent<T>() where T : Component, new()
		{
			// Unity calls Awake inside AddComponent; this stub builds the component with its
			// constructor and sends no message here.
			var component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() => (T)(object)components.Find(c => c is T && !c.destroyed);

		public T[] GetComponents<T>() => components.FindAll(c => c is T && !c.destroyed).ConvertAll(c => (T)(object)c).ToArray();

		public T GetComponentInChildren<T>()
		{
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : default;
		}

		public T[] GetComponentsInChildren<T>()
		{
			var found = new List<T>(GetComponents<T>());
			foreach (Transform child in transform.children)
				found.AddRange(child.gameObject.GetComponentsInChildren<T>());
			return found.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal bool started;

		public override string name { get => gameObject.name; set => gameObject.name = value; }
		/// <summary>Throws once the component is destroyed, as the engine's missing reference does.</summary>
		public Transform transform => destroyed ? throw new System.InvalidOperationException(GetType().Name + " has been destroyed") : gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
	}

	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour { }

	/// <summary>Position, rotation and scale relative to the parent; a negative x scale mirrors the children.</summary>
	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent => parentTransform;

		public Vector3 position
		{
			get => TransformPoint(Vector3.zero);
			set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}

		public Vector3 up => rotation * Vector3.up;

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 local = localRotation * Vector3.Scale(localScale, point) + localPosition;
			return parent == null ? local : parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 local = Quaternion.Inverse(localRotation) * ((parent == null ? point : parent.InverseTransformPoint(point)) - localPosition);
			return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
		}

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			parent?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
			if (worldPositionStays) SetPositionAndRotation(worldPosition, worldRotation);
		}

		/// <summary>
		/// Only direct children whose name matches exactly are found; Unity's Transform.Find also
		/// follows a path separated by slashes.
		/// </summary>
		public Transform Find(string childName) => children.Find(c => c.gameObject.name == childName);

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			SetPositionAndRotation(point + turn * (position - point), turn * rotation);
		}

		public void SetPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
		{
			position = newPosition;
			rotation = newRotation;
		}
	}
}
