/*
 * Base for pickups that drift sideways across the level. Each one starts from where it was placed,
 * moves right if placed at x <= 0 and left otherwise, and sinks 50 units per second. On passing
 * the far bound it jumps back to its start, looping until it has been seen on screen. Picking one
 * up frees its area, marks it picked and plays GetBigFade. Subclasses add their effect by
 * overriding OnPowerUpBodyEntered and calling the base.
 */
using Godot;
using System;

namespace SpaceRider.scenes.pickups.PowerUps
{

    public abstract class PowerUp : KinematicBody2D
    {
        protected Node Globals;
        AnimationPlayer PowerUpAnimation;
        Area2D PowerUpArea;
        protected AudioStreamPlayer PowerUpSound;
        VisibilityNotifier2D PowerUpVisibilityNotifier;
        /// <summary>
        /// Base horizontal speed; _Ready adds 0 to 49 to it, so the default gives 170 to 219 units
        /// per second.
        /// </summary>
        [Export] private int PowerUpSpeed = 170;
        public override void _Ready()
        {
            Globals = GetNode("/root/global_variables");
            InitPosition = GlobalPosition;


            PowerUpArea = GetNode<Area2D>("PowerUpArea");
            PowerUpArea.Connect("body_entered", this, nameof(OnPowerUpBodyEntered));
            PowerUpAnimation = GetNode<AnimationPlayer>("Sprite/AnimationPlayer");
            PowerUpAnimation.Play("Rotate");
            PowerUpSound = GetNode<AudioStreamPlayer>("PowerUpSound");
            PowerUpVisibilityNotifier = GetNode<VisibilityNotifier2D>("VisibilityNotifier2D");
            PowerUpVisibilityNotifier.Connect("screen_exited", this, nameof(OnScreenExited));
            PowerUpVisibilityNotifier.Connect("viewport_entered", this, nameof(OnViewPortEntered));
            RandomSide = Position.x <= 0 ? 1 : -1;
            Random random = new Random();
            PowerUpSpeed += random.Next(50);
        }
        int RandomSide { get; set; }


        public override void _Process(float delta)
        {

            // 1610 is the bound for rightward travel and -210 the bound for leftward; on reaching
            // it the power-up returns to its start and, once it has been seen, is removed.
            if (RandomSide == 1 && Position.x > 1610)
            {
                Position = InitPosition;
                if (IsSeen)
                {

                    // Shield and explosion pickups are freed even when picked. Other picked ones
                    // stay alive, which lets ShrinkPowerUp and SlowPowerUp keep their effect
                    // timers running until they free themselves.
                    if (this is ShieldPowerUp || this is ExplosionPowerUp)
                    {
                        CallDeferred("FreeQueue");
                    }
                    else
                    {
                        if (!IsPicked)
                        {
                            CallDeferred("FreeQueue");
                        }
                    }
                    
                }


            }
            if (RandomSide == -1 && Position.x < -210)
            {
                Position = InitPosition;
                if (IsSeen)
                {
                    if(this is ShieldPowerUp || this is ExplosionPowerUp)
                    {
                        CallDeferred("FreeQueue");
                    }
                    else
                    {
                        if (!IsPicked)
                        {
                            CallDeferred("FreeQueue");
                        }
                    }
                    
                }


            }
            // MoveAndSlide takes a per-second velocity; for example, side 1 and speed 200 gives
            // (200, 50).
            MoveAndSlide(new Vector2(PowerUpSpeed * RandomSide, 50));
        }

        Vector2 InitPosition { get; set; }
        bool IsSeen { get; set; } = false;
        bool IsPicked { get; set; } = false;


        protected virtual  void OnPowerUpBodyEntered(Node body)
        {
           
            // Freeing the area first stops a second body_entered from triggering the effect twice.
            PowerUpArea.QueueFree();
            IsPicked = true;
            PowerUpAnimation.Play("GetBigFade");           

        }
        private protected void FreeQueue()
        {

            QueueFree();
           
          
        }
        void OnViewPortEntered(Viewport viewport)
        {         
            IsSeen = true;
          
        }
        void OnScreenExited()
        {
            KinematicBody2D Player = GetNode<KinematicBody2D>("/root/main_scene/player");
            // Larger y is lower, so an unpicked power-up that leaves the screen below the player
            // is dropped; one above the player may still be reached.
            if (Position.y > Player.Position.y && !IsPicked)
            {
                QueueFree();
            }

        }


    } 
}
