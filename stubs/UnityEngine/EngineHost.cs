// The stand-in engine's own host-facing class (not a Unity API): it keeps the live objects, runs
// frames as the Unity player does (Start, FixedUpdate, Update, coroutines, LateUpdate, end of
// frame, deferred Destroy, scene loads), copies objects for Instantiate, and takes the host's
// scenes, assets and input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> waiting = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<string> scenePaths = new List<string>();
        internal static readonly List<Action> sceneBuilders = new List<Action>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static bool buildingAsset;
        static int loading;
        static int suppress;
        static Scene activeScene = new Scene(-1, "");
        static int pendingScene = -1;
        static AsyncOperation pendingOperation;
        static readonly List<KeyCode> nextKeys = new List<KeyCode>();
        static readonly List<GameObject> clicksUp = new List<GameObject>();

        public static Scene ActiveScene { get { return activeScene; } }

        public static float deltaTime
        {
            get { return Time.delta; }
            set { Time.delta = value; }
        }

        public static string persistentDataPath
        {
            get { return Application.persistent; }
            set { Application.persistent = value; }
        }

        public static void SetScreenSize(int width, int height)
        {
            Screen.w = width;
            Screen.h = height;
        }

        // Destroys everything and forgets the scenes, assets, time and input.
        public static void Reset()
        {
            Quit();
            objects.Clear();
            behaviours.Clear();
            waiting.Clear();
            pendingDestroy.Clear();
            scenePaths.Clear();
            sceneBuilders.Clear();
            assets.Clear();
            keysDown.Clear();
            nextKeys.Clear();
            clicksUp.Clear();
            activeScene = new Scene(-1, "");
            pendingScene = -1;
            pendingOperation = null;
            Time.now = 0f;
            Time.delta = 1f / 60f;
            Shader.globals.Clear();
            PlayerPrefs.Forget();
        }

        public static void RegisterScene(string path, Action build)
        {
            scenePaths.Add(path);
            sceneBuilders.Add(build);
        }

        public static void RegisterAsset(string path, Object asset)
        {
            asset.isAsset = true;
            assets[path] = asset;
        }

        // Objects made inside build are assets (prefabs): no messages, not in any scene.
        public static T CreateAsset<T>(Func<T> build) where T : Object
        {
            bool was = buildingAsset;
            buildingAsset = true;
            try
            {
                return build();
            }
            finally
            {
                buildingAsset = was;
            }
        }

        public static void LoadScene(int buildIndex)
        {
            SceneManager.LoadScene(buildIndex);
            ProcessSceneLoad();
        }

        public static void PressKey(KeyCode key) { nextKeys.Add(key); }

        // Delivers a click as the EventSystem would: enter and down now, up and exit a frame later.
        public static bool Click(string name)
        {
            GameObject go = GameObject.Find(name);
            if (go == null) return false;
            Click(go);
            return true;
        }

        public static void Click(GameObject go)
        {
            // The pointer data has no EventSystem and no position, and the click always follows
            // the down. Unity's input module fills these in and clicks only when press and release
            // land on the same object.
            var data = new PointerEventData(null);
            foreach (IPointerEnterHandler h in go.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(data);
            foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
            clicksUp.Add(go);
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / Time.delta - 1e-4);
            for (int i = 0; i < frames; ++i) Step();
        }

        public static void Step()
        {
            Time.now += Time.delta;
            keysDown.Clear();
            foreach (KeyCode k in nextKeys) keysDown.Add(k);
            nextKeys.Clear();
            ReleaseClicks();
            RunStarts();
            // Sent exactly once per frame with the frame's delta, whereas Unity runs FixedUpdate
            // on its own fixed timestep, zero or more times per frame.
            Broadcast("FixedUpdate");
            Broadcast("Update");
            ResumeWaiting(false);
            Broadcast("LateUpdate");
            ResumeWaiting(true);
            ProcessDestroy();
            ProcessSceneLoad();
        }

        // Destroys every object, as the player does when it quits.
        public static void Quit()
        {
            // No OnApplicationQuit is sent beforehand, as Unity does before it tears objects down.
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent is null) pendingDestroy.Add(go);
            }
            ProcessDestroy();
        }

        static void ReleaseClicks()
        {
            var data = new PointerEventData(null);
            foreach (GameObject go in clicksUp.ToArray())
            {
                if (go == null) continue;
                foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
                foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
                foreach (IPointerExitHandler h in go.GetComponents<IPointerExitHandler>()) h.OnPointerExit(data);
            }
            clicksUp.Clear();
        }

        // ---- object bookkeeping ----

        internal static void Register(GameObject go)
        {
            if (!go.isAsset)
            {
                go.ownScene = activeScene;
                objects.Add(go);
            }
        }

        internal static Component Attach(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            c.isAsset = go.isAsset;
            go.components.Add(c);
            if (c is MonoBehaviour mb && !go.isAsset) behaviours.Add(mb);
            return c;
        }

        internal static void Added(Component c)
        {
            if (c.isAsset || suppress > 0 || loading > 0) return;
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.enableSent && mb.gameObject.activeInHierarchy)
            {
                mb.enableSent = true;
                Send(mb, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            mb.StopAllCoroutines();
            if (mb.enableSent)
            {
                mb.enableSent = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.isAsset || loading > 0 || suppress > 0) return;
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (nowActive && mb.gameObject.activeInHierarchy) Wake(mb);
                else if (!nowActive) Sleep(mb);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            // Disabling a behaviour goes through Sleep and so stops its coroutines, whereas in
            // Unity only deactivating the GameObject or destroying the behaviour stops them.
            if (!(b is MonoBehaviour mb) || b.isAsset || !b.gameObject.activeInHierarchy || !mb.awoken) return;
            if (b.enabled) Wake(mb);
            else Sleep(mb);
        }

        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj.isAsset || !(obj is GameObject || obj is Component))
            {
                obj.destroyed = true;
                return;
            }
            if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void ProcessDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                Object obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (obj.destroyed) continue;
                if (obj is GameObject go) DestroyNow(go);
                else if (obj is Component c) DestroyComponent(c);
            }
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        static void DestroyNow(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            foreach (Component c in go.components.ToArray()) DestroyComponent(c);
            go.transform.parentTransform?.children.Remove(go.transform);
            go.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                Sleep(mb);
                if (mb.awoken) Send(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        // ---- messages ----

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            messages[(type, name)] = found;
            return found;
        }

        static object Send(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMessage(mb.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started || mb.destroyed || !mb.awoken || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                if (Send(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
            }
        }

        static void Broadcast(string name)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Send(mb, name);
            }
        }

        // ---- coroutines ----

        internal static void Resume(Coroutine co)
        {
            while (!co.finished)
            {
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy)
                {
                    co.finished = true;
                    break;
                }
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.finished = true;
                    break;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.finished = true;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                if (current is Coroutine other && other.finished) continue;
                co.waitingOn = current;
                if (current is WaitForSeconds w) co.wakeTime = Time.now + w.seconds;
                waiting.Add(co);
                return;
            }
            co.owner?.coroutines.Remove(co);
        }

        static void ResumeWaiting(bool endOfFrame)
        {
            foreach (Coroutine co in waiting.ToArray())
            {
                if (co.finished)
                {
                    waiting.Remove(co);
                    continue;
                }
                object w = co.waitingOn;
                bool ready = endOfFrame
                    ? w is WaitForEndOfFrame
                    : w is WaitForSeconds ? Time.now >= co.wakeTime - 1e-5f
                    : w is AsyncOperation op ? op.isDone
                    : w is Coroutine other ? other.finished
                    : !(w is WaitForEndOfFrame);
                if (!ready) continue;
                waiting.Remove(co);
                Resume(co);
            }
        }

        // ---- scenes ----

        internal static AsyncOperation RequestScene(int buildIndex)
        {
            if (buildIndex < 0 || buildIndex >= scenePaths.Count)
            {
                Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded: it is not in the build settings");
                return new AsyncOperation { done = true };
            }
            pendingScene = buildIndex;
            pendingOperation = new AsyncOperation();
            return pendingOperation;
        }

        internal static int SceneIndex(string pathOrName)
        {
            for (int i = 0; i < scenePaths.Count; ++i)
            {
                if (scenePaths[i] == pathOrName || Scene.NameOf(scenePaths[i]) == pathOrName) return i;
            }
            return -1;
        }

        static void ProcessSceneLoad()
        {
            if (pendingScene < 0) return;
            int index = pendingScene;
            AsyncOperation op = pendingOperation;
            pendingScene = -1;
            pendingOperation = null;
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent is null && !go.dontDestroyOnLoad) pendingDestroy.Add(go);
            }
            ProcessDestroy();
            activeScene = new Scene(index, scenePaths[index]);
            int first = objects.Count;
            ++loading;
            try
            {
                sceneBuilders[index]();
            }
            finally
            {
                --loading;
            }
            foreach (GameObject go in objects.GetRange(first, objects.Count - first))
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb) Wake(mb);
                }
            }
            op.done = true;
        }

        // ---- Instantiate: copies the hierarchy, then the serialized fields ----

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                Serializer.CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            bool wasAsset = buildingAsset;
            buildingAsset = false;
            ++suppress;
            GameObject clone;
            try
            {
                clone = CloneHierarchy(source, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component c && !(c is Transform)) Serializer.CopyFields(c, pair.Value, map);
                }
                clone.name = source.name + "(Clone)";
                if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
            }
            finally
            {
                --suppress;
                buildingAsset = wasAsset;
            }
            if (loading == 0 && clone.activeInHierarchy)
            {
                foreach (MonoBehaviour mb in clone.GetComponentsInChildren<MonoBehaviour>()) Wake(mb);
            }
            return map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.tag = source.tag;
            go.layer = source.layer;
            go.active = source.active;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            // Only the size is copied from a RectTransform, whereas Unity's copy also keeps its
            // anchors and pivot.
            if (source.transform is RectTransform srt) ((RectTransform)go.transform).sizeDelta = srt.sizeDelta;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                map[c] = Attach(go, c.GetType());
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneHierarchy(child.gameObject, map);
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        internal static bool IsKeyDown(KeyCode key) { return keysDown.Contains(key); }
    }

    // Copies serialized fields as Unity's serializer does: public or [SerializeField], not static,
    // readonly or [NonSerialized]; serializable classes, lists and arrays deep, nulls of those
    // replaced by defaults, Object references remapped into the copy.
    internal static class Serializer
    {
        /// <summary>
        /// Unity allows ten levels of nesting. Here, fields nested this deep are not copied and
        /// keep what construction gave them, and a list or array holding such an item is skipped
        /// whole.
        /// </summary>
        const int MaxDepth = 7;

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    if (TryCopy(f.GetValue(from), f.FieldType, map, depth, out object value)) f.SetValue(to, value);
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (value is Object o && map.TryGetValue(o, out Object mapped)) result = mapped;
                return true;
            }
            if (depth >= MaxDepth) return false;
            if (type == typeof(AnimationCurve))
            {
                // Only the keys carry over, whereas Unity's serialized curve also keeps its pre
                // and post wrap modes.
                result = new AnimationCurve(((AnimationCurve)value)?.keys ?? new Keyframe[0]);
                return true;
            }
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                Type element = type.GetElementType();
                var source = (Array)value ?? Array.CreateInstance(element, 0);
                Array copy = Array.CreateInstance(element, source.Length);
                for (int i = 0; i < source.Length; ++i)
                {
                    if (!TryCopy(source.GetValue(i), element, map, depth + 1, out object item)) return false;
                    copy.SetValue(item, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                if (value != null)
                {
                    foreach (object item in (IList)value)
                    {
                        if (!TryCopy(item, element, map, depth + 1, out object itemCopy)) return false;
                        copy.Add(itemCopy);
                    }
                }
                result = copy;
                return true;
            }
            if (IsSerializableClass(type))
            {
                object copy = Activator.CreateInstance(type, true);
                if (value != null) CopyFields(value, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }
    }
}
