using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;

/// <summary>Runs the game as the start program does, with a fresh save folder per test.</summary>
public static class Game
{
    public static string DataDir;

    /// <summary>A first run: fresh saves, every engine and game static cleared, scenes registered.</summary>
    public static void Fresh(int seed = 1)
    {
        if (DataDir != null && Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
        DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", DataDir);
        Environment.SetEnvironmentVariable("WWW_HOST", "127.0.0.1:9");
        Boot(seed);
    }

    /// <summary>Quits and starts the program again on the same saves.</summary>
    public static void Restart(int seed = 1)
    {
        UnityEngine.Application.Quit();
        Boot(seed);
    }

    static void Boot(int seed)
    {
        Host.Echo = false;
        Host.Reset();
        ResetStatics();
        UnityEngine.Random.InitState(seed);
        Scenes.RegisterAll();
    }

    static System.Collections.Generic.List<(FieldInfo field, object value)> pristine;

    /// <summary>The game's own statics outlive a scene (as in Unity); a new process starts them
    /// anew, so they are put back to the values they had before the first test touched them.</summary>
    static void ResetStatics()
    {
        if (pristine == null)
        {
            pristine = new System.Collections.Generic.List<(FieldInfo, object)>();
            foreach (var t in typeof(GameController).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsLiteral && !f.IsInitOnly) pristine.Add((f, f.GetValue(null)));
            }
        }
        foreach (var (f, v) in pristine) f.SetValue(null, v);
    }

    /// <summary>From the intro to the menu (first run: answers the child-mode question with No).</summary>
    public static void ToMenu(int scene = 0)
    {
        Host.Start(scene);
        Host.RunSeconds(9);
        var child = Find("Menu/ChildModePanel");
        if (child != null && child.activeSelf) Do("click Menu/ChildModePanel/No");
    }

    /// <summary>From the menu into the mission of the highest unlocked level.</summary>
    public static void ToMission()
    {
        Do("click Menu/StartPanel/Play");
        Do("click Menu/MapPanel/Deploy");
        Do("click Menu/ReadyPanel/Go");
        Host.RunSeconds(4);
    }

    public static void Do(string command) => Program.Run(command);
    public static GameObject Find(string path) => Program.Find(path);
    public static T Get<T>(string path) => Find(path).GetComponent<T>();
    public static string Text(string path) => Get<UnityEngine.UI.Text>(path).text;
    public static bool Active(string path) => Find(path)?.activeInHierarchy ?? false;
    public static bool Logged(string part) => Host.Log.Any(l => l.Contains(part));
    public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    public static SaveAndLoad Save => SaveAndLoad.instance;
}

/// <summary>Mission helpers: reach a level's mission through the menu, quiet the spawner, place enemies.</summary>
public static class Mission
{
    public static void Enter(int level)
    {
        Game.Fresh();
        Game.ToMenu();
        if (Game.Save.gameLevel < level) Game.Save.gameLevel = level;
        Game.Do("click Menu/StartPanel/Play");
        Game.Do("call StartSceneUIManager.ChapterOrStage " + (level + 1));
        Game.Do("click Menu/MapPanel/Deploy");
        Game.Do("click Menu/ReadyPanel/Go");
        Host.RunSeconds(4);
        SkipOffer();
    }

    /// <summary>A mission may offer items for a video 5 s in (24%); the tests that don't look at it turn it down.</summary>
    public static void SkipOffer()
    {
        Host.RunSeconds(5);
        if (Game.Active("HUD/OfferPanel")) Game.Do("click HUD/OfferPanel/Skip");
    }

    /// <summary>No more waves; the enemies already out are removed.</summary>
    public static void Quiet()
    {
        EnemySpawn.instance.normalEnemyCount = 0;
        foreach (var e in System.Linq.Enumerable.ToList(System.Linq.Enumerable.SelectMany(Host.Objects, g => g.GetComponents<EnemyHealth>()))) UnityEngine.Object.Destroy(e.gameObject);
        Host.RunFrames(1);
    }

    public static GameObject Enemy(string prefab, float x, float y)
    {
        var e = UnityEngine.Object.Instantiate(Host.Prefab(prefab), new Vector3(x, y, 0), Quaternion.identity);
        e.GetComponent<EnemyHealth>().fullHealth = EnemySpawn.instance.enemyHealth;
        return e;
    }

    public static Player Player => GameController.playerClass;
    public static void Shoot(float seconds)
    {
        Game.Do("press HUD/Shoot");
        Host.RunSeconds(seconds);
        Game.Do("release HUD/Shoot");
    }
    public static float Health(GameObject c) => c.transform.GetChild(0).GetChild(0).localScale.x;
}
