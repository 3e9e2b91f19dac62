// Stand-in for Unity's engine API (UnityEngine): the scene's objects, components and transforms,
// holding only what src/ and the start call. Unity itself is not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a list of live GameObjects, each owning its components and a Transform tree; cloning,
    /// destroying and lookups walk those lists, and destroyed objects compare equal to null as in
    /// Unity.
    /// </summary>
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // Clones a GameObject with its children and components, as Unity instantiates a prefab.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // position and rotation are ignored and only a GameObject may be passed; Unity also
            // accepts a component and places the clone.
            GameObject clone = ((GameObject)(Object)original).Clone();
            clone.name = original.name + "(Clone)";
            return (T)(Object)clone;
        }

        // src/ destroys only GameObjects: with their children and components.
        public static void Destroy(Object obj)
        {
            // Destruction happens at once here; Unity defers it to the end of the frame.
            GameObject go = (GameObject)obj;
            go.transform.SetParent(null, false);
            go.DestroyTree();
        }

        // The live objects of the scene (GameObject) or their components of type T.
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            return GameObject.scene.Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.components.Cast<Object>().Prepend(g)).OfType<T>().ToArray();
        }

        static bool Alive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return Alive(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b))
                return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o && this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public string tag = "Untagged";
        public Transform transform { get; private set; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            scene.Add(this);
        }

        public void SetActive(bool value)
        {
            active = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            return scene.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        internal GameObject Clone()
        {
            GameObject clone = new GameObject(name) { tag = tag, active = active };
            foreach (Component c in components)
            {
                Component copy = c.Copy();
                copy.gameObject = clone;
                clone.components.Add(copy);
            }
            foreach (Transform child in transform)
            {
                child.gameObject.Clone().transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform)
            {
                child.gameObject.DestroyTree();
            }
            destroyed = true;
            components.ForEach(c => c.destroyed = true);
            scene.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        // Field values copied, as Unity copies a prefab's components.
        internal Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component, IEnumerable
    {
        readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform Find(string childName)
        {
            return children.FirstOrDefault(c => c.name == childName);
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            // worldPositionStays is ignored; Unity adjusts the local transform to keep the world
            // pose.
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        // Over a copy of the children, so that a child may be destroyed inside the loop.
        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }
}
