// The start: loads scene 0 (or the scene named by the first argument: 1 the menu, "test"
// EditorTestGame's scene), then reads typed commands from standard input and drives the engine
// stand-in's loop with them. Everything the game logs is printed.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using UnityEngine;
using Pointer = UnityEngine.EventSystems.Pointer;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Console front end for the game. Main registers the scenes, loads one, and then passes each
    /// typed line to Run. Each command either drives input or advances frames through Host, or it
    /// prints objects found by path.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed by the help command. It also lists the start arguments.
        /// </summary>
        const string Help = @"commands:
  wait <seconds>            run the game loop for that long (frames of 1/30 s)
  click <path>              tap a button, toggle or clickable object (path: Root/Child/..., or a unique name)
  press <path> | release <path>   touch down / lift on an object (the shoot button)
  call <Component>.<Method> [args]  call a UI handler with its argument, as the inspector would wire it
  key <KeyCode>             press a key for one frame (e.g. key Escape)
  axis <Horizontal|Vertical> <value>   hold a movement axis (0 to release)
  mouse <x> <y>             move the pointer (map drags)
  show <path>               an object's state and text
  tree [path] [depth]       the object hierarchy
  scene                     the active scene
  standin <partner|partnerspawns|leave|openroom|masterloads|offline|online|adfail|adskip|unityfail|unityskip>   what the outside world does
  quit
start: dotnet run --project example [-- 1 | -- test]   the intro; 1 the menu (the missions are reached from it); test EditorTestGame's scene";

        /// <summary>
        /// Local HTTP listener that answers the reachability check. It is null until Online first
        /// runs, and Main stops it on exit.
        /// </summary>
        static HttpListener web;

        public static void Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            // Scenes and prefabs must be registered before Host.Start picks a scene by index.
            Scenes.RegisterAll();
            // If WWW_HOST is already set in the environment, that value is used as it is.
            // Otherwise a local listener is started and its address is stored there.
            if (Environment.GetEnvironmentVariable("WWW_HOST") == null) Online();
            int scene = 0;
            // "test" maps to Scenes.TestScene (44). Any other argument must be an integer scene
            // index. It is parsed outside the command loop's try, so a bad argument stops Main
            // before the prompt.
            if (args.Length > 0) scene = args[0] == "test" ? Scenes.TestScene : int.Parse(args[0]);
            Host.Start(scene);
            // One frame runs before the prompt, so the scene name printed is the one active after
            // that frame.
            Host.RunFrames(1);
            Console.WriteLine("> scene " + SceneManager.GetActiveScene().name + " (type help)");
            string line;
            // Commands are read until the game quits or input ends, so a piped script runs through
            // and the program exits.
            while (!Host.Quit && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and lines starting with # are skipped, so command scripts can carry
                // comments.
                if (line.Length == 0 || line.StartsWith("#")) continue;
                // A failing command prints its message after "!", and the loop goes on with the
                // next line.
                try { Run(line); }
                catch (Exception ex) { Console.WriteLine("! " + ex.Message); }
            }
            // At the end of input, the game is asked to quit if it has not quit already. Then the
            // listener is stopped.
            if (!Host.Quit) Application.Quit();
            web?.Stop();
        }

        /// <summary>Answers the game's reachability check from this machine.</summary>
        static void Online()
        {
            // The listener is made only once. Later calls, from the standin online command, just
            // point WWW_HOST back at it.
            if (web == null)
            {
                // Binding a TcpListener to port 0 lets the system choose a free port. It is
                // released at once so that HttpListener can take the same number.
                var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                l.Start(); int port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
                web = new HttpListener();
                web.Prefixes.Add("http://127.0.0.1:" + port + "/");
                web.Start();
                web.BeginGetContext(Serve, null);
                webHost = "127.0.0.1:" + port;
            }
            Environment.SetEnvironmentVariable("WWW_HOST", webHost);
        }
        static string webHost;
        /// <summary>
        /// Handles each request. It re-arms BeginGetContext first so the next request can be
        /// accepted, then answers "ok" whatever the path or method. Any exception is swallowed,
        /// including the one EndGetContext raises once web has been stopped.
        /// </summary>
        static void Serve(IAsyncResult r)
        {
            try
            {
                var ctx = web.EndGetContext(r);
                web.BeginGetContext(Serve, null);
                var body = System.Text.Encoding.UTF8.GetBytes("ok");
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Splits at the first space only. The command word is case-insensitive; the rest is
        /// trimmed and passed on whole, so a path given to click or show may contain spaces.
        /// </summary>
        public static void Run(string line)
        {
            var parts = line.Split(' ', 2);
            string cmd = parts[0].ToLowerInvariant(), rest = parts.Length > 1 ? parts[1].Trim() : "";
            switch (cmd)
            {
                case "help": Console.WriteLine(Help); break;
                // Invariant culture makes "0.5" parse the same under any locale.
                case "wait": Host.RunSeconds(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                // Commands that act on the game run one frame afterwards, so their effect is
                // processed before the next command. The axis and mouse commands only set held
                // state and advance no time.
                case "click": Pointer.Click(Need(rest)); Host.RunFrames(1); break;
                case "press": Pointer.Press(Need(rest)); Host.RunFrames(1); break;
                case "release": Pointer.Release(Need(rest)); Host.RunFrames(1); break;
                case "call": Call(rest); Host.RunFrames(1); break;
                // Key names are matched to KeyCode case-insensitively, so "escape" works as well
                // as "Escape".
                case "key": Host.KeyDown((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); Host.RunFrames(1); break;
                case "axis": { var a = rest.Split(' '); Host.SetAxis(a[0], float.Parse(a[1], CultureInfo.InvariantCulture)); break; }
                case "mouse": { var a = rest.Split(' '); Host.SetMouse(new Vector3(float.Parse(a[0], CultureInfo.InvariantCulture), float.Parse(a[1], CultureInfo.InvariantCulture), 0)); break; }
                case "show": Console.WriteLine(Describe(Need(rest))); break;
                case "tree": Tree(rest); break;
                case "scene": Console.WriteLine("> scene " + SceneManager.GetActiveScene().name); break;
                case "standin": StandIn(rest); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine("! unknown command (type help)"); break;
            }
        }

        /// <summary>
        /// Each word raises one simulated outside event or sets an outcome. partnerspawns and
        /// masterloads read CharacterManager.instance and GameController, so they need a scene
        /// where those exist.
        /// </summary>
        static void StandIn(string what)
        {
            switch (what)
            {
                case "partner": PhotonNetwork.StandIn.PartnerJoins(); break;
                case "leave": PhotonNetwork.StandIn.PartnerLeaves(); break;
                case "openroom": PhotonNetwork.StandIn.OpenRoomElsewhere(); break;
                case "partnerspawns": PhotonNetwork.StandIn.PartnerInstantiates(CharacterManager.instance.playerObject.name, GameController.instance.startPosition); break;
                case "masterloads": PhotonNetwork.StandIn.MasterLoadsScene((int)GameController.sceneNumber); break;
                // offline points WWW_HOST at an address other than the local listener, which keeps
                // running. online points it back.
                case "offline": Environment.SetEnvironmentVariable("WWW_HOST", "127.0.0.1:9"); break;
                case "online": Online(); break;
                case "adfail": TaplighInterface.NextLoad = LoadErrorStatus.NO_AD_AVAILABLE; break;
                case "adskip": TaplighInterface.NextShow = AdResult.AD_VIDEO_CLOSED_ON_VIEW; break;
                case "unityfail": UnityEngine.Advertisements.Advertisement.NextResult = UnityEngine.Advertisements.ShowResult.Failed; break;
                case "unityskip": UnityEngine.Advertisements.Advertisement.NextResult = UnityEngine.Advertisements.ShowResult.Skipped; break;
                default: Console.WriteLine("! unknown stand-in event"); break;
            }
        }

        /// <summary>Finds an object by a path from a root ("Menu/StartPanel/Play") or by a unique name.</summary>
        public static GameObject Find(string path)
        {
            // Root objects named after the first segment are tried active ones first (true sorts
            // above false in descending order). The rest of the path is resolved under each root
            // with Transform.Find.
            var names = path.Split('/');
            var roots = Host.Objects.Where(g => g.transform.parent == null && g.name == names[0]).OrderByDescending(g => g.activeInHierarchy);
            foreach (var root in roots)
            {
                var t = names.Length == 1 ? root.transform : root.transform.Find(string.Join("/", names.Skip(1)));
                if (t != null) return t.gameObject;
            }
            // Only a single name falls back to a search over every object, again preferring active
            // ones. A path with several segments and no matching root gives null.
            if (names.Length == 1) return Host.Objects.Where(g => g.name == path).OrderByDescending(g => g.activeInHierarchy).FirstOrDefault();
            return null;
        }

        /// <summary>
        /// Turns a missing object into an exception, which Main prints as "! no object ...".
        /// </summary>
        static GameObject Need(string path) => Find(path) ?? throw new ArgumentException("no object " + path);

        /// <summary>
        /// The format is "Type.Method [argument]", for example "StartSceneUIManager.SetChildMode
        /// 1". The component is found by its short class name, with active and enabled ones first.
        /// </summary>
        static void Call(string rest)
        {
            var parts = rest.Split(' ', 2);
            var dot = parts[0].LastIndexOf('.');
            string type = parts[0].Substring(0, dot), method = parts[0].Substring(dot + 1);
            var target = Host.Objects.SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(c => c.GetType().Name == type)
                .OrderByDescending(c => c.isActiveAndEnabled).FirstOrDefault() ?? throw new ArgumentException("no component " + type);
            // The method is chosen by name and parameter count: one parameter when an argument was
            // given, none otherwise. Among overloads with that count, the first one reflection
            // returns is used.
            var m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).First(x => x.Name == method && x.GetParameters().Length == (parts.Length > 1 ? 1 : 0));
            object[] args = null;
            if (parts.Length > 1)
            {
                var p = m.GetParameters()[0].ParameterType;
                var a = parts[1];
                // The single argument is converted from text by the parameter's type. Transform
                // and GameObject arguments are object paths resolved with Need. Any other
                // parameter type is rejected.
                args = new[] { p == typeof(string) ? a : p == typeof(int) ? int.Parse(a) : p == typeof(bool) ? bool.Parse(a) : p == typeof(float) ? float.Parse(a, CultureInfo.InvariantCulture)
                    : p == typeof(Transform) ? Need(a).transform : p == typeof(GameObject) ? (object)Need(a) : throw new ArgumentException("argument type " + p.Name) };
            }
            // The call runs inside Host.Guard. A returned IEnumerator is started as a coroutine on
            // the same component; otherwise a coroutine handler's body would never run.
            Host.Guard(() =>
            {
                var r = m.Invoke(target, args);
                if (r is System.Collections.IEnumerator e) target.StartCoroutine(e);
            });
        }

        /// <summary>
        /// Builds a one-line summary: name, active state, world position to two decimals, then a
        /// note for each component of a known kind.
        /// </summary>
        public static string Describe(GameObject go)
        {
            var s = new System.Text.StringBuilder(go.name + ": " + (go.activeInHierarchy ? "active" : "inactive"));
            var p = go.transform.localPosition;
            s.Append(string.Format(CultureInfo.InvariantCulture, " at ({0:0.##}, {1:0.##})", go.transform.position.x, go.transform.position.y));
            foreach (var c in go.GetComponents<Component>())
            {
                // The first matching case wins. Text, Image, Button and Toggle are therefore
                // caught before the general MonoBehaviour case and get their own notes instead of
                // a bracketed type name.
                switch (c)
                {
                    // Alpha is printed only when the text is partly or fully transparent, as with
                    // the HUD's Finish text, which starts at alpha 0.
                    case Text t: s.Append(" text=\"" + t.text + "\""); if (t.color.a < 1) s.Append(string.Format(CultureInfo.InvariantCulture, " alpha={0:0.##}", t.color.a)); break;
                    case Image i: s.Append(" image=" + (i.sprite != null ? i.sprite.name : "none") + string.Format(CultureInfo.InvariantCulture, " fill={0:0.##}", i.fillAmount)); break;
                    case Button b: s.Append(" button" + (b.interactable ? "" : "(disabled)")); break;
                    case Toggle t: s.Append(" toggle=" + (t.isOn ? "on" : "off") + (t.interactable ? "" : "(locked)")); break;
                    case TextMesh tm: s.Append(" textmesh=\"" + tm.text + "\""); break;
                    // Shows layers 0 and 1. On a player prefab these are the movement layer and
                    // the action layer.
                    case Animator a: s.Append(" anim=" + State(a, 0) + "/" + State(a, 1)); break;
                    case Transform _: break;
                    case MonoBehaviour mb: s.Append(" [" + mb.GetType().Name + "]"); break;
                }
            }
            return s.ToString();
        }

        /// <summary>
        /// Reads the non-public stateName field of AnimatorStateInfo by reflection, and returns "-"
        /// when it holds null.
        /// </summary>
        static string State(Animator a, int layer)
        {
            var f = typeof(AnimatorStateInfo).GetField("stateName", BindingFlags.Instance | BindingFlags.NonPublic);
            return (string)f.GetValue(a.GetCurrentAnimatorStateInfo(layer)) ?? "-";
        }

        static void Tree(string rest)
        {
            var a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // With no arguments, every root is printed to depth 2. One integer prints every root
            // to that depth. One name prints that object to depth 2. A name and an integer print
            // that object to that depth; for example, "tree Menu 1" prints Menu and its children.
            int depth = a.Length > 1 ? int.Parse(a[1]) : a.Length == 1 && int.TryParse(a[0], out var d) ? d : 2;
            var roots = a.Length > 0 && !int.TryParse(a[0], out _) ? new[] { Need(a[0]) } : Host.Objects.Where(g => g.transform.parent == null).ToArray();
            foreach (var r in roots) Print(r.transform, 0, depth);
        }

        /// <summary>
        /// indent counts levels below the starting object. Children are printed while indent &lt;
        /// depth, so depth 2 shows three levels, including inactive objects.
        /// </summary>
        static void Print(Transform t, int indent, int depth)
        {
            Console.WriteLine(new string(' ', indent * 2) + Describe(t.gameObject));
            if (indent < depth) foreach (Transform c in t) Print(c, indent + 1, depth);
        }
    }
}
