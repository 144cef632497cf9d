/*
 * Draws a trail behind a target body by appending its global position each frame and dropping the
 * oldest points beyond TrailLength. The global player_shrink signal narrows the trail and connects
 * player_normal. That handler restores a wider, five-point trail and disconnects itself.
 */
using Godot;

namespace SpaceRider.scenes.addons
{
    public class Trail : Line2D
    {
        private KinematicBody2D Target;

        [Export]
        private NodePath TargetPath;

        [Export]
        private int TrailLength = 4;

        private Vector2 Point;

        private Node Globals;
        private Tween Tween;

        public override void _Ready()
        {
            Target = GetNode<KinematicBody2D>(TargetPath);
            Globals = GetNode("/root/global_variables");

            Globals.Connect("player_shrink", this, "OnPlayerShrink");
        }

        public override void _Process(float delta)
        {
            // Resetting this line's own transform makes its local point coordinates equal global
            // ones, even if a parent moves or rotates.
            GlobalPosition = new Vector2(0f, 0f);
            GlobalRotation = 0f;
            Point = Target.GlobalPosition;

            AddPoint(Point);

            while (GetPointCount() > TrailLength)
            {
                RemovePoint(0);
            }
        }
        private void OnPlayerShrink()
        {
            Tween?.QueueFree();
            Tween = new Tween();
            AddChild(Tween);
            Width = 125;
            TrailLength = 4;

            Globals.Connect("player_normal", this, "OnPlayerNormal");
        }
        private void OnPlayerNormal()
        {
            Width = 230;
            TrailLength = 5;

            Globals.Disconnect("player_normal", this, "OnPlayerNormal");
        }
    }
}
