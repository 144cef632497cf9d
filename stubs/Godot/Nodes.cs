// Stand-in for the Godot 3 C# API (GodotSharp): the node classes the game's scripts use. Not the engine: no
// physics, rendering or sound. Contacts and visibility reach the scripts only when the host emits their signals;
// MoveAndSlide moves by velocity times the frame's delta; timers and animations run on the frame's delta.
using System.Collections.Generic;

namespace Godot
{
    /// <summary>
    /// Node types the scripts reach. Positions chain through Node2D parents, a slider emits
    /// value_changed when its value changes, and Timer and AnimationPlayer advance by the delta
    /// given to ProcessInternal, emitting timeout and animation_finished.
    /// </summary>
    public class Viewport : Node { }
    public class CanvasLayer : Node { }
    public class Tween : Node { }

    public class CanvasItem : Node
    {
        public bool Visible { get; set; } = true;
    }

    public class Node2D : CanvasItem
    {
        public Vector2 Position { get; set; }
        public float Rotation { get; set; }
        public Vector2 Scale { get; set; } = new Vector2(1, 1);

        /// <summary>
        /// Unlike Godot, a child's global position here only adds its parent's global position; the
        /// parent's rotation and scale are ignored.
        /// </summary>
        Vector2 ParentPosition => GetParent() is Node2D parent ? parent.GlobalPosition : new Vector2();

        public Vector2 GlobalPosition
        {
            get => ParentPosition + Position;
            set => Position = value - ParentPosition;
        }

        public float GlobalRotation
        {
            // Unlike Godot, the parent's rotation is not added, so global and local rotation are
            // the same here.
            get => Rotation;
            set => Rotation = value;
        }
    }

    public class Position2D : Node2D { }
    public class Sprite : Node2D { }
    public class TouchScreenButton : Node2D { }
    public class VisibilityNotifier2D : Node2D { }
    public class Area2D : Node2D { }
    public class StaticBody2D : Node2D { }

    public class CPUParticles2D : Node2D
    {
        public bool Emitting { get; set; }
    }

    public class CollisionShape2D : Node2D
    {
        public bool Disabled { get; set; }
    }

    public class KinematicBody2D : Node2D
    {
        public Vector2 MoveAndSlide(Vector2 linearVelocity, Vector2? floorNormal = null, bool stopOnSlope = false,
            int maxSlides = 4, float floorMaxAngle = 0.785398f, bool infiniteInertia = true)
        {
            Position += linearVelocity * (Tree?.Delta ?? 0);
            return linearVelocity;
        }
    }

    public class Line2D : Node2D
    {
        readonly List<Vector2> points = new List<Vector2>();

        public float Width { get; set; } = 10;
        public void AddPoint(Vector2 position, int atPosition = -1) => points.Insert(atPosition < 0 ? points.Count : atPosition, position);
        public void RemovePoint(int i) => points.RemoveAt(i);
        public int GetPointCount() => points.Count;
    }

    public class Control : CanvasItem { }
    public class HBoxContainer : Control { }
    public class VBoxContainer : Control { }

    public class Label : Control
    {
        public string Text { get; set; } = "";
    }

    public class LineEdit : Control
    {
        public string Text { get; set; } = "";
    }

    public class Range : Control
    {
        float value;

        public float Value
        {
            get => value;
            set
            {
                // Unlike Godot's Range, there is no min, max or step clamping here.
                if (this.value == value) return;
                this.value = value;
                EmitSignal("value_changed", value);
            }
        }
    }

    public class HSlider : Range { }

    public class AudioStreamPlayer : Node
    {
        public AudioStream Stream { get; set; }
        public float VolumeDb { get; set; }
        public bool Playing { get; set; }
        /// <summary>
        /// fromPosition is ignored here; Godot starts playback at that position.
        /// </summary>
        public void Play(float fromPosition = 0) => Playing = true;
        public void Stop() => Playing = false;
    }

    public class Timer : Node
    {
        float left;
        bool running;

        public float WaitTime { get; set; } = 1;
        public bool OneShot { get; set; }

        public void Start(float timeSec = -1)
        {
            if (timeSec > 0) WaitTime = timeSec;
            left = WaitTime;
            running = true;
        }

        internal override void ProcessInternal(float delta)
        {
            if (!running || (left -= delta) > 0) return;
            if (OneShot) running = false;
            else left += WaitTime;
            EmitSignal("timeout");
        }
    }

    /// <summary>Plays the animations it was given; one that no scene gave it is a blank placeholder of 1 s.</summary>
    public class AnimationPlayer : Node
    {
        readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();
        string current = "";
        float position;
        float speed;

        public string CurrentAnimation => speed == 0 ? "" : current;
        public bool IsPlaying() => speed != 0;
        public float GetPlayingSpeed() => speed;

        public Error AddAnimation(string name, Animation animation)
        {
            animations[name] = animation;
            return Error.Ok;
        }

        public void Play(string name = "", float customBlend = -1, float customSpeed = 1, bool fromEnd = false)
        {
            if (name == "") name = current;
            if (name == current && speed == customSpeed) return;
            if (!animations.ContainsKey(name)) animations[name] = new Animation();
            current = name;
            speed = customSpeed;
            position = fromEnd ? animations[name].Length : 0;
        }

        public void PlayBackwards(string name = "", float customBlend = -1) => Play(name, customBlend, -1, true);

        public void Stop(bool reset = true)
        {
            speed = 0;
            if (reset) position = 0;
        }

        internal override void ProcessInternal(float delta)
        {
            if (speed == 0) return;
            Animation animation = animations[current];
            position += delta * speed;
            if (position >= 0 && position <= animation.Length) return;
            if (animation.Loop)
            {
                position -= animation.Length * System.Math.Sign(position);
                return;
            }
            speed = 0;
            EmitSignal("animation_finished", current);
        }
    }
}
