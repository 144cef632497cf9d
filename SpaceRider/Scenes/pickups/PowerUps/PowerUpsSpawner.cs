/*
 * Places one random power-up. On ready it asks Utils for powerups scene 0 to 3 and instances it at
 * this point. Each frame it waits until the player is within 5000 units below, then adds the
 * power-up under the parent's PowerUps node and frees itself.
 */
using Godot;
using System;

namespace SpaceRider.scenes.pickups.PowerUps
{
   
    public class PowerUpsSpawner : Position2D
    {

        KinematicBody2D PowerUpToSpawn;
        KinematicBody2D Player;
        Node Utils;
        public override void _Ready()
        {
            Player = GetNode<KinematicBody2D>("/root/main_scene/player");
            Utils = GetNode("/root/Utils");
            Random RandomPicker= new Random();
            int randomNumber = RandomPicker.Next(4);
            PackedScene PowerupScene = (PackedScene)Utils.Call("GetSceneByName", "powerups", randomNumber);
            PowerUpToSpawn = (KinematicBody2D)PowerupScene.Instance();
            PowerUpToSpawn.Position = GlobalPosition;


        }
        public override void _Process(float delta)
        {
            float PlayerY = Player.Position.y;
           
            // For example, with the spawner at y -8000, a player at -2500 gives -5500 and it
            // waits; a player at -3500 gives -4500 and it spawns.
            if (Position.y - PlayerY > -5000)
            {
                GetParent().GetNode("PowerUps").AddChild(PowerUpToSpawn);
                QueueFree();

            }


        }
    }
}
