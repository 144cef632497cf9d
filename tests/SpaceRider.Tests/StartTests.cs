/*
 * Drives the main scene through a Game harness and checks what each piece of it does. Each test
 * builds its own Game, sometimes seeding root nodes through a callback first. It then steps the
 * game with Run commands (setting a property or emitting a signal, with optional arguments),
 * Frames and Until. Finally it asserts on node positions, animations, globals and saved or sent
 * scores. One test sets the GODOT_OS environment variable and restores it in finally, and scores
 * sent to Game.Server are keyed by the id from SignedIn.
 */
using System.IO;
using Godot;
using Xunit;

public class StartTests
{
    [Fact]
    public void ContinuingAfterARewardedAdPutsTheShipBackAtItsScore()
    {
        // The callback raises ads.continue_playing and sets a score of 3, which selects the
        // continue path. The asserts show the flag was cleared and everything placed relative to
        // the ship at y -1590: star and checkpoint 530 higher at -2120, and enemies 1000 higher at
        // -2590.
        var game = new Game(root =>
        {
            root.GetNode("ads").Set("continue_playing", true);
            root.GetNode("global_variables").Set("player_score", 3);
        });
        var player = game.Node<Node2D>("/root/main_scene/player");

        Assert.False((bool)game.Node("/root/ads").Get("continue_playing"));
        Assert.Equal(new Vector2(720, -1590), player.Position);
        Assert.Equal(0f, player.Get("GRAVITY"));
        Assert.Equal(new Vector2(0, -150), player.Get("motion"));
        Assert.Equal("continue", game.Animation("/root/main_scene/player/AnimationPlayer"));
        Assert.Equal(200f, game.Global("player_fuel"));
        Assert.Equal(new Vector2(720, -2120), game.Node<Node2D>("/root/main_scene/pickups/star").Position);
        Assert.Equal(new Vector2(0, -2120), game.Node<Node2D>("/root/main_scene/pickups/score_checkpoint").Position);
        Assert.Equal(new Vector2(720, -2590), game.Node<Node2D>("/root/main_scene/UnlimitedEnemies").Position);
        Assert.Equal(-1590, game.Node<Node2D>("/root/main_scene/height_progress").Position.y);

        // set_value gave the checkpoint its new height: passing it moves it one point above that.
        game.Run("emit /root/main_scene/pickups/score_checkpoint body_entered /root/main_scene/player");
        // Worked through: -2120 from set_value, minus 530, gives -2650.
        Assert.Equal(-2650, game.Node<Node2D>("/root/main_scene/pickups/score_checkpoint").Position.y);
    }

    [Fact]
    public void MusicVolumeFollowsTheSettingEveryFrame()
    {
        var game = new Game();
        // The single frame is required because the volume is applied during a frame, not when the
        // global changes.
        game.Run("set /root/global_variables music -12");
        game.Frames(1);
        Assert.Equal(-12f, game.Node<AudioStreamPlayer>("/root/main_scene/background_music").VolumeDb);
    }

    [Fact]
    public void TheShipFallingWithNoFuelExplodesOnceAndABetterScoreIsKeptSavedAndSent()
    {
        var game = new Game();
        // This id keys Game.Server.Scores, which lets the test wait for this player's sent score.
        string id = game.SignedIn();
        game.Run("set /root/global_variables player_score 3");
        // Falling past y 2100 alone starts no animation, so the explosion below comes from fuel
        // reaching 0.
        game.Until(() => game.Node<Node2D>("/root/main_scene/player").Position.y > 2100);
        Assert.Equal("", game.Animation("/root/main_scene/player/AnimationPlayer"));

        game.Run("set /root/global_variables player_fuel 0");
        game.Frames(1);
        Assert.Equal("explosion", game.Animation("/root/main_scene/player/AnimationPlayer"));
        Assert.Equal(3, game.Global("player_highest_score"));
        Assert.False((bool)game.Global("is_first_game"));
        // Until polls for the server entry to appear; the null-conditional access makes a null
        // entry compare unequal to 3, so polling continues instead of throwing.
        game.Until(() => (int?)Game.Server.Scores[id]?["PlayerScore"] == 3);

        // Once: a later score is not taken while the ship lies there.
        game.Run("set /root/global_variables player_score 5");
        game.Frames(30);
        Assert.Equal(3, game.Global("player_highest_score"));
        // A second Game built from the first one's UserData still reads 3, so the best score was
        // written to storage and not only held in memory.
        Assert.Equal(3, new Game(userData: game.UserData).Global("player_highest_score"));
    }

    [Fact]
    public void TheEnemiesControllerFreesFarEnemiesAndPlaysTheSlowAnimation()
    {
        var game = new Game();
        var controller = game.Node<Node2D>("/root/main_scene/EnemiesController");
        game.Node<Node2D>("/root/main_scene/player").Position = new Vector2(720, -5000);
        // The ten bodies sit 500 above the ship and must survive a frame.
        for (int i = 0; i < 10; i++) controller.AddChild(new KinematicBody2D { Position = new Vector2(720, -4500) });

        game.Frames(1);
        Assert.Equal(10, controller.GetChildCount());
        ((Node2D)controller.GetChild(0)).Position = new Vector2(720, -2900);
        game.Frames(1);
        Assert.Equal(9, controller.GetChildCount());

        game.Run("emit /root/global_variables enemies_slowed");
        Assert.Equal("enemy_slowed", ((AnimationPlayer)controller.GetChild(9)).CurrentAnimation);
        game.Run("emit /root/global_variables enemies_not_slowed");
        game.Frames(1);
        // Ending the slow-down frees no more enemies, so the count stays at 9.
        Assert.Equal(9, controller.GetChildCount());
    }

    [Fact]
    public void TheTrailFollowsTheShipWithACappedLengthAndWidth()
    {
        var game = new Game();
        var trail = game.Node<Line2D>("/root/main_scene/player/Trail");
        game.Frames(10);
        Assert.Equal(4, trail.GetPointCount());

        game.Run("emit /root/global_variables player_shrink");
        // The shrink signal narrows the trail to 125 at once, without waiting for a frame.
        Assert.Equal(125, trail.Width);
        game.Run("emit /root/global_variables player_normal");
        game.Frames(10);
        // After player_normal and ten frames, the width reads 230 again and the trail holds 5
        // points.
        Assert.Equal(230, trail.Width);
        Assert.Equal(5, trail.GetPointCount());
    }

    [Fact]
    public void TheLoadingScreenGoesAtOnceOnDesktopAndAfterLoadingOnAPhone()
    {
        var desktop = new Game();
        desktop.Frames(1);
        Assert.False(desktop.Has("/root/main_scene/LoadingScreen"));

        // This makes the harness report Android; finally clears it so later tests run as desktop
        // again.
        System.Environment.SetEnvironmentVariable("GODOT_OS", "Android");
        try
        {
            var phone = new Game();
            phone.Frames(30);
            Assert.Equal("loading", phone.Animation("/root/main_scene/LoadingScreen/AnimationPlayer"));
            // 65 frames in total: the screen is still loading at frame 30 and has been removed by
            // frame 65.
            phone.Frames(35);
            Assert.False(phone.Has("/root/main_scene/LoadingScreen"));
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("GODOT_OS", null);
        }
    }

    [Fact]
    public void DecorationsSpinSparkleAndFollowTheShip()
    {
        var game = new Game();
        Assert.Equal("AsteroidSpin", game.Animation("/root/main_scene/PlanetWithAsteroid/AnimationPlayer"));

        game.Run("emit /root/main_scene/ShipStand/HolderArea body_entered /root/main_scene/player");
        var stand = game.Node<AnimationPlayer>("/root/main_scene/ShipStand/AnimationPlayer");
        // Entering the holder plays loose backwards at speed -1, and leaving plays it forwards at
        // speed 1.
        Assert.Equal(("loose", -1f), (stand.CurrentAnimation, stand.GetPlayingSpeed()));
        game.Run("emit /root/main_scene/ShipStand/HolderArea body_exited /root/main_scene/player");
        Assert.Equal(("loose", 1f), (stand.CurrentAnimation, stand.GetPlayingSpeed()));

        game.Run("emit /root/main_scene/Sparkle/Notifier screen_exited");
        // The frame gives the sparkle's removal time to take effect after its notifier leaves the
        // screen.
        game.Frames(1);
        Assert.False(game.Has("/root/main_scene/Sparkle"));
    }

    [Fact]
    public void PassingTheScoreCheckpointAddsAPointAndMovesItUp()
    {
        var game = new Game();
        game.Run("emit /root/main_scene/pickups/score_checkpoint body_entered /root/main_scene/player");
        Assert.Equal(1, game.Global("player_score"));
        // From the start, one pass gives a score of 1 and leaves the checkpoint at -1060.
        Assert.Equal(-1060, game.Node<Node2D>("/root/main_scene/pickups/score_checkpoint").Position.y);
    }
}
