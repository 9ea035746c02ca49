// Stand-in for Unity's GameObject (not the engine): components, hierarchy through Transform, tags, layers, active state
// with Awake/OnEnable/OnDisable/OnDestroy, Find by name or tag, SendMessage/BroadcastMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool isAsset;
        internal SceneData sceneData;
        Transform transformField;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneData = SceneManager.buildingScene ?? SceneManager.activeSceneData;
            all.Add(this);
            using (new AwakeSuspension())
            {
                transformField = (Transform)AddComponentCore(typeof(Transform));
                foreach (Type t in components) AddComponent(t);
            }
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return transformField; } }
        /// <summary>
        /// This stub keeps any int as the layer; Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public Scene scene { get { return new Scene(sceneData); } }
        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset) return false;
                for (Transform t = transform; t != null; t = t.parentField)
                {
                    if (!t.gameObject.activeSelfField) return false;
                }
                return true;
            }
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool before = activeInHierarchy;
            activeSelfField = value;
            bool after = activeInHierarchy;
            if (!before && after) Lifecycle.Activate(this);
            else if (before && !after) Lifecycle.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return transform;
            Component c = AddComponentCore(componentType);
            Lifecycle.Created(c);
            return c;
        }

        Component AddComponentCore(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectField = this;
            c.name = name;
            if (c is RectTransform rt && transformField != null)
            {
                rt.TakeOver(transformField);
                components[components.IndexOf(transformField)] = rt;
                transformField.destroyed = true;
                transformField = rt;
                return rt;
            }
            components.Add(c);
            Serialization.InitNulls(c);
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            if (!components.Contains(c)) return;
            Lifecycle.DestroyComponent(c);
            components.Remove(c);
            c.destroyed = true;
        }

        internal void DestroyTree()
        {
            if (destroyed) return;
            if (activeInHierarchy) Lifecycle.Deactivate(this);
            DestroySubtree();
            Transform p = transform.parentField;
            if (p != null) p.children.Remove(transform);
            transform.parentField = null;
        }

        void DestroySubtree()
        {
            foreach (Component c in components.ToArray()) Lifecycle.DestroyComponent(c, false);
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroySubtree();
            foreach (Component c in components) c.destroyed = true;
            destroyed = true;
            all.Remove(this);
        }

        internal void MoveToScene(SceneData scene)
        {
            sceneData = scene;
            foreach (Transform child in transform.children) child.gameObject.MoveToScene(scene);
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return SelfAndDescendants(includeInactive).SelectMany(g => g.components.OfType<T>()).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return SelfAndDescendants(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentField)
            {
                if (!t.gameObject.activeInHierarchy && !isAsset) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !isAsset) yield break;
            yield return this;
            foreach (Transform child in transform.children.ToArray())
            {
                foreach (GameObject g in child.gameObject.SelfAndDescendants(includeInactive)) yield return g;
            }
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
            {
                received |= Messages.Send(mb, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }

        /// <summary>
        /// The options argument is ignored in this stub, so no error is logged when nothing
        /// receives the message; Unity logs one when RequireReceiver is given, which is the default
        /// here too.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            foreach (GameObject g in SelfAndDescendants(false).ToArray())
            {
                g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            }
        }

        static IEnumerable<GameObject> SceneObjects()
        {
            return all.ToArray().Where(g => g.activeInHierarchy);
        }

        /// <summary>Finds an active GameObject by name, or by a path such as "Parent/Child" ("/Root/Child" from a root).</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                bool fromRoot = name.StartsWith("/");
                string[] parts = name.TrimStart('/').Split('/');
                foreach (GameObject g in SceneObjects())
                {
                    if (g.name != parts[0] || (fromRoot && g.transform.parentField != null)) continue;
                    Transform t = g.transform.Find(string.Join("/", parts.Skip(1)));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return SceneObjects().FirstOrDefault(g => g.name == name);
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        /// <summary>
        /// In this stub, a tag that is not defined gives an empty array here, and null from
        /// FindGameObjectWithTag; Unity throws a UnityException for a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { return SceneObjects().Where(g => g.tag == tag).ToArray(); }
    }
}
