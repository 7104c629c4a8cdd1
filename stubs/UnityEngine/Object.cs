// Stand-in for Unity's Object: name, Destroy, DontDestroyOnLoad, Find/Instantiate, and destroyed-equals-null.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class Object {
        string m_Name = "";
        internal bool destroyed;

        public virtual string name {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public static void Destroy(Object obj, float t = 0) {
            if (obj is null) return;
            Engine.Destroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null) return;
            go.transform.root.gameObject.dontDestroy = true;
        }

        public static Object FindObjectOfType(Type type) {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        // Live objects of an active GameObject: the GameObjects themselves or their components.
        public static Object[] FindObjectsOfType(Type type) {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.objects.ToArray()) {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components) {
                    if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
                }
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object {
            return (T)Engine.Instantiate(original, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            return (T)Engine.Instantiate(original, position, rotation);
        }

        static bool IsNull(Object o) {
            return o is null || o.destroyed;
        }

        public static bool operator ==(Object x, Object y) {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) {
            return !(x == y);
        }

        public override bool Equals(object other) {
            Object o = other as Object;
            if (other != null && o is null) return false;
            return this == o;
        }

        public override int GetHashCode() {
            // This is the default reference hash, not the instance ID that Unity's Object returns
            // here.
            return base.GetHashCode();
        }

        public override string ToString() {
            return name + " (" + GetType().FullName + ")";
        }
    }
}
