using Godot;
using System;

namespace SpaceRider.scenes.AI
{
    public class PlayerController : Node2D
    {
        private Position2D HeightProgress;
        private KinematicBody2D Player;
        private Node Globals;

        // Check Condition Flag 
        private bool Flag;
        public override void _Ready()
        {
            HeightProgress = (Position2D)GetNode("/root/main_scene/height_progress");
            Player = (KinematicBody2D)GetNode("/root/main_scene/player");
            Globals = GetNode("/root/global_variables");

            Flag = true;
        }
        public override void _Process(float delta)
        {
            /* 
             * If The Player Is 2000 Or More Above The Height Progress
             * And Player Fuel <= 0 The Player Explodes And The Game Is Over
             *  
             * Flag Checking For Call PlayerExplosion Once 
             */
            if (Flag)
            {
                float fuel = (float)Globals.Get("player_fuel");
                float playerPositionY = HeightProgress.Position.y;
                float positonY = Player.Position.y;

                if ((playerPositionY - positonY) <= -2000)
                {
                    if (fuel <= 0)
                    {
                        Flag = false;
                        Player.Call("player_explosion");
                        Globals.Call("game_over");
                    }
                }
            }
        }
    }
}
