// Stand-in for the Unity player loop (stub-only API): scenes and prefabs from registered builders, the frame, lifecycle messages, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public static class Engine {
        public static bool QuitRequested;
        public static int FrameCount;

        internal class SceneEntry {
            public int buildIndex;
            public string name;
            public Action build;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static int prefabBuilding;
        internal static Scene activeScene;
        static int building;
        static List<Component> pendingAwake = new List<Component>();
        static List<SceneEntry> scenes = new List<SceneEntry>();
        static Dictionary<string, Func<GameObject>> prefabFactories = new Dictionary<string, Func<GameObject>>();
        static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<Object> destroyQueue = new List<Object>();
        static List<KeyValuePair<double, Object>> delayedDestroy = new List<KeyValuePair<double, Object>>();
        static List<KeyValuePair<SceneEntry, LoadSceneMode>> pendingLoads = new List<KeyValuePair<SceneEntry, LoadSceneMode>>();
        static bool inFrame;
        static bool loading;
        static Dictionary<KeyValuePair<Type, string>, MethodInfo[]> messageCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

        public static void RegisterScene(int buildIndex, string name, Action build) {
            scenes.RemoveAll(s => s.buildIndex == buildIndex || s.name == name);
            scenes.Add(new SceneEntry { buildIndex = buildIndex, name = name, build = build });
        }

        public static void RegisterPrefab(string name, Func<GameObject> build) {
            prefabFactories[name] = build;
            prefabs.Remove(name);
        }

        public static void Frames(int n) {
            for (int i = 0; i < n; i++) Frame();
        }

        public static void Frame() {
            inFrame = true;
            try {
                FrameCount++;
                Time.Advance();
                Input.ApplyQueued();

                GameObject[] objs = objects.ToArray();
                foreach (GameObject go in objs) {
                    foreach (Component c in go.components.ToArray()) {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb is null || mb.started || !mb.awoken || mb.destroyed || !mb.enabled || !go.activeInHierarchy) continue;
                        mb.started = true;
                        Send(mb, "Start");
                    }
                }

                // Unity also sends FixedUpdate and, after Update, LateUpdate. This frame sends
                // neither, only Start and Update.
                objs = objects.ToArray();
                foreach (GameObject go in objs) {
                    foreach (Component c in go.components.ToArray()) {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb is null || !mb.started || mb.destroyed || !mb.enabled || !go.activeInHierarchy) continue;
                        Send(mb, "Update");
                    }
                }

                RunCoroutines();
                RunOnGUI();

                double now = Time.timeValue;
                foreach (KeyValuePair<double, Object> d in delayedDestroy.ToArray()) {
                    if (d.Key <= now + 1e-6) {
                        delayedDestroy.Remove(d);
                        destroyQueue.Add(d.Value);
                    }
                }
                // Objects destroyed during Update are still in place for the coroutines and OnGUI
                // above. Unity removes them after the Update loop, before rendering and OnGUI.
                FlushDestroyed();
                ProcessLoads();
                FlushDestroyed();
            } finally {
                inFrame = false;
            }
        }

        public static void Reset() {
            foreach (GameObject go in objects) {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            scenes.Clear();
            prefabFactories.Clear();
            prefabs.Clear();
            pendingAwake.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            delayedDestroy.Clear();
            pendingLoads.Clear();
            building = prefabBuilding = 0;
            inFrame = loading = false;
            activeScene = new Scene();
            QuitRequested = false;
            FrameCount = 0;
            Time.Reset();
            Input.Reset();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Application.Reset();
            PlayerPrefs.Reset();
            GUI.Reset();
            lock (Debug.LogMessages) Debug.LogMessages.Clear();
        }

        // ---- objects: creation, Awake/OnEnable/OnDisable, destruction ----

        internal static void ComponentAdded(Component c) {
            if (c.go.isPrefab) return;
            if (building > 0) {
                c.pending = true;
                pendingAwake.Add(c);
            } else {
                RefreshComponent(c);
            }
        }

        // Runs a scene builder or a prefab factory; the components it made get Awake/OnEnable after it returns.
        static T RunBuilder<T>(Func<T> build, Action<T> beforeAwake) {
            int start = pendingAwake.Count;
            T result = default(T);
            building++;
            try {
                result = build();
                if (beforeAwake != null && result != null) beforeAwake(result);
            } catch (Exception e) {
                Debug.LogError(e);
            } finally {
                building--;
            }
            List<Component> made = pendingAwake.GetRange(start, pendingAwake.Count - start);
            pendingAwake.RemoveRange(start, pendingAwake.Count - start);
            foreach (Component c in made) c.pending = false;
            foreach (Component c in made) RefreshComponent(c);
            return result;
        }

        // Awake, then OnEnable or OnDisable, as the component's object and enabled state now ask.
        internal static void RefreshComponent(Component c) {
            if (c.pending || c.destroyed || c.go.isPrefab) return;
            bool active = c.go.activeInHierarchy;
            if (active && !c.awoken) {
                c.awoken = true;
                if (c is MonoBehaviour) Send(c, "Awake");
                if (c.destroyed) return;
            }
            Behaviour b = c as Behaviour;
            bool shouldBeEnabled = active && c.awoken && (b is null || b.enabled);
            if (shouldBeEnabled && !c.enableCalled) {
                c.enableCalled = true;
                if (c is MonoBehaviour) Send(c, "OnEnable");
            } else if (!shouldBeEnabled && c.enableCalled) {
                c.enableCalled = false;
                if (c is MonoBehaviour) Send(c, "OnDisable");
            }
        }

        internal static void RefreshActivation(GameObject go) {
            if (go.isPrefab || go.destroyed) return;
            foreach (Component c in go.components.ToArray()) RefreshComponent(c);
            foreach (Transform child in go.transform.children.ToArray()) RefreshActivation(child.gameObject);
            if (!go.activeInHierarchy) {
                foreach (Coroutine co in coroutines) {
                    if (ReferenceEquals(co.owner.go, go)) co.done = true;
                }
            }
        }

        internal static void Destroy(Object obj, float t) {
            if (t > 0) {
                delayedDestroy.Add(new KeyValuePair<double, Object>(Time.timeValue + t, obj));
            } else if (inFrame || loading) {
                destroyQueue.Add(obj);
            } else {
                // Outside a frame and a scene load, the object goes at once. Unity's Destroy
                // always waits until after the current Update loop.
                DestroyNow(obj);
            }
        }

        static void FlushDestroyed() {
            while (destroyQueue.Count > 0) {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj) {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (!(go is null)) {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                Transform p = go.transform.parent;
                if (!(p is null)) p.children.Remove(go.transform);
                objects.Remove(go);
                return;
            }
            Component comp = obj as Component;
            if (comp is Transform) {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            if (!(comp is null)) {
                DestroyComponent(comp);
                comp.go.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c) {
            if (c.destroyed) return;
            if (c.enableCalled) {
                c.enableCalled = false;
                if (c is MonoBehaviour) Send(c, "OnDisable");
            }
            if (c.awoken && c is MonoBehaviour) Send(c, "OnDestroy");
            c.destroyed = true;
            foreach (Coroutine co in coroutines) {
                if (ReferenceEquals(co.owner, c)) co.done = true;
            }
        }

        // ---- prefabs ----

        internal static GameObject LoadPrefab(string name) {
            GameObject prefab;
            if (prefabs.TryGetValue(name, out prefab)) return prefab;
            Func<GameObject> build;
            if (!prefabFactories.TryGetValue(name, out build)) return null;
            prefabBuilding++;
            try {
                prefab = build();
            } finally {
                prefabBuilding--;
            }
            if (prefab is null) return null;
            prefab.prefabName = name;
            prefabs[name] = prefab;
            return prefab;
        }

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation) {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null) throw new ArgumentException("Instantiate: not a GameObject or component: " + original);
            Func<GameObject> factory = null;
            if (source.prefabName != null) prefabFactories.TryGetValue(source.prefabName, out factory);
            string sourceName = source.name;
            Action<GameObject> place = copy => {
                copy.name = sourceName + "(Clone)";
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            };
            GameObject result;
            // A prefab with a factory is rebuilt by that factory rather than copied. Changes made
            // to the loaded prefab object after it was built therefore do not reach the copy,
            // unlike Unity, which copies the original as it is now.
            if (factory != null) {
                string prefabName = source.prefabName;
                result = RunBuilder(() => {
                    GameObject g = factory();
                    if (!(g is null)) g.prefabName = prefabName;
                    return g;
                }, place);
            } else {
                result = RunBuilder(() => Clone(source, null), place);
            }
            if (original is Component && !(result is null)) return result.GetComponent(original.GetType());
            return result;
        }

        // A shallow copy: the same components (MemberwiseClone) on a new object tree.
        static GameObject Clone(GameObject source, Transform parent) {
            GameObject copy = new GameObject(source.name);
            copy.activeSelfValue = source.activeSelfValue;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components) {
                if (c is Transform || c.destroyed) continue;
                Component cc = c.CloneFor(copy);
                copy.components.Add(cc);
                ComponentAdded(cc);
            }
            foreach (Transform child in source.transform.children.ToArray()) Clone(child.gameObject, copy.transform);
            return copy;
        }

        // ---- scenes ----

        internal static void LoadScene(Func<SceneEntry, bool> match, string what, LoadSceneMode mode) {
            SceneEntry scene = scenes.FirstOrDefault(match);
            if (scene == null) {
                Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            pendingLoads.Add(new KeyValuePair<SceneEntry, LoadSceneMode>(scene, mode));
            // Unity finishes SceneManager.LoadScene in the next frame. Here a load asked for
            // outside a frame runs at once, and one asked for inside a frame runs at the end of
            // that frame.
            if (!inFrame && !loading) {
                ProcessLoads();
                FlushDestroyed();
            }
        }

        static void ProcessLoads() {
            if (loading) return;
            loading = true;
            try {
                while (pendingLoads.Count > 0) {
                    KeyValuePair<SceneEntry, LoadSceneMode> load = pendingLoads[0];
                    pendingLoads.RemoveAt(0);
                    SceneEntry scene = load.Key;
                    if (load.Value == LoadSceneMode.Single) {
                        foreach (GameObject go in objects.ToArray()) {
                            if (go.transform.parent is null && !go.dontDestroy) DestroyNow(go);
                        }
                        activeScene = new Scene(scene.buildIndex, scene.name);
                    } else if (!activeScene.IsValid()) {
                        activeScene = new Scene(scene.buildIndex, scene.name);
                    }
                    RunBuilder<object>(() => { scene.build(); return null; }, null);
                }
            } finally {
                loading = false;
            }
        }

        // ---- messages ----

        static MethodInfo[] FindMessages(Type type, string name) {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            lock (messageCache) {
                MethodInfo[] found;
                if (messageCache.TryGetValue(key, out found)) return found;
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
                    }
                }
                found = list.ToArray();
                messageCache[key] = found;
                return found;
            }
        }

        internal static bool HasMessage(Component c, string name) {
            return FindMessages(c.GetType(), name).Length > 0;
        }

        // Calls the message on one component; an exception is logged and the caller goes on. False if it has no such method.
        internal static bool Send(Component c, string name, object arg = null) {
            MethodInfo target = null;
            object[] args = null;
            foreach (MethodInfo m in FindMessages(c.GetType(), name)) {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && arg != null && ps[0].ParameterType.IsInstanceOfType(arg)) {
                    target = m;
                    args = new object[] { arg };
                    break;
                }
                if (ps.Length == 0 && target == null) target = m;
            }
            if (target == null) return false;
            try {
                target.Invoke(c, args);
            } catch (TargetInvocationException e) {
                Debug.LogError(e.InnerException ?? e);
            } catch (Exception e) {
                Debug.LogError(e);
            }
            return true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            if (routine == null) {
                Debug.LogError("Coroutine continue failure: routine is null");
                return null;
            }
            if (!owner.go.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        // Runs the coroutine to its next yield.
        static void Step(Coroutine co) {
            try {
                while (!co.done) {
                    IEnumerator top = co.stack[co.stack.Count - 1];
                    if (!top.MoveNext()) {
                        co.stack.RemoveAt(co.stack.Count - 1);
                        if (co.stack.Count == 0) co.done = true;
                        continue;
                    }
                    object y = top.Current;
                    if (y is IEnumerator) {
                        co.stack.Add((IEnumerator)y);
                        continue;
                    }
                    co.wait = y;
                    co.waitFrame = FrameCount;
                    WaitForSeconds w = y as WaitForSeconds;
                    if (w != null) co.resumeAt = Time.timeValue + w.seconds;
                    return;
                }
            } catch (Exception e) {
                co.done = true;
                Debug.LogError(e);
            }
        }

        // Never in the frame that it yielded.
        static bool Ready(Coroutine co) {
            if (FrameCount <= co.waitFrame) return false;
            object y = co.wait;
            if (y is WWW) return ((WWW)y).isDone;
            if (y is Coroutine) return ((Coroutine)y).done;
            if (y is WaitForSeconds) return Time.timeValue + 1e-6 >= co.resumeAt;
            // Every other yielded value resumes in the next frame. This includes values Unity
            // treats otherwise, such as WaitForEndOfFrame, which Unity resumes at the end of the
            // same frame.
            return true;
        }

        static void RunCoroutines() {
            foreach (Coroutine co in coroutines.ToArray()) {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) {
                    co.done = true;
                    continue;
                }
                if (Ready(co)) Step(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        // ---- OnGUI ----

        static void RunOnGUI() {
            List<MonoBehaviour> callers = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray()) {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components) {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb is null || !mb.awoken || mb.destroyed || !mb.enabled) continue;
                    if (HasMessage(mb, "OnGUI")) callers.Add(mb);
                }
            }
            GUI.BeginFrame();
            foreach (MonoBehaviour mb in callers.OrderBy(m => m.guiDepth).ToList()) {
                if (mb.destroyed || !mb.enabled || !mb.go.activeInHierarchy) continue;
                GUI.BeginCall();
                // Unity calls OnGUI several times a frame, once per GUI event such as layout,
                // repaint and input. Here each caller gets a single call per frame.
                Send(mb, "OnGUI");
                mb.guiDepth = GUI.depth;
            }
            GUI.EndFrame();
        }
    }
}
