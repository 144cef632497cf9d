// The host: does the engine's part for the game's scripts. It registers what each scene holds (the .tscn files are
// not in this source), adds the autoloads and the main scene, runs 60 frames a second and takes input lines:
//   frames N                      let N frames pass before the next line
//   emit PATH SIGNAL [ARG-PATH..] emit a signal as the engine would (a touch, a contact), nodes as arguments
//   set PATH MEMBER VALUE         set a member (typing, a slider)
//   open SCENE-PATH               add a scene under /root
//   free PATH                     free a node
//   tree                          print the screen: each node with position, text, value, volume and animation
//   quit                          (also at the end of the input)
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using Godot;
using Scenes.GUI.Settings;
using SpaceRider.scenes;
using SpaceRider.scenes.addons;
using SpaceRider.scenes.AI;
using SpaceRider.scenes.GUI;
using SpaceRider.scenes.GUI.ScoreBoard;
using SpaceRider.scenes.pickups;
using SpaceRider.scenes.pickups.PowerUps;
using SpaceRider.scenes.player;
using SpaceRider.scripts;

/// <summary>
/// Everything is static; Main owns the one SceneTree and passes it to Run and Open.
/// </summary>
public static class Host
{
    public const string MainScene = "res://scenes/main_scene.tscn";

    /// <summary>
    /// Children are attached while the new node has no tree, so AddChild only links them; their
    /// _Ready runs later, children first, once the built node is added under /root.
    /// </summary>
    static T Make<T>(string name, params Node[] children) where T : Node, new()
    {
        var node = new T { Name = name };
        foreach (Node child in children) node.AddChild(child);
        return node;
    }

    static T At<T>(this T node, float x, float y) where T : Node2D
    {
        node.Position = new Vector2(x, y);
        return node;
    }

    static void Scene(string path, Func<Node> build) => PackedScene.Registered["res://scenes/" + path] = build;

    static Node PowerUp<T>() where T : PowerUp, new() => Make<T>(typeof(T).Name, Make<Area2D>("PowerUpArea"),
        Make<Sprite>("Sprite", Make<AnimationPlayer>("AnimationPlayer")), Make<AudioStreamPlayer>("PowerUpSound"),
        Make<VisibilityNotifier2D>("VisibilityNotifier2D"));

    public static void RegisterScenes()
    {
        Scene("main_scene.tscn", () =>
        {
            Trail trail = Make<Trail>("Trail");
            // A path of ".." makes the trail's target its parent, the player it is added under.
            trail.Set("TargetPath", (NodePath)"..");
            // The checkpoint at (0, -530) and the star at (720, -530) match
            // Utils.GetPositionByName at score 0: (0 + 1) * -530; higher means more negative y.
            return Make<MainScene>("main_scene",
                Make<Player>("player", trail, Make<AnimationPlayer>("AnimationPlayer")).At(720, 0),
                Make<Position2D>("height_progress"),
                Make<HTTPRequest>("HTTPRequest"),
                Make<AudioStreamPlayer>("background_music"),
                Make<Node2D>("pickups",
                    Make<ScoreCheckpoint>("score_checkpoint").At(0, -530),
                    Make<Sprite>("star").At(720, -530),
                    Make<HighestScoreCheck>("HighestScoreCheck", Make<AnimationPlayer>("checkpoint_animation"),
                        Make<AudioStreamPlayer>("checkpoint_sound"), Make<CollisionShape2D>("CollisionShape2D")).At(720, 0),
                    Make<PowerUpsSpawner>("PowerUpsSpawner").At(720, -4000),
                    Make<PowerUpsSpawner>("PowerUpsSpawner2").At(720, -12000),
                    Make<Node2D>("PowerUps")),
                Make<UnlimitedEnemies>("UnlimitedEnemies", Make<Position2D>("LeftEnemiesGen").At(-620, 0),
                    Make<Position2D>("RightEnemiesGen").At(620, 0)).At(720, -1000),
                Make<EnemiesController>("EnemiesController"),
                Make<PlayerController>("PlayerController"),
                Make<ShipStand>("ShipStand", Make<Area2D>("HolderArea"), Make<AnimationPlayer>("AnimationPlayer")).At(720, 100),
                Make<PlanetWithAsteroid>("PlanetWithAsteroid", Make<AnimationPlayer>("AnimationPlayer")).At(300, -2500),
                Make<Sparkle>("Sparkle", Make<VisibilityNotifier2D>("Notifier")).At(1100, -800));
        });
        // GUI._Ready looks these buttons up by name, so renaming one here makes its GetNode fail
        // and its Connect throw.
        Scene("GUI/GUI.tscn", () => Make<GUI>("GUI", Make<TouchScreenButton>("ScoreBoardBtn"),
            Make<TouchScreenButton>("SettingsBtn"), Make<AnimationPlayer>("AnimationPlayer")));
        Scene("GUI/ScoreBoard/ScoreBoard.tscn", () => Make<ScoreBoard>("ScoreBoard",
            Make<Sprite>("Background", Make<VBoxContainer>("ParentContainer", Make<HBoxContainer>("Header")),
                Make<TouchScreenButton>("CloseBtn"), Make<TouchScreenButton>("SaveButton"), Make<LineEdit>("Name"),
                new Label { Name = "wait", Text = "Loading..." }),
            Make<AnimationPlayer>("WrondTextAnimation"), Make<HTTPRequest>("HTTPRequest")));
        Scene("GUI/ScoreBoard/OneUserData.tscn", () => Make<OneUserData>("OneUserData", Make<Label>("Rank"),
            Make<Label>("Name"), Make<Label>("Score"), Make<AnimationPlayer>("BounceAnimation")));
        Scene("GUI/Settings/Settings.tscn", () => Make<Settings>("Settings", Make<Sprite>("Background",
            Make<TouchScreenButton>("CloseBtn"), Make<HSlider>("SoundSlider"), Make<HSlider>("MusicSlider"))));
        Scene("addons/LoadingScreen.tscn", () => Make<LoadingScreen>("LoadingScreen", Make<AnimationPlayer>("AnimationPlayer")));
        Scene("player/PlayerShield.tscn", () => Make<PlayerShield>("PlayerShield", Make<AnimationPlayer>("AnimationPlayer")));
        Scene("pickups/PowerUps/Explosion.tscn", () => Make<Explosion>("Explosion", Make<AnimationPlayer>("AnimationPlayer")));
        // A method group converts to the builder, so each load builds a new power-up; these four
        // paths, in this order, are what Utils.GetSceneByName("powerups", 0..3) loads.
        Scene("pickups/PowerUps/ShieldPowerUp.tscn", PowerUp<ShieldPowerUp>);
        Scene("pickups/PowerUps/ExplosionPowerUp.tscn", PowerUp<ExplosionPowerUp>);
        Scene("pickups/PowerUps/ShrinkPowerUp.tscn", PowerUp<ShrinkPowerUp>);
        Scene("pickups/PowerUps/SlowPowerUp.tscn", PowerUp<SlowPowerUp>);
    }

    /// <summary>
    /// An unregistered path makes GD.Load print an error and return null, so Instance throws and
    /// Main prints an ERROR line; a found scene runs its _Ready calls as soon as it is added.
    /// </summary>
    public static Node Open(SceneTree tree, string path)
    {
        Node scene = GD.Load<PackedScene>(path).Instance();
        tree.Root.AddChild(scene);
        return scene;
    }

    /// <summary>The game's start: the autoloads in their order, then the main scene.</summary>
    public static SceneTree Start(Action<Node> beforeMainScene = null)
    {
        RegisterScenes();
        var tree = new SceneTree();
        // The root is already in the tree, so each autoload's _Ready runs as it is added:
        // global_variables has read the save files before Firebase and Utils start.
        tree.Root.AddChild(Make<GlobalVariables>("global_variables"));
        tree.Root.AddChild(Make<Ads>("ads"));
        tree.Root.AddChild(Make<Firebase>("Firebase"));
        tree.Root.AddChild(Make<Utils>("Utils"));
        // A hook to add or change nodes under root after the autoloads are ready but before the
        // main scene's _Ready.
        beforeMainScene?.Invoke(tree.Root);
        Open(tree, MainScene);
        return tree;
    }

    /// <summary>
    /// Depth-first, two more spaces per level; each detail is added only for node types that have
    /// it.
    /// </summary>
    static void Print(Node node, string indent)
    {
        string line = indent + node.Name + " (" + node.GetType().Name + ")";
        if (node is CanvasItem { Visible: false }) line += " hidden";
        // Scale appears only when x is not 1, e.g. a shrunk ship shows scale 0.6.
        if (node is Node2D n2) line += $" at {n2.Position}" + (n2.Scale.x != 1 ? $" scale {n2.Scale.x}" : "");
        if (node is Line2D trail) line += $" width {trail.Width} points {trail.GetPointCount()}";
        if (node is Label label) line += $" \"{label.Text}\"";
        if (node is LineEdit edit) line += $" \"{edit.Text}\"";
        if (node is Godot.Range range) line += $" value {range.Value}";
        if (node is AudioStreamPlayer audio) line += $" volume {audio.VolumeDb}" + (audio.Playing ? " playing" : "");
        // An empty CurrentAnimation means nothing plays, so nothing is shown; a negative playing
        // speed is marked backwards.
        if (node is AnimationPlayer { CurrentAnimation: var animation } player && animation != "")
            line += $" playing \"{animation}\"" + (player.GetPlayingSpeed() < 0 ? " backwards" : "");
        Console.WriteLine(line);
        for (int i = 0; i < node.GetChildCount(); i++) Print(node.GetChild(i), indent + "  ");
    }

    /// <summary>
    /// bool.TryParse ignores case, so "True" becomes a bool too; numbers use the invariant culture,
    /// so 0.5 parses and 0,5 stays a string.
    /// </summary>
    static object Parse(string value)
    {
        if (bool.TryParse(value, out bool flag)) return flag;
        if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number)) return number;
        return value;
    }

    /// <summary>Runs one input line; gives the frames to let pass before the next, or -1 to quit.</summary>
    public static int Run(SceneTree tree, string line)
    {
        // Empty entries are dropped, so a blank line gives a null first word and does nothing.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        Node root = tree.Root;
        switch (words.FirstOrDefault())
        {
            // A missing or non-numeric count throws; Main reports it and runs the next line.
            case "frames": return int.Parse(words[1]);
            // Each argument after the signal name is a node path from root, such as
            // main_scene/player; only nodes can be passed, never numbers or text.
            case "emit": root.GetNode(words[1]).EmitSignal(words[2], words.Skip(3).Select(p => (object)root.GetNode(p)).ToArray()); break;
            // The rest of the line is rejoined with single spaces, so a value may contain spaces
            // but runs of them shrink to one.
            case "set": root.GetNode(words[1]).Set(words[2], Parse(string.Join(" ", words.Skip(3)))); break;
            case "open": Open(tree, words[1]); break;
            case "free": root.GetNode(words[1]).Free(); break;
            case "tree": Print(root, ""); break;
            case "quit": return -1;
            case null: break;
            default: Console.WriteLine("commands: frames N | emit PATH SIGNAL [ARG-PATH...] | set PATH MEMBER VALUE | open SCENE-PATH | free PATH | tree | quit"); break;
        }
        return 0;
    }

    public static void Main()
    {
        SceneTree tree = Start();
        // Input is read on its own thread so waiting for a line never stalls the frames.
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        var clock = Stopwatch.StartNew();
        for (int frame = 1, wait = 0; ; frame++)
        {
            // Lines are taken only while no wait is pending, so after frames N the rest of the
            // input waits N frames.
            while (wait == 0 && lines.TryTake(out string line))
            {
                try
                {
                    wait = Run(tree, line);
                }
                catch (Exception e)
                {
                    Console.WriteLine($"ERROR: {line}: {e.Message}");
                }
                if (wait < 0) return;
            }
            // Ends once input is closed and drained and no wait is left; a trailing frames 5 still
            // runs its five frames first.
            if (wait == 0 && lines.IsCompleted) return;
            tree.Frame(1f / 60);
            wait = Math.Max(0, wait - 1);
            // Sleeps until frame * 1000 / 60 ms since start, e.g. 50 ms for frame 3, so pace does
            // not drift; a late frame sleeps 0.
            Thread.Sleep(Math.Max(0, (int)(frame * 1000 / 60 - clock.ElapsedMilliseconds)));
        }
    }
}
