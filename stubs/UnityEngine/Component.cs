// Stand-in for Unity's Component, Behaviour and MonoBehaviour (with coroutines): the pieces a GameObject is made of.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class Component : Object {
        internal GameObject go;
        internal bool pending;        // created inside a builder; Awake waits until the builder returns
        internal bool awoken;
        internal bool enableCalled;   // OnEnable sent and no OnDisable since
        internal bool started;
        internal int guiDepth;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }

        public override string name {
            get { return go is null ? "" : go.name; }
            set { go.name = value; }
        }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }

        internal Component CloneFor(GameObject owner) {
            Component c = (Component)MemberwiseClone();
            c.go = owner;
            c.pending = c.awoken = c.enableCalled = c.started = c.destroyed = false;
            return c;
        }
    }

    public class Behaviour : Component {
        bool m_Enabled = true;

        public bool enabled {
            get { return m_Enabled; }
            set {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.RefreshComponent(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour {
        public Coroutine StartCoroutine(IEnumerator routine) {
            return Engine.StartCoroutine(this, routine);
        }
    }

    public class YieldInstruction {
    }

    public class WaitForSeconds : YieldInstruction {
        internal float seconds;
    }

    // A running coroutine: a stack of enumerators (nested IEnumerators run as sub-coroutines) and what it waits for.
    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal List<IEnumerator> stack = new List<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal double resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            this.owner = owner;
            stack.Add(routine);
        }
    }
}
