// Stand-in for UnityEngine.GameObject (Unity is not available here): hierarchy, activation, tags and
// components, with Unity's Awake/OnEnable/OnDisable order.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefabAsset;
        bool activeSelfValue = true;
        Scene sceneValue;

        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool active)
        {
            this.name = name;
            activeSelfValue = active;
            isPrefabAsset = Engine.BuildingPrefab;
            sceneValue = isPrefabAsset ? default : SceneManager.GetActiveScene();
            components.Add(new Transform { gameObjectValue = this });
            Engine.Register(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted here, whereas Unity throws when the tag being set is not defined
        /// in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && !isPrefabAsset && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene
        {
            get => transform.parent == null ? sceneValue : transform.root.gameObject.scene;
            internal set => sceneValue = value;
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (was != activeInHierarchy) Engine.HierarchyActivationChanged(this, !was);
        }

        #region Components
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = AddComponentUnawakened(type);
            Engine.ComponentAdded(c);
            return c;
        }
        internal Component AddComponentUnawakened(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform) && transform is RectTransform) return transform;
            if (type == typeof(RectTransform))
            {
                var rt = new RectTransform();
                transform.MoveInto(rt);
                components[0] = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            FillNullSerializedFields(c);
            c.gameObjectValue = this;
            components.Add(c);
            // Only the first type of each RequireComponent is added here; Unity also adds the
            // second and third types the attribute can name.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            return c;
        }

        internal IEnumerable<Component> Live(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c));

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => Live(type).FirstOrDefault();
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public T[] GetComponents<T>() => Live(typeof(T)).Cast<T>().ToArray();

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in transform)
                foreach (var go in child.gameObject.SelfAndDescendants()) yield return go;
        }
        internal IEnumerable<GameObject> SelfAndAncestors()
        {
            for (var t = transform; t != null; t = t.parent) yield return t.gameObject;
        }

        // As in Unity, the object called on is always searched; its inactive children or parents only with includeInactive.
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            SelfAndDescendants().Where(g => includeInactive || g == this || g.activeInHierarchy).SelectMany(g => g.Live(type)).ToArray();
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) =>
            SelfAndAncestors().Where(g => includeInactive || g == this || g.activeInHierarchy).SelectMany(g => g.Live(typeof(T))).Cast<T>().ToArray();
        #endregion

        public static GameObject Find(string name) => Engine.FindGameObject(name);
    }
}
