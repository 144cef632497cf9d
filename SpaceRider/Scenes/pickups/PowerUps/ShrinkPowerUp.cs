/*
 * Shrink pickup. It emits player_shrink, plays its sound and starts a 10-second timer. When the
 * timer ends it emits player_normal and frees itself.
 */
using Godot;

namespace SpaceRider.scenes.pickups.PowerUps
{
    public class ShrinkPowerUp : PowerUp
    {
        Timer PowerUpTimer;
        public override void _Ready()
        {
            KinematicBody2D Player = GetNode<KinematicBody2D>("/root/main_scene/player");
            // A player already below 0.8 scale counts as shrunk, so this pickup removes itself.
            // QueueFree is deferred, so base._Ready still runs.
            if (Player.Scale.x < 0.8)
            {
                QueueFree();
            }
            base._Ready();
                
        }
         protected override void OnPowerUpBodyEntered(Node body){
           
            Globals.EmitSignal("player_shrink");
            PowerUpSound.Stream = GD.Load<AudioStream>("res://assets/Sounds/shrink_sound.ogg");
            PowerUpSound.VolumeDb = float.Parse(Globals.Get("effect_sound").ToString());
            PowerUpSound.Play();
            PowerUpTimer = new Timer();
            PowerUpTimer.WaitTime = 10;
            AddChild(PowerUpTimer);
            PowerUpTimer.Connect("timeout", this, nameof(OnPowerUpTimerElapsed));
            PowerUpTimer.Start();
            base.OnPowerUpBodyEntered(body);
            

        }
    
        
        void OnPowerUpTimerElapsed() {
            Globals.EmitSignal("player_normal");
            QueueFree();
        }
    }
}
