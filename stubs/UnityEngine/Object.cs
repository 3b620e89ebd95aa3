// Plain stand-in for Unity's engine API (Unity is the host and is not part of this project): only the members this project calls.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

// The editor stand-in registers assets, switches scenes and builds bundles through the internals below.
[assembly: InternalsVisibleTo("UnityEditor")]

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. All state is held in private fields, so reflecting a script's
    /// fields never reaches anything declared here. A destroyed object compares equal to null.
    /// </summary>
    public class Object
    {
        private static readonly object registryLock = new object();
        // Live (not destroyed) objects by creation number, so FindObjectsOfType keeps creation order.
        private static readonly SortedDictionary<long, Object> live = new SortedDictionary<long, Object>();
        private static long lastSerial;

        private long serial;
        private string objectName = "";
        private bool destroyed;
        // Project path of the asset this object is registered in (AssetDatabase), null otherwise.
        private string assetPath;

        public Object()
        {
            Register();
        }

        public string name
        {
            get
            {
                GameObject owner = OwnerOf(this);
                return (object)owner != null && !ReferenceEquals(owner, this) ? owner.name : objectName;
            }
            set
            {
                GameObject owner = OwnerOf(this);
                if ((object)owner != null && !ReferenceEquals(owner, this))
                    owner.name = value;
                else
                    objectName = value ?? "";
            }
        }

        internal long Serial
        {
            get { return serial; }
        }

        internal bool IsDestroyed
        {
            get { return destroyed; }
        }

        internal string AssetPath
        {
            get { return assetPath; }
            set { assetPath = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object exists)
        {
            return exists != null;
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
                return false;
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return serial.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", name, GetType().FullName);
        }

        /// <summary>
        /// There is no frame loop, so Destroy acts at once, like DestroyImmediate.
        /// </summary>
        public static void Destroy(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        /// <summary>
        /// Assets (objects registered with the AssetDatabase, prefab parts included) are only
        /// destroyed when allowDestroyingAssets is true; otherwise an error is logged, as Unity does.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (obj == null)
                return;

            if (!allowDestroyingAssets && IsPersistent(obj))
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss (" + obj.name + "). Use DestroyImmediate(obj, true) to remove an asset.");
                return;
            }

            obj.DestroyNow();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = OwnerOf(target);
            if (go == null)
                return;

            if ((object)go.transform.ParentRaw != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }

            go.MoveToScene(SceneManagement.SceneManager.DontDestroyData);
        }

        /// <summary>
        /// A GameObject (or a Component's GameObject) is copied with its whole hierarchy: new
        /// components of the same types whose fields are copied member-wise, with references to
        /// objects inside the copied hierarchy pointing to their copies. The copy joins the active
        /// scene. Any other object is a member-wise clone.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");

            GameObject source = OwnerOf(original);
            if ((object)source == null)
                return (T)original.CloneObject();

            var map = new Dictionary<long, Object>();
            GameObject copy = source.CloneHierarchy(null, map);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;

            foreach (Object made in map.Values)
            {
                Component component = made as Component;
                if ((object)component != null)
                    Component.RemapFields(component, map);
            }

            copy.WakeHierarchy();
            return (T)map[original.serial];
        }

        /// <summary>
        /// Live objects of the type. GameObjects and components count only when active in a loaded
        /// scene (the active one or the DontDestroyOnLoad one); assets are never returned.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<Object> all;
            lock (registryLock)
                all = new List<Object>(live.Values);

            var found = new List<T>();
            foreach (Object obj in all)
            {
                T match = obj as T;
                if ((object)match == null || obj.destroyed)
                    continue;

                GameObject go = OwnerOf(obj);
                if ((object)go != null)
                {
                    if (!go.activeInHierarchy || !go.IsInLoadedScene)
                        continue;
                }
                else if (IsPersistent(obj))
                {
                    continue;
                }

                found.Add(match);
            }
            return found.ToArray();
        }

        internal static GameObject OwnerOf(Object obj)
        {
            GameObject go = obj as GameObject;
            if ((object)go != null)
                return go;
            Component component = obj as Component;
            return (object)component != null ? component.Owner : null;
        }

        /// <summary>
        /// True for registered assets and for every part (child, component) of a registered
        /// GameObject.
        /// </summary>
        internal static bool IsPersistent(Object obj)
        {
            if (obj.assetPath != null)
                return true;
            GameObject go = OwnerOf(obj);
            return (object)go != null && ((Object)go.Root).assetPath != null;
        }

        internal static void RemoveReference<T>(List<T> list, T item) where T : class
        {
            int index = list.FindIndex(x => ReferenceEquals(x, item));
            if (index >= 0)
                list.RemoveAt(index);
        }

        internal virtual void DestroyNow()
        {
            MarkDestroyed();
        }

        internal void MarkDestroyed()
        {
            if (destroyed)
                return;

            destroyed = true;
            lock (registryLock)
                live.Remove(serial);

            if (assetPath != null)
            {
                AssetRegistry.Forget(this);
                assetPath = null;
            }
        }

        private Object CloneObject()
        {
            Object copy = (Object)MemberwiseClone();
            copy.destroyed = false;
            copy.assetPath = null;
            copy.objectName = objectName + "(Clone)";
            copy.Register();
            return copy;
        }

        private void Register()
        {
            lock (registryLock)
            {
                serial = ++lastSerial;
                live.Add(serial, this);
            }
        }
    }

    /// <summary>
    /// A data object outside any scene.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        /// <summary>
        /// Works with non-public constructors. Returns null (with an error) for a type that is not
        /// a concrete ScriptableObject.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || type.IsAbstract || type.ContainsGenericParameters || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("Instance of " + type + " couldn't be created: it is not a concrete ScriptableObject type.");
                return null;
            }
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
    }
}
