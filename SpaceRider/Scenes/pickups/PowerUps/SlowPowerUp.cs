/*
 * Slow pickup. On pickup it sets slow_powerup_effect to SlowPower and emits enemies_slowed. Ten
 * seconds later it resets the value to 1, emits enemies_not_slowed and frees itself.
 */
using Godot;


namespace SpaceRider.scenes.pickups.PowerUps
{
  
    public class SlowPowerUp : PowerUp
    {
        [Export] private int SlowPower = 2;
         Timer PowerUpTimer;
        public override void _Ready()
        {
            base._Ready();
            // Any value other than 1 means a slow is already active, so a new slow pickup removes
            // itself instead of stacking.
            if ((int)Globals.Get("slow_powerup_effect") != 1)
            {
                QueueFree();
            }
        }
        protected override void OnPowerUpBodyEntered(Node body)
        {
                        
            // With the default SlowPower of 2, the global goes from 1 to 2 for the timer's
            // duration.
            Globals.Set("slow_powerup_effect", SlowPower);
            Globals.EmitSignal("enemies_slowed");
            PowerUpSound.Stream = GD.Load<AudioStream>("res://assets/Sounds/slow_sound.ogg");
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
            Globals.Set("slow_powerup_effect", 1);
            Globals.EmitSignal("enemies_not_slowed");
            CallDeferred("FreeQueue");
            
        }
    }
}
