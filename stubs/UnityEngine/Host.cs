// Stand-in for the Unity engine's player loop and scene manager, with the host surface that the
// start program (example/) and the tests use: register scenes and prefabs, run frames or seconds,
// feed input, reset everything. The host surface exists only in this stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public enum Phase { Fixed, Update, EndOfFrame }
        internal class PendingInvoke { public MonoBehaviour owner; public string method; public float due; }

        static readonly List<GameObject> live = new List<GameObject>();
        static readonly Stack<List<GameObject>> building = new Stack<List<GameObject>>();
        static readonly List<(Object obj, float due)> toDestroy = new List<(Object, float)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly List<AsyncOperation> asyncOps = new List<AsyncOperation>();
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static int assetDepth;
        static int pendingScene = -1;
        internal static int frame, fixedSteps;
        static float fixedAccum;
        internal static Scene activeScene;

        /// <summary>Per-frame services (tweens, service stand-ins) registered by other stand-ins.</summary>
        public static event Action OnFrame;
        /// <summary>Called by Reset so other stand-ins clear their static state too.</summary>
        public static event Action OnReset;
        /// <summary>Every line written through Debug, and every exception a script threw.</summary>
        public static readonly List<string> Log = new List<string>();
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool Quit { get; internal set; }
        public static bool Echo = true;
        public static float FrameTime = 1f / 30f;

        // ---------------------------------------------------------------- registration
        public static void RegisterScene(int buildIndex, string name, Action build) { scenes[buildIndex] = (name, build); }
        internal static int SceneIndex(string name) => scenes.First(s => s.Value.name == name).Key;

        /// <summary>Builds an asset (a prefab): objects made inside get no Awake and no frames.</summary>
        public static GameObject Asset(Func<GameObject> build)
        {
            assetDepth++;
            try { return build(); } finally { assetDepth--; }
        }
        public static void RegisterPrefab(GameObject prefab) { prefabs[prefab.name] = prefab; }
        public static GameObject Prefab(string name) => prefabs.TryGetValue(name, out var p) ? p : null;

        // ---------------------------------------------------------------- running
        /// <summary>Loads a scene at once (as the player does for scene 0 at start).</summary>
        public static void Start(int sceneIndex) { pendingScene = sceneIndex; DoSceneLoad(); }

        public static void RunSeconds(float seconds)
        {
            int n = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < n && !Quit; i++) Frame(FrameTime);
        }
        public static void RunFrames(int n) { for (int i = 0; i < n && !Quit; i++) Frame(FrameTime); }

        public static void Frame(float dt)
        {
            frame++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            // Unlike Unity, deltaTime has no maximum here, so a long dt is added to time in full,
            // and the loop below runs every fixed step that fits in it.
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount = frame;

            RunStarts();
            fixedAccum += Time.deltaTime;
            while (fixedAccum >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccum -= Time.fixedDeltaTime;
                fixedSteps++;
                foreach (var mb in Behaviours()) if (mb.started) Call(mb, "FixedUpdate");
                Physics2D.Step();
                Resume(Phase.Fixed);
            }
            RunStarts();
            foreach (var mb in Behaviours()) if (mb.started) Call(mb, "Update");
            Resume(Phase.Update);
            foreach (var inv in invokes.Where(i => i.due <= Time.time).ToList())
            {
                invokes.Remove(inv);
                if (!inv.owner.destroyed) Guard(() => Reflect.Method(inv.owner.GetType(), inv.method)?.Invoke(inv.owner, null));
            }
            Guard(() => OnFrame?.Invoke());
            foreach (var mb in Behaviours()) if (mb.started) Call(mb, "LateUpdate");
            Resume(Phase.EndOfFrame);
            Input.EndFrame();

            DestroyDue();
            coroutines.RemoveAll(c => c.done);
            foreach (var op in asyncOps.ToList())
            {
                // Progress rises 0.45 a frame, so it reaches 0.9 on the second frame. Activation
                // follows on the next frame if allowSceneActivation is set, whatever the scene's
                // size, and isDone turns true only after DoSceneLoad has built the scene.
                if (op.progress < 0.9f) op.progress = Math.Min(0.9f, op.progress + 0.45f);
                else if (op.allowSceneActivation) { asyncOps.Remove(op); pendingScene = op.scene; activating = op; }
            }
            if (pendingScene >= 0) DoSceneLoad();
        }

        static void DestroyDue()
        {
            foreach (var d in toDestroy.Where(d => d.due <= Time.time).ToList()) { toDestroy.Remove(d); DestroyNow(d.obj); }
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            live.ToList().SelectMany(g => g.components.ToList()).OfType<MonoBehaviour>()
                .Where(mb => !mb.destroyed && mb.enabledField && mb.gameObject.activeInHierarchy).ToList();

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var todo = Behaviours().Where(mb => mb.awoken && !mb.started).ToList();
                if (todo.Count == 0) return;
                foreach (var mb in todo)
                {
                    if (mb.destroyed || mb.started) continue;
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
        }

        static void Resume(Phase phase)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                bool ready;
                try { ready = c.Ready(phase); } catch (Exception ex) { Report(ex); c.done = true; continue; }
                if (ready) c.Step();
            }
        }

        // ---------------------------------------------------------------- lifecycle
        internal static void Created(GameObject go)
        {
            if (assetDepth > 0) { go.isAsset = true; return; }
            if (building.Count > 0) building.Peek().Add(go);
            else { go.live = true; live.Add(go); }
        }

        internal static void BeginBuild() { building.Push(new List<GameObject>()); }
        internal static void EndBuild()
        {
            var made = building.Pop();
            foreach (var go in made) { go.live = true; live.Add(go); }
            foreach (var go in made)
                if (go.activeInHierarchy)
                    foreach (var mb in go.components.OfType<MonoBehaviour>().ToList()) Wake(mb);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && c.gameObject.live && c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (!mb.destroyed && mb.enabledField && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (!go.live) return;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (active) Wake(mb);
                else if (mb.awoken && mb.enabledField && !mb.destroyed) { Call(mb, "OnDisable"); StopCoroutinesOf(mb); }
                else StopCoroutinesOf(mb);
            }
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, active);
        }

        static void StopCoroutinesOf(MonoBehaviour mb) { foreach (var c in coroutines.Where(c => ReferenceEquals(c.owner, mb))) c.done = true; }

        internal static void Call(MonoBehaviour mb, string message)
        {
            var m = Reflect.Method(mb.GetType(), message);
            if (m == null || m.GetParameters().Length != 0) return;
            Guard(() =>
            {
                var r = m.Invoke(mb, null);
                if (r is System.Collections.IEnumerator e) mb.StartCoroutine(e);
            });
        }

        public static void Guard(Action a)
        {
            try { a(); }
            catch (System.Reflection.TargetInvocationException ex) { Report(ex.InnerException ?? ex); }
            catch (Exception ex) { Report(ex); }
        }
        internal static void Report(Exception ex)
        {
            while (ex is System.Reflection.TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            Errors.Add(ex);
            Debug.LogError(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            // Destroying a prefab asset is ignored here without a message; Unity logs an error
            // that refuses to destroy assets.
            if (obj is GameObject g && g.isAsset) return;
            toDestroy.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                {
                    if (mb.destroyed) continue;
                    if (active && mb.awoken && mb.enabledField) Call(mb, "OnDisable");
                    if (mb.awoken) Call(mb, "OnDestroy");
                    StopCoroutinesOf(mb);
                }
                foreach (var c in go.components) c.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = true;
                live.Remove(go);
                Physics2D.Forget(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.awoken && mb.enabledField && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                    if (mb.awoken) Call(mb, "OnDestroy");
                    StopCoroutinesOf(mb);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        internal static IEnumerable<GameObject> Live() => live.Where(g => !g.destroyed).ToList();
        public static IEnumerable<GameObject> Objects => Live();

        // ---------------------------------------------------------------- scenes
        internal static void RequestScene(int index) { pendingScene = index; }

        static void DoSceneLoad()
        {
            int index = pendingScene;
            pendingScene = -1;
            if (!scenes.ContainsKey(index)) { Debug.LogError("Scene " + index + " couldn't be loaded because it has not been added to the build settings"); return; }
            foreach (var go in live.Where(g => g.transform.parent == null && !g.dontDestroy).ToList()) DestroyNow(go);
            activeScene = new Scene(index, scenes[index].name);
            BeginBuild();
            try { scenes[index].build(); }
            catch (Exception ex) { Report(ex); }
            finally { EndBuild(); }
            DestroyDue(); // an object destroyed in its Awake during the load never gets Start
            if (activating != null) { activating.isDone = true; activating.progress = 1f; activating = null; }
        }
        static AsyncOperation activating;

        // ---------------------------------------------------------------- quitting and resetting
        internal static void RequestQuit()
        {
            if (Quit) return;
            foreach (var mb in live.ToList().SelectMany(g => g.components.ToList()).OfType<MonoBehaviour>().Where(m => m.awoken && !m.destroyed))
                Call(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
            // Objects are not destroyed here, so OnDisable and OnDestroy do not run on quit as
            // they do in Unity; frames stop only because RunSeconds and RunFrames test Quit.
            Quit = true;
        }

        /// <summary>Clears every object, scene, time and input state, as if the program started anew.</summary>
        public static void Reset()
        {
            foreach (var go in live.Where(g => g.transform.parent == null).ToList()) Guard(() => DestroyNow(go));
            foreach (var go in live) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            live.Clear(); building.Clear(); toDestroy.Clear(); coroutines.Clear(); invokes.Clear(); asyncOps.Clear(); activating = null;
            scenes.Clear(); prefabs.Clear(); Log.Clear(); Errors.Clear();
            pendingScene = -1; frame = 0; fixedSteps = 0; fixedAccum = 0; Quit = false;
            Time.time = Time.unscaledTime = Time.deltaTime = 0; Time.timeScale = 1;
            activeScene = default;
            Input.Reset();
            Physics2D.Reset();
            PlayerPrefs.Reload();
            OnReset?.Invoke();
        }

        // ---------------------------------------------------------------- input feed
        public static void KeyDown(KeyCode key) => Input.Press(key);
        public static void SetAxis(string axis, float value) => Input.axes[axis] = value;
        public static void SetMouse(Vector3 position) => Input.mousePosition = position;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int scene;
        public bool allowSceneActivation = true;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(int index, string name) { buildIndex = index; this.name = name; }
        public int buildIndex { get; }
        public string name { get; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => Host.activeScene;
        public static void LoadScene(int index) => Host.RequestScene(index);
        /// <summary>
        /// An unregistered name makes First throw InvalidOperationException here, where Unity only
        /// logs that the scene is not in the build settings; LoadSceneAsync by name does the same.
        /// </summary>
        public static void LoadScene(string name) => Host.RequestScene(Host.SceneIndex(name));
        public static AsyncOperation LoadSceneAsync(int index)
        {
            var op = new AsyncOperation { scene = index };
            Host.asyncOps.Add(op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(Host.SceneIndex(name));
    }
}
