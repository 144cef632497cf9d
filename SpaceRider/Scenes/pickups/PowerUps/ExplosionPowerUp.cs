/*
 * Explosion pickup. After the base pickup handling it shakes the screen and plays the explosion
 * sound at the effect volume. On the next idle step it adds an Explosion scene beside itself.
 */
using Godot;


namespace SpaceRider.scenes.pickups.PowerUps
{
   
    public class ExplosionPowerUp : PowerUp
    {
        
        
      protected override void OnPowerUpBodyEntered(Node body){
           
            base.OnPowerUpBodyEntered(body);
            Globals.EmitSignal("_screen_shake");
            PowerUpSound.Stream = GD.Load<AudioStream>("res://assets/Sounds/explosion_sound.ogg");
            PowerUpSound.VolumeDb = float.Parse(Globals.Get("effect_sound").ToString());
            PowerUpSound.Play();
            // Deferred because the new area is added to the physics world from inside a
            // body_entered callback.
            CallDeferred("Explosion");
            

        }


        void Explosion() {
            
            Area2D explosion = (Area2D)GD.Load<PackedScene>("res://scenes/pickups/PowerUps/Explosion.tscn").Instance();
            GetParent().AddChild(explosion);
        }
       
    } 
}
