/*
 * Starts the child AnimationPlayer's AsteroidSpin animation as soon as the sprite is ready.
 */
using Godot;

namespace SpaceRider.scenes.addons
{
    public class PlanetWithAsteroid : Sprite
    {
        public override void _Ready()
        {
            AnimationPlayer animation = (AnimationPlayer)GetNode("AnimationPlayer");
            animation.Play("AsteroidSpin");
        }
    }
}
