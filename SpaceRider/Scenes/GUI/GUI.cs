/*
 * Opens the score board or the settings overlay when its touch button is released, instancing that
 * scene as a child of this layer.
 */
using Godot;

namespace SpaceRider.scenes.GUI
{
    /// <summary>
    /// In-game buttons: each opens its overlay.
    /// </summary>
    public class GUI : CanvasLayer
    {
        public override void _Ready()
        {
            GetNode("ScoreBoardBtn").Connect("released", this, nameof(OnScoreBoardBtnReleased));
            GetNode("SettingsBtn").Connect("released", this, nameof(OnSettingsBtnReleased));
        }

        void OnScoreBoardBtnReleased()
        {
            // Each release adds a new instance, so two releases stack two boards.
            AddChild(GD.Load<PackedScene>("res://scenes/GUI/ScoreBoard/ScoreBoard.tscn").Instance());
        }

        void OnSettingsBtnReleased()
        {
            AddChild(GD.Load<PackedScene>("res://scenes/GUI/Settings/Settings.tscn").Instance());
        }
    }
}
