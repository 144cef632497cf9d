/*
 * Shield visual that plays applied and switches to glowing when that finishes. It disconnects
 * after the first finished signal, so later ends of glowing are ignored.
 */
using Godot;


namespace SpaceRider.scenes.player
{
  
    public class PlayerShield : Node2D
    {
        
        AnimationPlayer Animation;
        
        public override void _Ready()
        {
        
            Animation = GetNode<AnimationPlayer>("AnimationPlayer");
            Animation.Connect("animation_finished", this, "OnAnimationFinished");
            Animation.Play("applied");
        }
        void OnAnimationFinished(string animationName)
        {
            if(animationName == "applied")
            {
                Animation.Play("glowing");
            }
            // This disconnects whatever the animation name was, so only the first finish is ever
            // handled.
            Animation.Disconnect("animation_finished", this, "OnAnimationFinished");
        }
    }
}
