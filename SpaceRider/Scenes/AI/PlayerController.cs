using Godot;
using System;

namespace SpaceRider.scenes.AI
{
    public class PlayerController : Node2D
    {
        private Position2D HeightProgress;
        private KinematicBody2D Player;
        private Node Globals;

        // Cleared once the player has exploded
        private bool CanExplode;
        public override void _Ready()
        {
            HeightProgress = (Position2D)GetNode("/root/main_scene/height_progress");
            Player = (KinematicBody2D)GetNode("/root/main_scene/player");
            Globals = GetNode("/root/global_variables");

            CanExplode = true;
        }
        public override void _Process(float delta)
        {
            /* 
             * If The Player Is 2000 Or More Below The Height Progress
             * And Player Fuel <= 0 The Player Explodes And The Game Is Over
             *  
             * CanExplode Checked So PlayerExplosion Is Called Once 
             */
            if (CanExplode)
            {
                float fuel = (float)Globals.Get("player_fuel");
                float heightProgressY = HeightProgress.Position.y;
                float playerPositionY = Player.Position.y;

                if ((heightProgressY - playerPositionY) <= -2000)
                {
                    if (fuel <= 0)
                    {
                        CanExplode = false;
                        Player.Call("player_explosion");
                        Globals.Call("game_over");
                    }
                }
            }
        }
    }
}
