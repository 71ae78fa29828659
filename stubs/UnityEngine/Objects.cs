// Stand-in for UnityEngine's Object, GameObject, Component, Behaviour and MonoBehaviour (the Unity engine cannot run here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private static int lastId;
        private readonly int id = Interlocked.Increment(ref lastId);
        private string objectName = "";
        internal bool destroyed;
        private bool dying;

        public virtual string name
        {
            // A destroyed object still gives its name here; in Unity, reading it throws a
            // MissingReferenceException.
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID()
        {
            return id;
        }

        public static void Destroy(Object obj)
        {
            // Unity refuses to destroy a Transform on its own.
            if (!(obj is Transform))
            {
                // Destroys at once here, so the object is gone for the rest of the frame; Unity
                // waits until after the current Update loop. A Transform is skipped silently here,
                // while Unity logs an error for it.
                obj?.DestroyNow();
            }
        }

        /// <summary>
        /// Does nothing here; Unity moves the object's root into a scene that survives the loading
        /// of a new scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        internal void DestroyNow()
        {
            if (destroyed || dying)
            {
                return;
            }
            dying = true;
            Release();
            destroyed = true;
        }

        internal virtual void Release()
        {
        }

        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a;
            bool bNull = !b;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object obj ? this == obj : other == null && !this;
        }

        public override int GetHashCode()
        {
            return id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool isAsset;
        private bool activeFlag = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        // An asset (a prefab read from a bundle) is never in the scene: its behaviours get no messages.
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
        }

        public Transform transform { get; private set; }

        public string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return activeFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parentTransform;
                return !destroyed && !isAsset && activeFlag && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public bool CompareTag(string tag)
        {
            // Any tag is accepted and compared here; Unity reports an error for a tag that is not
            // defined in the project.
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.type) == null)
                {
                    AddComponent(require.type);
                }
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return componentType.IsInstanceOfType(transform) ? transform : ReplaceTransform(componentType);
            }

            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour && !isAsset)
            {
                Player.Register(behaviour);
            }
            return component;
        }

        private Transform ReplaceTransform(Type transformType)
        {
            Transform old = transform;
            Transform replacement = (Transform)Activator.CreateInstance(transformType, true);
            replacement.gameObject = this;
            replacement.TakeOver(old);
            components[components.IndexOf(old)] = replacement;
            transform = replacement;
            old.destroyed = true;
            return replacement;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (!component.destroyed && type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public void SetActive(bool value)
        {
            if (activeFlag != value && !destroyed)
            {
                Player.ChangeHierarchy(this, () => activeFlag = value);
            }
        }

        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (Component component in components.ToArray())
            {
                if (component is MonoBehaviour behaviour && !behaviour.destroyed)
                {
                    received |= Player.Send(behaviour, methodName, new[] { value });
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        internal override void Release()
        {
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.DestroyNow();
            }
            foreach (Component component in components.ToArray())
            {
                if (!(component is Transform))
                {
                    component.DestroyNow();
                }
            }
            transform.parentTransform?.children.Remove(transform);
            transform.DestroyNow();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        internal override void Release()
        {
            gameObject?.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (this is MonoBehaviour behaviour && behaviour.awoken && !destroyed && gameObject.activeInHierarchy)
                {
                    Player.Send(behaviour, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Player.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = Player.FindMessage(GetType(), methodName, 0);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null));
        }

        internal override void Release()
        {
            if (awoken && enabled && gameObject != null && gameObject.activeInHierarchy)
            {
                Player.Send(this, "OnDisable");
            }
            if (awoken)
            {
                Player.Send(this, "OnDestroy");
            }
            routines.Clear();
            Player.Unregister(this);
            base.Release();
        }
    }
}
