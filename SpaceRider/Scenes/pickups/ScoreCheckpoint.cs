using Godot;
using SpaceRider.scenes.player;

namespace SpaceRider.scenes.pickups
{
    /// <summary>
    /// Line across the screen one score point above the ship; passing it scores a point and moves it up one more.
    /// </summary>
    public class ScoreCheckpoint : Area2D
    {
        Node Globals;
        float Value;

        public override void _Ready()
        {
            Globals = GetNode("/root/global_variables");
            Value = Position.y;
            Connect("body_entered", this, nameof(OnBodyEntered));
        }

        void set_value(float y)
        {
            Value = y;
        }

        void OnBodyEntered(Node body)
        {
            if (!(body is Player))
                return;
            Globals.Set("player_score", (int)Globals.Get("player_score") + 1);
            Value -= 530;
            Position = new Vector2(Position.x, Value);
        }
    }
}
