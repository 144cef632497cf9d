/*
 * Shield pickup. After the base handling it plays the shield sound and sets player_shield in the
 * globals. On the next idle step it gives the player a shield scene.
 */
using Godot;

namespace SpaceRider.scenes.pickups.PowerUps
{
    public class ShieldPowerUp : PowerUp
    {
        
       
          protected override void OnPowerUpBodyEntered(Node body)
        {
          
            base.OnPowerUpBodyEntered(body);
            PowerUpSound.Stream = GD.Load<AudioStream>("res://assets/Sounds/shield.ogg");
            PowerUpSound.VolumeDb = float.Parse(Globals.Get("effect_sound").ToString());
            PowerUpSound.Play();
            Globals.Set("player_shield", true);
            CallDeferred("Shield");
        }
        void Shield() {
            Node2D Shield = (Node2D)GD.Load<PackedScene>("res://scenes/player/PlayerShield.tscn").Instance();
            Node player = GetNode("/root/main_scene/player");
            // Only one shield is attached: if the player already has a PlayerShield child, the new
            // instance is freed and the shielded animation is not replayed.
            if (!player.HasNode("PlayerShield"))
            {
                player.GetNode<AnimationPlayer>("AnimationPlayer").Play("shielded");
                player.AddChild(Shield);
            }
            else
            {
                Shield.QueueFree();
            }
            
        }
    }
}
