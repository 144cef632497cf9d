/*
 * Stand that reacts to bodies in its HolderArea: a body entering plays the loose animation
 * backwards, and a body leaving plays it forwards.
 */
using Godot;


namespace SpaceRider.scenes.player
{
    public class ShipStand : StaticBody2D
    {
        Area2D HolderArea;
         AnimationPlayer Animation;

        public override void _Ready()
        {
            HolderArea = GetNode<Area2D>("HolderArea");
            HolderArea.Connect("body_entered", this, nameof(OnHolderBodyEnter));
            HolderArea.Connect("body_exited", this, nameof(OnHolderBodyExit));
            Animation = GetNode<AnimationPlayer>("AnimationPlayer");
        }
       
        void OnHolderBodyEnter(Node Body)
        {
           
            // Playing loose in reverse lets holding and releasing share one animation.
            Animation.PlayBackwards("loose");
           

        }

        void OnHolderBodyExit(Node Body)
        {
            Animation.Play("loose");
        }
    }
}
