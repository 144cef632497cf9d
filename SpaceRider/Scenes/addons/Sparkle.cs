/*
 * Starts particle emission when ready and frees the node once its child VisibilityNotifier2D
 * reports it has left the screen.
 */
using Godot;

namespace SpaceRider.scenes.addons
{
    public class Sparkle : CPUParticles2D
    {
        private VisibilityNotifier2D Notifier;
        public override void _Ready()
        {
            Emitting = true;
            Notifier = (VisibilityNotifier2D)GetNode("Notifier");
            Notifier.Connect("screen_exited", this, "OnVisibilityScreenExit");
        }
        private void OnVisibilityScreenExit()
        {
            QueueFree();
        }
    }
}
