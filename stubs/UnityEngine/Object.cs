// Engine stand-in (UnityEngine): objects, the hierarchy and components. Plain, but what the game leans
// on really happens: active state, lookups by name and path, Instantiate with references remapped,
// Destroy at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Only three of Unity's HideFlags members exist here, with Unity's values; others such as
	/// HideInHierarchy are absent.
	/// </summary>
	public enum HideFlags { None = 0, HideAndDontSave = 61, DontSave = 52 }

	public class Object
	{
		static int nextId = 1;
		internal int instanceId = nextId++;
		internal static int NewId() { return nextId++; }
		internal bool destroyed;
		string objectName = string.Empty;

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public HideFlags hideFlags;
		public int GetInstanceID() { return instanceId; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : base.Equals(o); }
		public override int GetHashCode() { return instanceId; }

		protected virtual Object CloneObject(Dictionary<Object, Object> map) { return (Object)MemberwiseClone(); }

		public static Object Instantiate(Object original)
		{
			var map = new Dictionary<Object, Object>();
			Object clone;
			if (original is GameObject) clone = ((GameObject)original).CloneTree(null, map);
			else if (original is Component)
			{
				((Component)original).gameObject.CloneTree(null, map);
				clone = map[original];
			}
			else
			{
				clone = original.CloneObject(map);
				clone.instanceId = NewId();
			}
			if (!(original is GameObject) && !(original is Component)) clone.name = original.name + "(Clone)";
			var go = clone is GameObject ? (GameObject)clone : clone is Component ? ((Component)clone).gameObject : null;
			if (go != null)
			{
				go.name = go.name + "(Clone)";
				go.Activate();
			}
			return clone;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = Instantiate(original);
			Transform t = clone is GameObject ? ((GameObject)clone).transform : clone is Component ? ((Component)clone).transform : null;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return clone;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			if (t <= 0) EngineLoop.destroyQueue.Add(obj);
			else EngineLoop.delayedDestroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
		}
		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void DestroyObject(Object obj) { Destroy(obj); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (obj != null) obj.DestroyNow(); }
		/// <summary>
		/// allowDestroyingAssets is ignored here and the object is destroyed either way; Unity
		/// refuses to destroy assets unless that flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }
		internal virtual void DestroyNow() { destroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target is GameObject ? (GameObject)target : target is Component ? ((Component)target).gameObject : null;
			// Unity only accepts a root object, or a component on one, and warns otherwise. This
			// stub instead marks the root of the given object's tree, so passing a child flags its
			// whole tree.
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		// As in Unity, the array is of the asked type, so "as Camera[]" works on it.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = FindAll(type);
			var typed = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(typed);
			return typed;
		}
		static List<Object> FindAll(Type type)
		{
			var found = new List<Object>();
			foreach (var go in GameObject.sceneObjects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (var c in go.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public class GameObject : Object
	{
		internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool isAsset, keepOnLoad;
		bool activeSelfState = true;

		/// <summary>
		/// Unity rejects tags not defined in the project when one is assigned and in CompareTag and
		/// the tag lookups. This stub takes and compares any string, so an undefined tag simply
		/// matches nothing.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			isAsset = EngineLoop.buildingAsset > 0;
			if (!isAsset) sceneObjects.Add(this);
			AddComponentInternal(new Transform());
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfState; } }
		public bool activeInHierarchy
		{
			get { return !destroyed && activeSelfState && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public bool isStatic;

		public void SetActive(bool value)
		{
			if (activeSelfState == value) return;
			bool was = activeInHierarchy;
			activeSelfState = value;
			if (!was && activeInHierarchy) Activate();
			else if (was && !activeInHierarchy) Deactivate();
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform child in transform.children.ToArray()) child.gameObject.SetActiveRecursively(state);
			SetActive(state);
		}

		// Wakes and enables the behaviours of this tree that are now active in the hierarchy.
		internal void Activate()
		{
			if (isAsset || !activeInHierarchy) return;
			foreach (var c in components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb != null && !mb.destroyed) mb.Wake();
			}
			foreach (Transform child in transform.children.ToArray()) child.gameObject.Activate();
		}

		internal void Deactivate()
		{
			if (isAsset) return;
			foreach (Transform child in transform.children.ToArray())
				if (child.gameObject.activeSelf) child.gameObject.Deactivate();
			foreach (var c in components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				EngineLoop.StopCoroutines(mb, null);
				if (mb.enabled && mb.awoken) mb.Call("OnDisable");
			}
		}

		public bool CompareTag(string t) { return tag == t; }

		internal Component AddComponentInternal(Component c)
		{
			c.owner = this;
			components.Add(c);
			return c;
		}

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			EngineLoop.Serialize(c);
			AddComponentInternal(c);
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { rc.m_Type0, rc.m_Type1 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			var mb = c as MonoBehaviour;
			if (mb != null && !isAsset && activeInHierarchy) mb.Wake();
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { return AddComponent(EngineLoop.FindType(className)); }

		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { var t = EngineLoop.FindType(type); return t == null ? null : GetComponent(t); }
		public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var found = new List<Component>();
			CollectInChildren(type, includeInactive, found);
			return found.ToArray();
		}
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !activeInHierarchy) return;
			found.AddRange(GetComponents(type));
			foreach (Transform child in transform.children) child.gameObject.CollectInChildren(type, includeInactive, found);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentsInChildren(typeof(T), includeInactive).FirstOrDefault(); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				var c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var found = new List<T>();
			// includeInactive is ignored: components on inactive parents are always included,
			// where Unity leaves them out unless the flag is true.
			for (Transform t = transform; t != null; t = t.parent) found.AddRange(t.gameObject.GetComponents<T>());
			return found.ToArray();
		}

		// Unity 4 shortcut properties.
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName) { SendMessage(methodName, MonoBehaviour.NoArg, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, MonoBehaviour.NoArg, options); }

		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Broadcast(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, MonoBehaviour.NoArg, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, MonoBehaviour.NoArg, options); }
		bool Broadcast(string methodName, object value)
		{
			if (!activeInHierarchy) return false;
			bool any = Deliver(methodName, value);
			foreach (Transform child in transform.children.ToArray()) any |= child.gameObject.Broadcast(methodName, value);
			return any;
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			for (Transform t = transform; t != null; t = t.parent) any |= t.gameObject.Deliver(methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, MonoBehaviour.NoArg, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, MonoBehaviour.NoArg, options); }

		// Calls the named method (public or not, with no argument or one) on every MonoBehaviour here.
		internal bool Deliver(string methodName, object value)
		{
			bool any = false;
			foreach (var c in components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				any |= mb.Call(methodName, value);
			}
			return any;
		}

		public static GameObject Find(string name)
		{
			if (name.StartsWith("/")) name = name.Substring(1);
			string[] parts = name.Split('/');
			foreach (var go in sceneObjects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--)
				{
					t = t.parent;
					match = t != null && t.name == parts[i];
				}
				if (match) return go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return sceneObjects.Where(g => !g.destroyed && g.activeInHierarchy && g.tag == tag).ToArray();
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshRenderer>();
			// Unity also adds a MeshFilter with the shape's mesh, gives capsules and cylinders a
			// CapsuleCollider, and gives planes and quads a MeshCollider. Here every shape but the
			// sphere gets a BoxCollider, and no mesh is added.
			go.AddComponent(type == PrimitiveType.Sphere ? typeof(SphereCollider) : typeof(BoxCollider));
			return go;
		}

		// Copies this tree; references inside the tree are pointed at the copies.
		internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
		{
			var clone = (GameObject)MemberwiseClone();
			clone.instanceId = NewId();
			clone.components = new List<Component>();
			clone.isAsset = EngineLoop.buildingAsset > 0;
			clone.keepOnLoad = false;
			if (!clone.isAsset) sceneObjects.Add(clone);
			map[this] = clone;
			foreach (var c in components)
			{
				if (c.destroyed) continue;
				var cc = c.CloneComponent();
				clone.AddComponentInternal(cc);
				map[c] = cc;
			}
			var tr = clone.transform;
			tr.children = new List<Transform>();
			tr.parentTransform = null;
			if (parent != null) tr.SetParent(parent, false);
			foreach (Transform child in transform.children) child.gameObject.CloneTree(tr, map);
			if (parent == null) RemapTree(clone, map);
			return clone;
		}

		static void RemapTree(GameObject go, Dictionary<Object, Object> map)
		{
			foreach (var c in go.components) EngineLoop.Remap(c, map);
			foreach (Transform child in go.transform.children) RemapTree(child.gameObject, map);
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			bool was = activeInHierarchy;
			// As in Unity, the object's own scripts go first, while its children still stand.
			foreach (var c in components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb != null && was && mb.enabled && mb.awoken) mb.Call("OnDisable");
				if (mb != null && mb.awoken) mb.Call("OnDestroy");
				EngineLoop.StopCoroutines(mb, null);
				c.destroyed = true;
			}
			foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
			if (transform.parent != null) transform.parent.children.Remove(transform);
			destroyed = true;
			sceneObjects.Remove(this);
		}
	}

	public class Component : Object
	{
		internal GameObject owner;
		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner == null ? null : owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }

		internal virtual Component CloneComponent() { return (Component)MemberwiseClone(); }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(string type) { return owner.GetComponent(type); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return owner.GetComponents(type); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return owner.GetComponentsInChildren(type); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return owner.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return owner.GetComponentsInParent<T>(includeInactive); }
		public bool CompareTag(string t) { return owner.CompareTag(t); }

		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Collider collider { get { return owner.collider; } }
		public Renderer renderer { get { return owner.renderer; } }
		public AudioSource audio { get { return owner.audio; } }
		public Camera camera { get { return owner.camera; } }
		public Light light { get { return owner.light; } }
		public Animation animation { get { return owner.animation; } }
		public ParticleSystem particleSystem { get { return owner.particleSystem; } }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { owner.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object value) { owner.BroadcastMessage(methodName, value); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { owner.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { owner.BroadcastMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName) { owner.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, object value) { owner.SendMessageUpwards(methodName, value); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { owner.SendMessageUpwards(methodName, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { owner.SendMessageUpwards(methodName, value, options); }

		internal override void DestroyNow()
		{
			if (destroyed || this is Transform) return;
			var mb = this as MonoBehaviour;
			if (mb != null)
			{
				if (mb.enabled && mb.awoken && owner.activeInHierarchy) mb.Call("OnDisable");
				if (mb.awoken) mb.Call("OnDestroy");
				EngineLoop.StopCoroutines(mb, null);
			}
			destroyed = true;
			owner.components.Remove(this);
		}
	}

	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentTransform) return;
			Vector3 pos = position; Quaternion rot = rotation;
			bool was = owner.activeInHierarchy;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = p;
			if (p != null) p.children.Add(this);
			// Only world position and rotation are kept when worldPositionStays is true; Unity
			// also adjusts localScale to keep the world scale as nearly as it can.
			if (worldPositionStays) { position = pos; rotation = rot; }
			if (!was && owner.activeInHierarchy) owner.Activate();
			else if (was && !owner.activeInHierarchy) owner.Deactivate();
		}

		public Transform root { get { Transform t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
		public void DetachChildren() { foreach (var c in children.ToArray()) c.parent = null; }
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentTransform) if (t == p) return true; return false; }
		/// <summary>
		/// A root transform always reports 0 here; Unity gives its index among the scene's root
		/// objects.
		/// </summary>
		public int GetSiblingIndex() { return parentTransform == null ? 0 : parentTransform.children.IndexOf(this); }

		// Finds a direct child by name, or a descendant by a path of names ("a/b/c").
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(position, rotation, lossyScale); } }
		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				Vector3 s = lossyScale;
				Quaternion inv = Quaternion.Inverse(rotation);
				var scale = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z));
				return scale * Matrix4x4.TRS(inv * -position, inv, Vector3.one);
			}
		}
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, l = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : l.x / s.x, s.y == 0 ? 0 : l.y / s.y, s.z == 0 ? 0 : l.z / s.z);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void Translate(Vector3 d) { Translate(d, Space.Self); }
		public void Translate(Vector3 d, Space space) { position += space == Space.Self ? rotation * d : d; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
		public void Rotate(Vector3 euler, Space space)
		{
			Quaternion q = Quaternion.Euler(euler);
			if (space == Space.Self) localRotation = localRotation * q; else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 axis, float angle) { rotation = rotation * Quaternion.AngleAxis(angle, axis); }
		public void RotateAround(Vector3 axis, float angle) { Rotate(axis, angle); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Vector3 target) { LookAt(target, Vector3.up); }
		/// <summary>
		/// The up vector has no effect here, because LookRotation in this stub ignores it; in Unity
		/// the roll follows up.
		/// </summary>
		public void LookAt(Vector3 target, Vector3 up) { Vector3 d = target - position; if (d.sqrMagnitude > 1e-9f) rotation = Quaternion.LookRotation(d, up); }
		public void LookAt(Transform target) { LookAt(target.position); }
	}

	public class Behaviour : Component
	{
		bool enabledState = true;
		public bool enabled
		{
			get { return enabledState; }
			set
			{
				if (enabledState == value) return;
				enabledState = value;
				var mb = this as MonoBehaviour;
				if (mb == null || owner == null || !owner.activeInHierarchy) return;
				if (!mb.awoken) { if (value) mb.Wake(); }
				else mb.Call(value ? "OnEnable" : "OnDisable");
			}
		}
		public bool isActiveAndEnabled { get { return enabledState && owner.activeInHierarchy; } }
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// Only the constructor runs here; Unity's CreateInstance also sends the new object its
		/// Awake and OnEnable messages.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
