// Stand-in for UnityEngine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform): plain C# objects kept in one static world (see Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>
        /// Destruction takes effect at once, so the object compares equal to null right after the
        /// call; Unity destroys it only at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                World.DestroyObject(go);
            }
            else if (obj is Component c && !c.destroyed)
            {
                World.DestroyComponent(c);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            // Marks the root of the hierarchy, so calling it on a child keeps the whole tree;
            // Unity applies DontDestroyOnLoad only to root objects and warns for others.
            go.transform.root.gameObject.keep = true;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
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

        public override string ToString()
        {
            // Gives the bare name; Unity's Object.ToString adds the type in brackets.
            return name;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;
        private bool activeSelfValue = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            World.objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy => activeSelfValue && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (was != activeInHierarchy)
            {
                World.ActivationChanged(this, value);
            }
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        /// <summary>Depth first, on active objects only, as in Unity.</summary>
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default(T);
            }
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
            {
                if (found != null)
                {
                    break;
                }
                found = child.gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            // Awake, OnEnable and Start are not run here but at the start of the next Host.Frame;
            // Unity calls Awake and OnEnable inside AddComponent on an active object.
            if (c is MonoBehaviour mb)
            {
                World.behaviours.Add(mb);
            }
            return c;
        }

        public bool CompareTag(string value)
        {
            return tag == value;
        }

        public void SendMessage(string methodName, object value = null)
        {
            // A method name that no behaviour has is ignored, where Unity's SendMessage by default
            // logs an error.
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
            {
                World.Call(mb, methodName, value == null ? new object[0] : new[] { value });
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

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

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public bool CompareTag(string value) => gameObject.CompareTag(value);
    }

    public class Behaviour : Component
    {
        private bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy)
                {
                    World.Call(mb, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return World.StartCoroutine(this, routine);
        }

        public void Invoke(string methodName, float time)
        {
            World.invokes.Add(new World.Invocation { owner = this, method = methodName, due = Time.time + time });
        }

        public void CancelInvoke(string methodName)
        {
            World.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentValue;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value); }
        }

        public Transform root => parentValue == null ? this : parentValue.root;
        public int childCount => children.Count;

        public Vector3 position
        {
            // World position is the parents' positions summed, ignoring their rotation and scale,
            // which Unity applies.
            get { return parentValue == null ? localPosition : parentValue.position + localPosition; }
            set { localPosition = parentValue == null ? value : value - parentValue.position; }
        }

        public Vector3 eulerAngles => parentValue == null ? localEulerAngles : parentValue.eulerAngles + localEulerAngles;

        public Vector3 right
        {
            get
            {
                // Direction comes from the z angle alone, so only 2D rotation about z is honoured.
                float a = eulerAngles.z * Mathf.Deg2Rad;
                return new Vector3(Mathf.Cos(a), Mathf.Sin(a));
            }
        }

        public Vector3 up
        {
            get
            {
                float a = eulerAngles.z * Mathf.Deg2Rad;
                return new Vector3(-Mathf.Sin(a), Mathf.Cos(a));
            }
        }

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            parentValue?.children.Remove(this);
            parentValue = newParent;
            newParent?.children.Add(this);
            position = world;
        }

        public Transform GetChild(int index) => children[index];
        public int GetChildCount() => children.Count;
    }
}
