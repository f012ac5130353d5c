using System;
using System.IO;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using Xunit;

// The scene is one process-wide engine, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A game started from the example's scene, driven by its typed commands.
public class TestGame
{
    public readonly Host Host;

    public TestGame()
    {
        // A fixed seed makes random rolls, such as spawner picks and logged numbers, repeat on
        // every run.
        UnityEngine.Random.InitState(7);
        Host = new Host();
    }
    public GameScene Scene => Host.Scene;
    public GameObject Player => Host.Player;
    public GameManager GameManager => Scene.GameManager.GetComponent<GameManager>();

    public static TestGame Hosted(string name = "Ada")
    {
        var game = new TestGame();
        // The short wait lets the player spawn before the caller looks at it.
        game.Do("type PlayerNameInput " + name, "click HostBtn", "wait 0.1");
        return game;
    }

    public TestGame Do(params string[] commands)
    {
        foreach (string command in commands) Host.Execute(command);
        return this;
    }

    // What the console shows while the action runs.
    public static string Logged(Action action)
    {
        // The finally block restores the console even when the action throws, so later tests are
        // not left writing into this log.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    public static GameObject Find(string name) => GameObject.Find(name);
    public static T Get<T>(string name) => Find(name).GetComponent<T>();
    public static GameObject[] Named(string prefix) => Engine.SceneObjects.Where(o => o.name.StartsWith(prefix)).ToArray();
    /// <summary>
    /// Finds one segment at a time. A missing segment gives null, and the next Find then throws.
    /// </summary>
    public Transform PlayerPart(string path) => path.Split('/').Aggregate(Player.transform, (t, n) => t.Find(n));

    // Earns bolts the way a machine pays them.
    public void GiveBolts(int bolts)
    {
        GameManager.AddBolts(bolts);
        // The wait lets the added bolts sync before they are spent.
        Do("wait 0.02");
    }

    // Builds a machine or generator from its prefab where the server would, as BuildObjectServerRpc does.
    public GameObject Place(GameObject prefab, Vector3 position)
    {
        GameObject built = UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity);
        // Spawn(true) ties the object's destruction to the scene.
        built.GetComponent<NetworkObject>().Spawn(true);
        // The wait lets generators see the new object before the caller interacts.
        Do("wait 0.04");
        return built;
    }
}
