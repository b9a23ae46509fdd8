// Stand-in for UnityEngine.Object (Unity is not available here): null semantics of destroyed objects,
// Destroy at the end of the frame, DontDestroyOnLoad, Instantiate (clones a hierarchy and remaps its
// references; the copy's components then live as added ones: Awake/OnEnable, Start, Update ...) and FindObjectOfType(s).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId = 1;
        readonly int instanceId = nextInstanceId++;
        internal bool destroyed;
        string objectName;

        public virtual string name { get => objectName ?? ""; set => objectName = value; }
        public int GetInstanceID() => instanceId;
        public override string ToString() => $"{name} ({GetType().FullName})";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => instanceId;

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        #region Destroy
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f) Engine.DestroyAt(obj, Time.time + t);
            else Engine.DestroyAtEndOfFrame(obj);
        }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // This stub moves the whole hierarchy, through its root, even when target is a child
            // object, unlike Unity, which only works on root objects and logs a warning for any
            // other.
            go.transform.root.gameObject.scene = Engine.DontDestroyScene;
        }
        internal virtual void OnDestroyInternal() => destroyed = true;
        #endregion

        #region Find
        public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
        public static Object FindObjectOfType(Type type, bool includeInactive) => Engine.FindObjects(type, includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Engine.FindObjects(typeof(T), includeInactive).Cast<T>().ToArray();
        #endregion

        #region Instantiate
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, position, rotation);

        static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)CreateLike(so);
                CopySerializedFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            if (original is Material material) return new Material(material) { name = material.name + "(Clone)" };
            // An Object that is not a ScriptableObject, Material, GameObject or Component reaches
            // this cast and throws InvalidCastException in this stub, while Unity's Instantiate
            // copies such objects too.
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone;
            using (Engine.DeferAwake())
            {
                clone = CloneHierarchy(srcGo, map);
                foreach (var pair in map)
                    if (pair.Key is Component src && !(src is Transform))
                        CopySerializedFields(src, pair.Value, map);
                foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)).ToList()) Engine.ComponentAdded(c);
                clone.name = srcGo.name + "(Clone)";
                var t = clone.transform;
                if (parent != null) t.SetParent(parent, false);
                if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            }
            return original is GameObject ? clone : map[original];
        }

        static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.activeSelf) { tag = src.tag, layer = src.layer };
            map[src] = go;
            if (src.transform is RectTransform srt) ((RectTransform)go.AddComponentUnawakened(typeof(RectTransform))).CopyRectFrom(srt);
            var st = src.transform; var t = go.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            map[st] = t;
            foreach (var c in src.GetComponents<Component>())
            {
                if (c is Transform) continue;
                var copy = go.AddComponentUnawakened(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledSilently(b.enabled);
                map[c] = copy;
            }
            foreach (Transform child in st)
                CloneHierarchy(child.gameObject, map).transform.SetParent(t, false);
            return go;
        }

        static object CreateLike(object o) => Activator.CreateInstance(o.GetType(), true);

        static readonly HashSet<Type> engineTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject) };
        // Unity copies the serialized fields; the stand-ins' own components copy all their state.
        static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsLiteral && !engineTypes.Contains(f.DeclaringType)
            && (f.DeclaringType.Assembly == typeof(Object).Assembly
                || !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null || f.GetCustomAttribute<SerializeReference>() != null));

        /// <summary>Unity never leaves a serialized list, array or [Serializable] class null: a new component's are empty (nested ones too, a few levels deep).</summary>
        internal static void FillNullSerializedFields(object target, int depth = 0)
        {
            // Filling stops after eight levels of nesting in this stub, while Unity's serializer
            // goes down to ten.
            if (depth > 7) return;
            for (var type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A null string field is left null here, unlike Unity, where a serialized
                    // string field of a new component reads as an empty string.
                    if (!IsSerialized(f) || f.DeclaringType.Assembly == typeof(Object).Assembly || f.GetValue(target) != null) continue;
                    Type ft = f.FieldType;
                    if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
                    else if (ft.IsClass && !ft.IsAbstract && !ft.IsGenericType && ft.IsSerializable && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft)
                        && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    {
                        object value = Activator.CreateInstance(ft, true);
                        f.SetValue(target, value);
                        FillNullSerializedFields(value, depth + 1);
                    }
                }
        }

        static void CopySerializedFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (var type = src.GetType(); type != null && type != typeof(object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Delegate d when d.Target is Object t && map.TryGetValue(t, out var mt):   // a listener wired to the copied object calls the copy, as Unity's persistent calls do
                    return Delegate.CreateDelegate(d.GetType(), mt, d.Method);
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(CopyValue(arr.GetValue(i), map), i);
                    return arr;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)CreateLike(l);
                    foreach (var item in l) list.Add(CopyValue(item, map));
                    return list;
            }
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || type.IsGenericType || typeof(Delegate).IsAssignableFrom(type) || !type.IsSerializable) return v;
            var copy = type.IsValueType ? v : CreateLike(v);
            if (type.IsValueType) copy = System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(v);
            CopySerializedFields(v, copy, map);
            return copy;
        }
        #endregion
    }
}
