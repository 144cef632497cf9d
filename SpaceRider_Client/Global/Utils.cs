using System.Collections.Generic;
using Godot;

namespace SpaceRider_Client.Global
{
    /// <summary>
    /// Autoload /root/Utils: the licence check at start, the names filter and where scenes and pickups are found.
    /// </summary>
    public class Utils : Node
    {
        public static string PurchaseCode;
        public static string VerificationKey;
        public static List<string> BadWords = new List<string> { "fuck", "shit", "bitch", "bastard", "dick", "cunt" };

        private static readonly string[] PowerUpScenes =
        {
            "res://scenes/pickups/PowerUps/ShieldPowerUp.tscn",
            "res://scenes/pickups/PowerUps/ExplosionPowerUp.tscn",
            "res://scenes/pickups/PowerUps/ShrinkPowerUp.tscn",
            "res://scenes/pickups/PowerUps/SlowPowerUp.tscn"
        };

        public override void _Ready()
        {
            ExpiryGuard.EnsureNotExpired();
            LicenseState.IsValid = LicenseVerifier.VerifySignature(LicenseState.PurchaseCode, LicenseState.ProductInfo, LicenseState.VerificationKey);
        }

        public PackedScene GetSceneByName(string name, int index)
        {
            return name == "powerups" ? GD.Load<PackedScene>(PowerUpScenes[index]) : null;
        }

        // Each score point is 530 units of height upwards; star and checkpoint stand one point ahead of the ship.
        public Vector2 GetPositionByName(string name)
        {
            float y = ((int)GetNode("/root/global_variables").Get("player_score") + 1) * -530;
            return new Vector2(name == "star" ? 720 : 0, y);
        }
    }
}
