using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Godot;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as the host starts it, with a user data folder of its own, against one Firebase stand-in in this process.
/// </summary>
public class Game
{
    public static readonly FirebaseServer Server;
    public readonly SceneTree Tree;
    public readonly string UserData;

    static Game()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Server = new FirebaseServer(port);
        Environment.SetEnvironmentVariable("GODOT_HTTP_ORIGIN", $"http://127.0.0.1:{port}");
    }

    public Game(Action<Node> beforeMainScene = null, string userData = null)
    {
        // As in the engine, a request awaited by the game's async void methods may never be answered: the test
        // does not wait for them, as xunit's own context would.
        SynchronizationContext.SetSynchronizationContext(null);
        UserData = userData ?? Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("GODOT_USER_DATA", UserData);
        Tree = Host.Start(beforeMainScene);
    }

    public Node Node(string path) => Tree.Root.GetNode(path);
    public T Node<T>(string path) where T : class => Tree.Root.GetNode<T>(path);
    public bool Has(string path) => Tree.Root.HasNode(path);
    public object Global(string name) => Node("/root/global_variables").Get(name);
    public string Animation(string path) => Node<AnimationPlayer>(path).CurrentAnimation;

    /// <summary>Input lines, as typed into the host.</summary>
    public void Run(params string[] lines)
    {
        foreach (string line in lines) Host.Run(Tree, line);
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++) Tree.Frame(1f / 60);
    }

    /// <summary>Runs frames until done, as the host's loop would while a request is on its way.</summary>
    public void Until(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out");
            Frames(1);
            Thread.Sleep(2);
        }
    }

    public string SignedIn()
    {
        Until(() => (string)Global("player_local_id") != "");
        return (string)Global("player_local_id");
    }

    /// <summary>A power-up from Utils' scenes (0 shield, 1 explosion, 2 shrink, 3 slow), put in PowerUps as a spawner does.</summary>
    public KinematicBody2D PowerUp(int kind, float x = 720, float y = -1000)
    {
        var scene = (PackedScene)Node("/root/Utils").Call("GetSceneByName", "powerups", kind);
        var powerUp = (KinematicBody2D)scene.Instance();
        powerUp.Position = new Vector2(x, y);
        Node("/root/main_scene/pickups/PowerUps").AddChild(powerUp);
        return powerUp;
    }
}
