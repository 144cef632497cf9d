/*
 * Plays the loading animation once and frees itself when it finishes. On Windows, macOS and X11 it
 * queues itself for freeing at once.
 */
using Godot;
using System;
using System.Linq;

namespace SpaceRider.scenes.addons
{
    public class LoadingScreen : CanvasLayer
    {

        private AnimationPlayer Animation;
        public override void _Ready()
        {
            string[] osTypes = { "windows", "osx", "x11" };
            string osName = OS.GetName().ToLower();

            if (osTypes.Any(osType => osName.Contains(osType)))
            {
                // QueueFree does not return early. The rest of _Ready still runs, and the node is
                // removed at the end of the frame.
                QueueFree();
            }

            Animation = GetNode<AnimationPlayer>("AnimationPlayer");
            Animation.Play("loading");
            Animation.Connect("animation_finished", this, "OnAnimationFinished");
        }
        private void OnAnimationFinished(string animationName)
        {
            if (animationName.Equals("loading"))
                QueueFree();
        }
    }
}
