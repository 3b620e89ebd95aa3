// Plain stand-in for Unity's engine API (Unity is the host and is not part of this project): only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Holds its components (the Transform first) and belongs to one scene through its root.
    /// </summary>
    public sealed class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        private readonly Transform transformComponent;
        private bool active = true;
        // Scene holding this object while it is a root; null for assets and for child objects.
        private SceneData scene;

        public GameObject() : this("New Game Object")
        {
        }

        /// <summary>
        /// The new object is a root of the active scene.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            transformComponent = new Transform();
            Attach(transformComponent);
            MoveToScene(SceneManager.ActiveData);
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformComponent; (object)t != null; t = t.ParentRaw)
                {
                    if (!t.Owner.active)
                        return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            active = value;
            if (value)
                WakeHierarchy();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// While playing, Awake runs at once when this object is active in the hierarchy (otherwise
        /// when it becomes active).
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            if (componentType == null || componentType.IsAbstract || componentType.ContainsGenericParameters || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }

            if (componentType == typeof(Transform))
            {
                Debug.LogError("Can't add a Transform to '" + name + "': it already has one.");
                return null;
            }

            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);

            MonoBehaviour behaviour = component as MonoBehaviour;
            if ((object)behaviour != null && activeInHierarchy)
                behaviour.Wake();
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T)
                    return (T)(object)component;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component component in components)
            {
                if (component is T)
                    found.Add((T)(object)component);
            }
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        /// <summary>
        /// This object and its descendants, depth first. Without includeInactive, objects that are
        /// not active in the hierarchy (and so their children) are skipped.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (type.IsInstanceOfType(component))
                    return component;
            }
            return null;
        }

        internal GameObject Root
        {
            get
            {
                Transform t = transformComponent;
                while ((object)t.ParentRaw != null)
                    t = t.ParentRaw;
                return t.Owner;
            }
        }

        internal SceneData Scene
        {
            get { return Root.scene; }
        }

        internal bool IsInLoadedScene
        {
            get
            {
                SceneData home = Scene;
                return home != null && (home == SceneManager.ActiveData || home == SceneManager.DontDestroyData);
            }
        }

        /// <summary>
        /// Moves this root object to another scene's roots (null: no scene, as for an asset).
        /// </summary>
        internal void MoveToScene(SceneData target)
        {
            if (scene != null)
                RemoveReference(scene.Roots, this);
            scene = target;
            if (target != null)
                target.Roots.Add(this);
        }

        /// <summary>
        /// Takes this object out of its parent or its scene; it is then a root with no scene.
        /// </summary>
        internal void DetachFromScene()
        {
            Transform parent = transformComponent.ParentRaw;
            if ((object)parent != null)
            {
                RemoveReference(parent.Children, transformComponent);
                transformComponent.ParentRaw = null;
            }
            MoveToScene(null);
        }

        internal void Reparent(Transform newParent)
        {
            Transform self = transformComponent;
            if (ReferenceEquals(self.ParentRaw, newParent))
                return;

            for (Transform t = newParent; (object)t != null; t = t.ParentRaw)
            {
                if (ReferenceEquals(t, self))
                {
                    Debug.LogError("A transform can't be parented to itself or to one of its children (" + name + ").");
                    return;
                }
            }

            SceneData home = Scene;
            DetachFromScene();
            if (newParent != null)
            {
                self.ParentRaw = newParent;
                newParent.Children.Add(self);
            }
            else
            {
                MoveToScene(home);
            }
            WakeHierarchy();
        }

        /// <summary>
        /// While playing, runs Awake on every behaviour of this hierarchy that is active and has
        /// not woken yet.
        /// </summary>
        internal void WakeHierarchy()
        {
            if (!Application.isPlaying || !activeInHierarchy)
                return;
            foreach (MonoBehaviour behaviour in GetComponentsInChildren<MonoBehaviour>(false))
                behaviour.Wake();
        }

        internal void RemoveComponent(Component component)
        {
            RemoveReference(components, component);
        }

        internal GameObject CloneHierarchy(Transform parent, Dictionary<long, Object> map)
        {
            var copy = new GameObject(name);
            copy.active = active;
            if ((object)parent != null)
                copy.Reparent(parent);
            copy.transformComponent.position = transformComponent.position;
            copy.transformComponent.rotation = transformComponent.rotation;
            map[Serial] = copy;
            map[transformComponent.Serial] = copy.transformComponent;

            for (int i = 1; i < components.Count; i++)
            {
                Component original = components[i];
                var component = (Component)Activator.CreateInstance(original.GetType(), true);
                Component.CopyFields(original, component);
                copy.Attach(component);
                map[original.Serial] = component;
            }

            foreach (Transform child in transformComponent.Children.ToArray())
                child.Owner.CloneHierarchy(copy.transformComponent, map);
            return copy;
        }

        internal override void DestroyNow()
        {
            if (IsDestroyed)
                return;

            foreach (Transform child in transformComponent.Children.ToArray())
                child.Owner.DestroyNow();
            for (int i = components.Count - 1; i >= 1; i--)
                components[i].DestroyNow();

            DetachFromScene();
            transformComponent.MarkDestroyed();
            MarkDestroyed();
        }

        private void Attach(Component component)
        {
            component.Owner = this;
            components.Add(component);
        }

        private void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;

            foreach (Component component in components)
            {
                if (component is T)
                    found.Add((T)(object)component);
            }
            foreach (Transform child in transformComponent.Children.ToArray())
                child.Owner.Collect(found, includeInactive);
        }
    }

    public class Component : Object
    {
        private GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return (object)owner != null ? owner.transform : null; }
        }

        public T GetComponent<T>()
        {
            return (object)owner != null ? owner.GetComponent<T>() : default(T);
        }

        public T[] GetComponents<T>()
        {
            return (object)owner != null ? owner.GetComponents<T>() : new T[0];
        }

        internal GameObject Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        internal override void DestroyNow()
        {
            if (IsDestroyed)
                return;

            if (this is Transform)
            {
                Debug.LogError("Can't destroy the Transform of '" + name + "'; destroy the GameObject instead.");
                return;
            }

            MonoBehaviour behaviour = this as MonoBehaviour;
            if ((object)behaviour != null)
                behaviour.NotifyDestroy();
            if ((object)owner != null)
                owner.RemoveComponent(this);
            MarkDestroyed();
        }

        /// <summary>
        /// Member-wise copy of the fields a component type declares below the stand-in's base
        /// classes (whose private state belongs to the original).
        /// </summary>
        internal static void CopyFields(Component source, Component target)
        {
            foreach (FieldInfo field in OwnFields(source.GetType()))
                field.SetValue(target, field.GetValue(source));
        }

        /// <summary>
        /// Points fields that reference an object of a copied hierarchy to that object's copy.
        /// </summary>
        internal static void RemapFields(Component component, Dictionary<long, Object> map)
        {
            foreach (FieldInfo field in OwnFields(component.GetType()))
            {
                Object value = field.GetValue(component) as Object;
                Object copy;
                if ((object)value != null && map.TryGetValue(value.Serial, out copy))
                    field.SetValue(component, copy);
            }
        }

        private static IEnumerable<FieldInfo> OwnFields(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(flags))
                    yield return field;
            }
        }
    }

    public class Behaviour : Component
    {
    }

    /// <summary>
    /// Awake and OnDestroy (any visibility, also declared on a base class) are called only while
    /// Application.isPlaying, as in the editor outside play mode.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        private bool awakeCalled;

        /// <summary>
        /// There is no player loop: the routine runs to its end inside this call, stepping into
        /// yielded IEnumerators. An exception stops the routine and is logged, as Unity does.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                throw new ArgumentNullException("routine");

            var running = new Stack<IEnumerator>();
            running.Push(routine);
            try
            {
                while (running.Count > 0)
                {
                    IEnumerator top = running.Peek();
                    if (!top.MoveNext())
                        running.Pop();
                    else if (top.Current is IEnumerator)
                        running.Push((IEnumerator)top.Current);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return new Coroutine();
        }

        internal void Wake()
        {
            if (awakeCalled || IsDestroyed || !Application.isPlaying)
                return;
            awakeCalled = true;
            SendMessage("Awake");
        }

        internal void NotifyDestroy()
        {
            if (awakeCalled && Application.isPlaying)
                SendMessage("OnDestroy");
        }

        private void SendMessage(string methodName)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(methodName, flags, null, Type.EmptyTypes, null);
                if (method == null)
                    continue;

                try
                {
                    method.Invoke(this, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
                return;
            }
        }
    }

    /// <summary>
    /// Position and rotation are plain stored values (no parent-space math).
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        private Vector3 storedPosition;
        private Quaternion storedRotation = Quaternion.identity;

        internal Transform()
        {
        }

        /// <summary>
        /// Setting null makes the object a root of the scene it is in.
        /// </summary>
        public Transform parent
        {
            get { return parentTransform; }
            set { Owner.Reparent(value); }
        }

        public Vector3 position
        {
            get { return storedPosition; }
            set { storedPosition = value; }
        }

        public Quaternion rotation
        {
            get { return storedRotation; }
            set { storedRotation = value; }
        }

        /// <summary>
        /// Enumerates the child Transforms (a snapshot).
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        internal Transform ParentRaw
        {
            get { return parentTransform; }
            set { parentTransform = value; }
        }

        internal List<Transform> Children
        {
            get { return children; }
        }
    }

    public class Renderer : Component
    {
        private Material assigned;

        public Material material
        {
            get { return assigned; }
            set { assigned = value; }
        }
    }

    /// <summary>
    /// Handle returned by StartCoroutine; the routine has already finished.
    /// </summary>
    public sealed class Coroutine
    {
        internal Coroutine()
        {
        }
    }
}
