/*
 * Drives the ship: each frame adds gravity to its motion and moves it, and it scales to 0.6 or
 * back to 1 when global_variables emits player_shrink or player_normal.
 */
using Godot;

namespace SpaceRider.scenes.player
{
    /// <summary>
    /// The ship: gravity pulls on its motion every frame; it shrinks while a shrink power-up lasts.
    /// </summary>
    public class Player : KinematicBody2D
    {
        float GRAVITY = 10;
        Vector2 motion;
        Node Globals;

        public override void _Ready()
        {
            Globals = GetNode("/root/global_variables");
            Globals.Connect("player_shrink", this, nameof(OnPlayerShrink));
            Globals.Connect("player_normal", this, nameof(OnPlayerNormal));
        }

        public override void _Process(float delta)
        {
            // Adds 10 per frame whatever delta is; keeping the motion that MoveAndSlide returns
            // lets a collision cancel the built-up speed.
            motion.y += GRAVITY;
            motion = MoveAndSlide(motion);
        }

        void player_explosion()
        {
            // Zeroed so _Process leaves the ship still.
            GRAVITY = 0;
            motion = new Vector2();
            GetNode<AnimationPlayer>("AnimationPlayer").Play("explosion");
        }

        void OnPlayerShrink()
        {
            Scale = new Vector2(0.6f, 0.6f);
        }

        void OnPlayerNormal()
        {
            Scale = new Vector2(1, 1);
        }
    }
}
