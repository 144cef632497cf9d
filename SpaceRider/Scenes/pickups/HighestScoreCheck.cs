/*
 * Pickup that marks the player's best height. On ready it reads player_highest_score and removes
 * itself when that is zero; otherwise it sits 530 units up per point. When a body enters,
 * collision is turned off and the collided animation and sound play. The node frees itself when
 * that animation ends.
 */
using Godot;
using System;

namespace SpaceRider.scenes.pickups
{
    public class HighestScoreCheck : Area2D
    {
        Node Globals;
        int PlayerScore;
        AnimationPlayer Animation;
        AudioStreamPlayer PickUpSound;
        CollisionShape2D Collision;
        public override void _Ready()
        {
            Globals = GetNode("/root/global_variables");
            Animation = GetNode("checkpoint_animation") as AnimationPlayer;
            PickUpSound = GetNode("checkpoint_sound") as AudioStreamPlayer;
            Collision = GetNode("CollisionShape2D") as CollisionShape2D;
            if (Globals.Get("player_score") != null)
            {
                PlayerScore = int.Parse(Globals.Get("player_highest_score").ToString());
                if (PlayerScore == 0)
                {
                    QueueFree();
                }
                // For example, a best score of 4 puts it at y = -2120, the same 530-per-point
                // spacing MainScene uses for the player.
                Position = new Vector2(Position.x, -(PlayerScore * 530));
                Connect("body_entered", this, nameof(OnBodyEntered));
                Animation.Connect("animation_finished", this, nameof(OnPickUpAnimationFinished));
            }

           
        }
        public void OnBodyEntered(Node body) {

            // Deferred because a collision shape should not be changed inside a physics callback
            // such as body_entered; it also stops a second pickup.
            CallDeferred("DisableCollision");
            Animation.Play("collided");
            PickUpSound.VolumeDb = (float)Globals.Get("effect_sound");
            PickUpSound.Playing = true;
        }
        public void OnPickUpAnimationFinished(string anim) {

            if (anim.Equals("collided")) {
                PickUpSound.Stop();
                QueueFree();
            }
            
        }
        public void DisableCollision() {
            Collision.Disabled = true;
        }
       
    }
}
