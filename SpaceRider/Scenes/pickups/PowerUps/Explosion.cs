/*
 * Short-lived blast area. On ready it places itself 900 units above the player and plays explode.
 * It calls explode on the parent of every area it touches, then frees itself when the animation
 * ends.
 */
using Godot;


namespace SpaceRider.scenes.pickups.PowerUps
{
    public class Explosion : Area2D
    {
        AnimationPlayer Animation;
        Node Globals;
        public override void _Ready()
        {
            Connect("area_entered", this, nameof(OnExplosionAreaEntered));
            Globals = GetNode<Node>("/root/global_variables");
            Animation = GetNode<AnimationPlayer>("AnimationPlayer");
            Animation.Connect("animation_finished", this, nameof(OnAnimationFinished));
            Animation.Play("explode");
            KinematicBody2D player_ = GetNode<KinematicBody2D>("/root/main_scene/player");
            GlobalPosition = player_.Position + new Vector2(0, -900);

      
        }
        void OnExplosionAreaEntered(Area2D area) {
     
            // The parent node is passed as the argument to its own explode method.
            area.GetParent().Call("explode", area.GetParent());
        }
        void OnAnimationFinished(string animationName) {
            if (animationName == "explode") {
                QueueFree();
            }
            
        }


    }
}
