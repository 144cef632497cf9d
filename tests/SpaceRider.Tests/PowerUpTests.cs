/*
 * Checks the power-ups in play. Game.PowerUp puts one in PowerUps, PickUp fakes the ship touching
 * it, and frames of 1/60 s drive its drift, timers and animations. Witness takes the place of
 * whatever an explosion hits and records the calls it gets.
 */
using System.Collections.Generic;
using Godot;
using SpaceRider.scenes.pickups.PowerUps;
using Xunit;

public class PowerUpTests
{
    /// <summary>Stands in for what an explosion touches (the enemies are not in this source) and hears the shake.</summary>
    class Witness : Node2D
    {
        public readonly List<object> Heard = new List<object>();
        /// <summary>
        /// Reached by name through Object.Call, which finds private members, so it need not be
        /// public; it records its argument.
        /// </summary>
        void explode(Node node) => Heard.Add(node);
        void OnScreenShake() => Heard.Add("_screen_shake");
    }

    const int Shield = 0, Explosion = 1, Shrink = 2, Slow = 3;

    static void PickUp(Game game, Node powerUp)
    {
        // There is no physics here, so the contact is the player body entering the power-up's
        // PowerUpArea by signal.
        powerUp.GetNode("PowerUpArea").EmitSignal("body_entered", game.Node("/root/main_scene/player"));
    }

    [Fact]
    public void ASpawnerDropsARandomPowerUpWhenTheShipIsWithin5000()
    {
        var game = new Game();
        var powerUps = game.Node("/root/main_scene/pickups/PowerUps");
        game.Frames(1);
        // After one frame the first spawner is gone and has dropped one power-up; the second stays
        // until the ship comes within range.
        Assert.False(game.Has("/root/main_scene/pickups/PowerUpsSpawner"));
        Assert.True(game.Has("/root/main_scene/pickups/PowerUpsSpawner2"));
        Assert.Equal(1, powerUps.GetChildCount());
        Assert.IsAssignableFrom<PowerUp>(powerUps.GetChild(0));

        // At y -7500 the ship is near enough for the second spawner, which then drops a power-up
        // and goes.
        game.Node<Node2D>("/root/main_scene/player").Position = new Vector2(720, -7500);
        game.Frames(1);
        Assert.False(game.Has("/root/main_scene/pickups/PowerUpsSpawner2"));
        Assert.Equal(2, powerUps.GetChildCount());
    }

    [Fact]
    public void APowerUpDriftsSidewaysGoesBackPastTheEdgeAndIsFreedByItsKindsRules()
    {
        var game = new Game();
        KinematicBody2D slow = game.PowerUp(Slow), seenSlow = game.PowerUp(Slow, x: -100);
        KinematicBody2D pickedSlow = game.PowerUp(Slow, x: 0), pickedShield = game.PowerUp(Shield, x: 0);
        game.Frames(60);
        // One second of drift: x lands 169 to 220 left of 720, and y goes from -1000 to -950,
        // which is 50 per second.
        Assert.InRange(slow.Position.x, 720 - 220, 720 - 169);
        Assert.Equal(-950, slow.Position.y, 1);

        // Past the edge unseen: back to the start.
        slow.Position = new Vector2(-211, slow.Position.y);
        game.Frames(1);
        // The range 715 to 720 allows one frame of drift from the start x.
        Assert.InRange(slow.Position.x, 715, 720);

        // Seen and past the edge: an unpicked one goes, a picked slow stays for its timer, a picked shield goes.
        foreach (var powerUp in new[] { seenSlow, pickedSlow, pickedShield })
        {
            // Marks each one as seen before it is moved past the right edge at x 1611.
            powerUp.GetNode("VisibilityNotifier2D").EmitSignal("viewport_entered", game.Tree.Root);
            powerUp.Position = new Vector2(1611, -1000);
        }
        PickUp(game, pickedSlow);
        PickUp(game, pickedShield);
        game.Frames(1);
        Assert.False(seenSlow.IsInsideTree());
        Assert.True(pickedSlow.IsInsideTree());
        Assert.False(pickedShield.IsInsideTree());

        // Off screen: freed below the ship, kept above it.
        var above = game.PowerUp(Shield, y: -3000);
        game.Node<Node2D>("/root/main_scene/player").Position = new Vector2(720, -2000);
        // With the ship at y -2000, slow (near y -950) lies below it and is freed, while above (at
        // y -3000) is kept.
        slow.GetNode("VisibilityNotifier2D").EmitSignal("screen_exited");
        above.GetNode("VisibilityNotifier2D").EmitSignal("screen_exited");
        game.Frames(1);
        Assert.False(slow.IsInsideTree());
        Assert.True(above.IsInsideTree());
    }

    [Fact]
    public void AShieldPickupShieldsTheShipOnceAndTheShieldGlowsAfterApplying()
    {
        var game = new Game();
        PickUp(game, game.PowerUp(Shield));
        game.Frames(1);
        PickUp(game, game.PowerUp(Shield));
        game.Frames(1);

        Assert.True((bool)game.Global("player_shield"));
        Assert.Equal("shielded", game.Animation("/root/main_scene/player/AnimationPlayer"));
        Assert.True(game.Has("/root/main_scene/player/PlayerShield"));
        // A second pickup while shielded adds no second PlayerShield.
        Assert.False(game.Has("/root/main_scene/player/PlayerShield2"));
        Assert.Equal("applied", game.Animation("/root/main_scene/player/PlayerShield/AnimationPlayer"));
        // 62 frames run just past one second, when applied gives way to glowing.
        game.Frames(62);
        Assert.Equal("glowing", game.Animation("/root/main_scene/player/PlayerShield/AnimationPlayer"));
    }

    [Fact]
    public void AnExplosionPickupShakesTheScreenAndExplodesWhatItTouchesAboveTheShip()
    {
        var game = new Game();
        var witness = new Witness();
        witness.AddChild(new Area2D());
        game.Node("/root/main_scene").AddChild(witness);
        game.Node("/root/global_variables").Connect("_screen_shake", witness, "OnScreenShake");

        PickUp(game, game.PowerUp(Explosion));
        game.Frames(1);
        var explosion = game.Node<Node2D>("/root/main_scene/pickups/PowerUps/Explosion");
        // The explosion appears 900 above the ship.
        Assert.Equal(game.Node<Node2D>("/root/main_scene/player").Position.y - 900, explosion.GlobalPosition.y, 1);
        explosion.EmitSignal("area_entered", witness.GetChild(0));
        // The shake comes first, then explode is called with the Witness, which is the parent of
        // the area that entered.
        Assert.Equal(new object[] { "_screen_shake", witness }, witness.Heard);

        game.Frames(62);
        Assert.False(explosion.IsInsideTree());
    }

    [Fact]
    public void AShrinkPickupShrinksTheShipAndTrailForTenSecondsUnlessAlreadySmall()
    {
        var game = new Game();
        var player = game.Node<Node2D>("/root/main_scene/player");
        var trail = game.Node<Line2D>("/root/main_scene/player/Trail");
        PickUp(game, game.PowerUp(Shrink));
        Assert.True(player.Scale.x < 0.8);
        // On pickup the scale drops below 0.8 and the trail narrows to 125 at once, before any
        // frame runs.
        Assert.Equal(125, trail.Width);

        var second = game.PowerUp(Shrink);
        game.Frames(1);
        // A second shrink placed while the ship is small goes within a frame without being picked
        // up.
        Assert.False(second.IsInsideTree());

        // 600 frames of 1/60 s make the ten seconds; scale and trail width come back to 1 and 230.
        game.Frames(600);
        Assert.Equal(1, player.Scale.x);
        Assert.Equal(230, trail.Width);
    }

    [Fact]
    public void ASlowPickupSlowsTheEnemiesForTenSecondsAndASecondOneSkipsItself()
    {
        var game = new Game();
        var controller = game.Node("/root/main_scene/EnemiesController");
        PickUp(game, game.PowerUp(Slow));
        // Slow raises slow_powerup_effect from 1 to 2 and adds an AnimationPlayer under
        // EnemiesController.
        Assert.Equal(2, game.Global("slow_powerup_effect"));
        Assert.IsType<AnimationPlayer>(controller.GetChild(0));

        var second = game.PowerUp(Slow);
        game.Frames(1);
        Assert.False(second.IsInsideTree());

        game.Frames(600);
        Assert.Equal(1, game.Global("slow_powerup_effect"));
        // After ten seconds the effect is back to 1 and the added AnimationPlayer is gone.
        Assert.Equal(0, controller.GetChildCount());
    }

    [Fact]
    public void TheBestScoreMarkerStandsAtTheBestHeightAndGoesWhenPicked()
    {
        var none = new Game();
        none.Frames(1);
        Assert.False(none.Has("/root/main_scene/pickups/HighestScoreCheck"));

        // The best score is set before the main scene loads, so the marker is placed from it: a
        // score of 4 puts it at y -2120.
        var game = new Game(root => root.GetNode("global_variables").Set("player_highest_score", 4));
        var marker = game.Node<Area2D>("/root/main_scene/pickups/HighestScoreCheck");
        Assert.Equal(-2120, marker.Position.y);

        marker.EmitSignal("body_entered", game.Node("/root/main_scene/player"));
        game.Frames(1);
        // Reaching the marker disables its shape, plays its sound and plays its collided
        // animation.
        Assert.True(game.Node<CollisionShape2D>("/root/main_scene/pickups/HighestScoreCheck/CollisionShape2D").Disabled);
        Assert.True(game.Node<AudioStreamPlayer>("/root/main_scene/pickups/HighestScoreCheck/checkpoint_sound").Playing);
        Assert.Equal("collided", game.Animation("/root/main_scene/pickups/HighestScoreCheck/checkpoint_animation"));
        game.Frames(61);
        // After 62 frames in all, just past one second, the marker has freed itself.
        Assert.False(marker.IsInsideTree());
    }
}
