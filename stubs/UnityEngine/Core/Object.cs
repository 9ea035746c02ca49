// Stand-in for Unity's Object (not the engine): names, instance ids, Unity's null rules for destroyed objects,
// Destroy/DestroyImmediate, Instantiate (a clone of a GameObject tree with its serialized fields), Find*OfType, DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
    }

    public class Object
    {
        static int nextInstanceId = 1;
        readonly int instanceId = nextInstanceId++;
        internal bool destroyed;

        string objectName = "";

        /// <summary>A component shares its GameObject's name.</summary>
        public string name
        {
            get { return this is Component c && !ReferenceEquals(c.gameObjectField, null) ? c.gameObjectField.name : objectName; }
            set { if (this is Component c && !ReferenceEquals(c.gameObjectField, null)) c.gameObjectField.name = value; else objectName = value; }
        }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        /// <summary>Destroys at the end of the frame (or after t seconds), as Unity does.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            UnityHost.destroyQueue.Add((obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            // Passing a Transform destroys its whole GameObject tree in this stub, and
            // allowDestroyingAssets is ignored, unlike Unity, which refuses to destroy a Transform
            // component and won't destroy an asset unless that flag is true.
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Transform t) t.gameObject.DestroyTree();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.dontDestroyScene);
        }

        /// <summary>Every live (not destroyed) object of type T: GameObjects of the scenes and their components, assets left out.</summary>
        internal static IEnumerable<T> AllLive<T>() where T : class
        {
            foreach (GameObject go in GameObject.all.ToArray())
            {
                if (go.destroyed || go.isAsset) continue;
                if (go is T g) yield return g;
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.destroyed && c is T tc) yield return tc;
                }
            }
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return AllLive<T>().Where(IsActiveInScene).ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return AllLive<Object>().Where(o => type.IsInstanceOfType(o) && IsActiveInScene(o)).ToArray();
        }

        static bool IsActiveInScene(Object o)
        {
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            return go == null || go.activeInHierarchy;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Clone(original, parent, instantiateInWorldSpace, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, false, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, position, rotation);
        }

        public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, position, rotation); }

        static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                Serialization.CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            if (!(original is GameObject) && !(original is Component)) throw new ArgumentException("Cannot instantiate " + original);
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone;
            using (new AwakeSuspension())
            {
                clone = CloneTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                {
                    if (pair.Key is Component from && !(from is Transform)) Serialization.CopyFields(from, pair.Value, map);
                }
                clone.name = source.name + "(Clone)";
                Transform t = clone.transform, st = source.transform;
                if (parent != null)
                {
                    t.SetParent(parent, false);
                    if (worldSpace) { t.position = st.position; t.rotation = st.rotation; }
                }
                if (position.HasValue) t.position = position.Value;
                if (rotation.HasValue) t.rotation = rotation.Value;
            }
            return original is GameObject ? clone : map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            map[source] = go;
            go.layer = source.layer;
            go.tag = source.tag;
            go.activeSelfField = source.activeSelfField;
            Transform st = source.transform;
            // Only anchoredPosition and sizeDelta of a RectTransform are copied here, so the
            // clone's anchorMin, anchorMax and pivot stay at their 0.5 defaults, unlike Unity,
            // whose clone gets every RectTransform property of the original.
            if (st is RectTransform srt)
            {
                RectTransform rt = go.AddComponent<RectTransform>();
                rt.anchoredPosition = srt.anchoredPosition;
                rt.sizeDelta = srt.sizeDelta;
            }
            go.transform.localPosition = st.localPosition;
            go.transform.localRotation = st.localRotation;
            go.transform.localScale = st.localScale;
            map[st] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                map[c] = go.AddComponent(c.GetType());
            }
            foreach (Transform child in st.children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }
    }
}
