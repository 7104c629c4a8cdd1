// Stand-in for Unity's GameObject: components, a transform, active state, Find and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public enum SendMessageOptions {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object {
        internal List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isPrefab;           // built by a prefab factory: not in the scene, never updated
        internal bool dontDestroy;
        internal string prefabName;       // the factory this object came from (prefab or its copy)
        Transform m_Transform;

        public GameObject() : this("New Game Object") {
        }

        public GameObject(string name) {
            this.name = name;
            isPrefab = Engine.prefabBuilding > 0;
            m_Transform = new Transform();
            m_Transform.go = this;
            components.Add(m_Transform);
            if (!isPrefab) Engine.objects.Add(this);
        }

        public Transform transform { get { return m_Transform; } }
        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy {
            get {
                Transform p = m_Transform.parent;
                return activeSelfValue && (p is null || p.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value) {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            Engine.RefreshActivation(this);
        }

        // Active objects only, in creation order.
        public static GameObject Find(string name) {
            foreach (GameObject go in Engine.objects.ToArray()) {
                // The name is compared whole here, so a name with '/' matches only an object
                // literally named that, unlike Unity, which reads it as a path through the
                // hierarchy.
                if (!go.destroyed && go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        public T AddComponent<T>() where T : Component {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType) {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() {
            foreach (Component c in components) {
                if (!c.destroyed && c is T) return (T)(object)c;
            }
            return default(T);
        }

        public Component GetComponent(Type type) {
            foreach (Component c in components) {
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>() {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive) {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() {
            return GetComponentsInChildren<T>(false);
        }

        // Depth first, this object first; inactive objects are skipped unless asked for.
        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found) {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components) {
                if (!c.destroyed && c is T) found.Add((T)(object)c);
            }
            foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, found);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
            if (destroyed || !activeInHierarchy) return;
            bool received = false;
            foreach (Component c in components.ToArray()) {
                if (c.destroyed || !(c is MonoBehaviour)) continue;
                if (Engine.Send(c, methodName, value)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver) {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }
}
