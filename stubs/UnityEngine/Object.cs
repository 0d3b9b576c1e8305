// Stand-in for the Unity engine, written for this project: base Object, Instantiate, Destroy,
// FindObjectsOfType, and the plain asset types (Sprite, AudioClip).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // Deep copy appended as parent's last child. For a component, the whole GameObject is
        // copied and the clone's matching component is returned.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is GameObject go)
                return (T)(Object)CloneInto(go, parent);
            if (original is Component c)
            {
                GameObject copy = CloneInto(c.gameObject, parent);
                if (c is Transform)
                    return (T)(Object)copy.transform;
                int index = c.gameObject.components.IndexOf(c);
                return (T)(Object)copy.components[index];
            }
            throw new System.ArgumentException("Instantiate: cannot copy a " + original.GetType().Name);
        }

        static GameObject CloneInto(GameObject original, Transform parent)
        {
            GameObject copy = original.CloneTree();
            if (parent == null)
                PlayerLoop.AddRoot(copy);
            else
                parent.gameObject.AttachChild(copy);
            copy.WakeScripts();
            return copy;
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj != null)
                PlayerLoop.pendingDestroys.Add(obj);
        }

        // Active components of type T on the scene's live objects.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject root in PlayerLoop.roots)
                Collect(root, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found) where T : Object
        {
            if (go.destroyed || !go.activeSelf)
                return;
            foreach (Component c in go.components)
                if (c is T t)
                    found.Add(t);
            foreach (GameObject child in go.children)
                Collect(child, found);
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }
}
