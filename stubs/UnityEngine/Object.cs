// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		internal virtual bool alive => !destroyed;

		public static implicit operator bool(Object o) => !(o is null) && o.alive;
		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || !a.alive, bn = b is null || !b.alive;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && !alive;
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

		public static void Destroy(Object obj)
		{
			if (obj) Engine.destroyQueue.Add(obj);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			// Unlike Unity, CopyFields below copies field values by reference, so a public or
			// [SerializeField] array, list or plain class is shared between original and clone.
			// Unity deep-copies serialized collections and serializable classes. CopyFields also
			// copies public fields marked [NonSerialized], and public fields of types Unity cannot
			// serialize, which Unity's Instantiate leaves at their defaults.
			GameObject go = original as GameObject ?? (original as Component).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = Copy(go, map);
			copy.name = go.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
			copy.Activate();
			return (T)map[original];
		}

		static GameObject Copy(GameObject go, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(go.name) { tag = go.tag, layer = go.layer };
			copy.activeSelf = go.activeSelf;
			map[go] = copy;
			foreach (Component c in go.components)
			{
				Component cc = c is Transform ? copy.transform : copy.Add(c.GetType(), false);
				if (c is RectTransform && !(cc is RectTransform)) cc = copy.MakeRect();
				map[c] = cc;
			}
			copy.transform.localPosition = go.transform.localPosition;
			copy.transform.localRotation = go.transform.localRotation;
			copy.transform.localScale = go.transform.localScale;
			foreach (Transform child in go.transform.children)
				Copy(child.gameObject, map).transform.SetParent(copy.transform, false);
			return copy;
		}

		// Public and [SerializeField] fields are copied, as Unity serializes them; events stay each copy's own.
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Transform) return;
			for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
					object v = f.GetValue(from);
					if (v is Object o && map.TryGetValue(o, out Object mapped)) v = mapped;
					f.SetValue(to, v);
				}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in Engine.objects.ToList())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is T t) return t;
			return null;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		/// <summary>
		/// A plain field, so any string is accepted as a tag. In Unity, setting a tag that is not
		/// defined in the project throws.
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		public bool activeSelf { get; internal set; } = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			components.Add(new Transform { gameObject = this });
			Engine.objects.Add(this);
		}

		public GameObject gameObject => this;
		public Transform transform => (Transform)components[0];
		public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public T AddComponent<T>() where T : Component => (T)Add(typeof(T), true);
		public Component AddComponent(Type componentType) => Add(componentType, true);

		internal Component Add(Type type, bool wake)
		{
			if (type.Namespace == "UnityEngine.UI" || type == typeof(CanvasGroup)) MakeRect();
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (wake && activeInHierarchy) c.Wake();
			return c;
		}

		internal RectTransform MakeRect()
		{
			if (transform is RectTransform r) return r;
			Transform old = transform;
			r = new RectTransform { gameObject = this, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
			r.children.AddRange(old.children);
			foreach (Transform ch in r.children) ch.parentField = r;
			components[0] = r;
			if (old.parent != null)
			{
				r.parentField = old.parent;
				old.parent.children[old.parent.children.IndexOf(old)] = r;
			}
			return r;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

		public T[] GetComponentsInChildren<T>()
		{
			var list = new List<T>();
			Collect(this, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> list)
		{
			if (!go.activeInHierarchy) return;
			list.AddRange(go.components.OfType<T>());
			foreach (Transform c in go.transform.children) Collect(c.gameObject, list);
		}

		public void SetActive(bool value)
		{
			if (activeSelf == value) return;
			bool was = activeInHierarchy;
			activeSelf = value;
			if (was && !activeInHierarchy) Deactivate();
			else if (!was && activeInHierarchy) Activate();
		}

		internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.ToList().SelectMany(c => c.gameObject.Tree()));

		internal void Activate()
		{
			if (!activeInHierarchy) return;
			foreach (GameObject go in Tree().Where(g => g.activeInHierarchy).ToList())
				foreach (Component c in go.components.ToList()) c.Wake();
		}

		internal void Deactivate()
		{
			foreach (GameObject go in Tree().ToList())
				foreach (Behaviour b in go.components.OfType<Behaviour>().ToList()) b.Sleep();
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.Trim('/').Split('/');
			var live = Engine.objects.Where(g => g.activeInHierarchy).ToList();
			if (parts.Length == 1) return live.FirstOrDefault(g => g.name == name);
			foreach (GameObject root in live.Where(g => g.transform.parent == null && g.name == parts[0]))
			{
				Transform t = root.transform;
				for (int i = 1; t != null && i < parts.Length; i++)
					t = t.children.FirstOrDefault(c => c.gameObject.activeInHierarchy && c.name == parts[i]);
				if (t != null) return t.gameObject;
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws a
		/// UnityException for an undefined tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		internal override bool alive => !destroyed && gameObject != null && !gameObject.destroyed;
		internal bool awake;

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

		internal virtual void Wake() { awake = true; }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool enabledField = true;
		internal bool live, started;

		public bool enabled
		{
			get => enabledField;
			set
			{
				if (enabledField == value) return;
				enabledField = value;
				if (!awake || !gameObject.activeInHierarchy) return;
				if (value) { live = true; Engine.Send(this, "OnEnable"); }
				else { live = false; Engine.Send(this, "OnDisable"); }
			}
		}

		internal override void Wake()
		{
			if (!awake) { awake = true; Engine.Send(this, "Awake"); }
			if (enabledField && !live && gameObject.activeInHierarchy) { live = true; Engine.Send(this, "OnEnable"); }
		}

		internal void Sleep()
		{
			Engine.coroutines.RemoveAll(c => c.owner == this);
			if (live) { live = false; Engine.Send(this, "OnDisable"); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { owner = this, routine = routine };
			Engine.coroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopCoroutine(IEnumerator routine) => Engine.coroutines.RemoveAll(c => c.owner == this && c.routine == routine && c.Stop());
		public void StopCoroutine(Coroutine routine) => Engine.coroutines.RemoveAll(c => c == routine && c.Stop());
		public void StopAllCoroutines() => Engine.coroutines.RemoveAll(c => c.owner == this && c.Stop());
	}

	public class YieldInstruction { }
	public class WaitForEndOfFrame : YieldInstruction { }
	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waiting;
		internal float resumeAt;
		internal int stamp, frame;
		internal bool done;

		internal bool Stop() { done = true; return true; }

		// Runs the routine to its next yield and notes what it waits for.
		internal void Step()
		{
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception e) { Engine.Fail(e); more = false; }
			if (!more || done) { done = true; Engine.coroutines.Remove(this); return; }
			waiting = routine.Current;
			stamp = Engine.phase;
			frame = Engine.frameCount;
			if (waiting is WaitForSeconds w) resumeAt = Time.time + w.seconds;
		}

		internal bool Ready(bool endOfFrame)
		{
			if (stamp >= Engine.phase) return false;
			if (waiting is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (waiting is WaitForSeconds) return Time.time >= resumeAt;
			if (waiting is Coroutine c) return c.done;
			// A WWW resumes the coroutine on the first frame after the yield, whether or not
			// anything has loaded. Unity holds the coroutine until the download is done.
			if (waiting is WWW) return Engine.frameCount > frame;
			return true;
		}
	}

	public enum Space { World, Self }

	public class Transform : Component
	{
		internal Transform parentField;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get => parentField; set => SetParent(value, true); }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		/// <summary>
		/// Matches only a direct child's exact name. Unity's Transform.Find also takes a
		/// slash-separated path such as "a/b" to reach deeper children.
		/// </summary>
		public Transform Find(string name) => children.Find(c => c.name == name);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			bool was = gameObject.activeInHierarchy;
			parentField?.children.Remove(this);
			parentField = p;
			p?.children.Add(this);
			if (worldPositionStays) { position = pos; rotation = rot; }
			if (was && !gameObject.activeInHierarchy) gameObject.Deactivate();
			else if (!was) gameObject.Activate();
		}

		public Vector3 position
		{
			// The parent's scale takes no part here or in the setter: world position is the
			// parent's position plus its rotation applied to localPosition. Unity also scales
			// localPosition by the parent's lossyScale, so under a scaled parent the two differ.
			get => parentField == null ? localPosition : parentField.position + parentField.rotation * localPosition;
			set => localPosition = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * (value - parentField.position);
		}

		public Quaternion rotation
		{
			get => parentField == null ? localRotation : parentField.rotation * localRotation;
			set => localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 forward => rotation * Vector3.forward;

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.Euler(eulers);
			else rotation = Quaternion.Euler(eulers) * rotation;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}
}
