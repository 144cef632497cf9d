/*
 * Limits how many children this node keeps and shows an animation while enemies are slowed. Once
 * ten or more children exist, EnemyFree checks child 0 each frame. It frees that child if it is a
 * body far from the player, or if it is any other node while the global slow flag is 1. Global
 * signals add and play the animation, then stop and free it.
 */
using Godot;
using System;

namespace SpaceRider.scenes.AI
{
    public class EnemiesController : Node2D
    {
        private Node Globals;
        private KinematicBody2D Player;

        private AnimationPlayer SlowAnimation;

        public override void _Ready()
        {
            Player = GetNode("/root/main_scene/player") as KinematicBody2D;
            Globals = GetNode("/root/global_variables");

            Globals.Connect("enemies_slowed", this, "PlaySlowAnimation");
            Globals.Connect("enemies_not_slowed", this, "StopSlowAnimation");

        }
        public override void _Process(float delta)
        {
            // Only child 0 is checked each frame. If it is kept, the same child is checked again
            // next frame.
            if (GetChildCount() >= 10)
                EnemyFree();
        }

        /* Free The Enemy From The Screen */ 
        private void EnemyFree()
        {
            Node enemy = GetChild(0);

            if(enemy is KinematicBody2D)
            {
                // Example: player y -5000 and enemy y -2500 give 5000 - 2500 = 2500, which is at
                // least 2000, so the enemy is freed.
                if (Math.Abs(Player.Position.y) - Math.Abs(((KinematicBody2D)enemy).Position.y) >= 2000)
                {
                    enemy.QueueFree();
                }
            }
            else 
            {
                if ((int)Globals.Get("slow_powerup_effect") == 1)
                {
                    enemy.QueueFree();
                }
            }     
        }


        /* Animation Part ,when The Enemies Are Slowed */
        private void PlaySlowAnimation()
        {
            SlowAnimation = new AnimationPlayer();
            Animation myAnimation = GD.Load<Animation>("res://assets/addons/enemy_slowed.tres");

            SlowAnimation.AddAnimation("enemy_slowed", myAnimation);

            if (!SlowAnimation.IsInsideTree())
                AddChild(SlowAnimation, false);

            SlowAnimation?.Play("enemy_slowed");
        }
        private void StopSlowAnimation()
        {
            SlowAnimation?.Stop(true);
            SlowAnimation?.QueueFree();
        }
    }
}
