/*
 * Volume settings panel bound to the global_variables node. The two sliders start from its
 * effect_sound and music values, and every drag writes the new value back at once. Closing the
 * panel hands both levels to settings_save and then frees the panel. Other scenes apply these
 * globals as VolumeDb, so slider values are decibels.
 */
using Godot;
using System.Collections.Generic;

namespace Scenes.GUI.Settings
{
    public class Settings : CanvasLayer
    {
        private TouchScreenButton CloseBtn;
        private HSlider SoundSlider;
        private HSlider MusicSlider;
        private Node Globals;
        public override void _Ready()
        {
            Globals = GetNode<Node>("/root/global_variables");
            CloseBtn = GetNode<TouchScreenButton>("Background/CloseBtn");
            CloseBtn.Connect("released", this, nameof(OnCloseBtnPress));
            SoundSlider = GetNode<HSlider>("Background/SoundSlider");
            MusicSlider = GetNode<HSlider>("Background/MusicSlider");
            // The initial values are set before the value_changed connections below, so filling
            // the sliders does not call the handlers.
            SoundSlider.Value = (float)Globals.Get("effect_sound");
            MusicSlider.Value = (float)Globals.Get("music");
            SoundSlider.Connect("value_changed", this, nameof(OnSoundChanged));
            MusicSlider.Connect("value_changed", this, nameof(OnMusicChanged));
        }
        void OnCloseBtnPress() {
            var setting = new Dictionary<string, double>();
            setting.Add("music_level", MusicSlider.Value);
            setting.Add("sound_level", SoundSlider.Value);
            // The saved keys are music_level and sound_level, not the music and effect_sound names
            // used for the live globals.
            Globals.Call("settings_save", setting);
            QueueFree();

        }
        void OnSoundChanged(float value) {
            Globals.Set("effect_sound", value);
        }
        void OnMusicChanged(float value) {
            Globals.Set("music", value);
        }
    }
}
