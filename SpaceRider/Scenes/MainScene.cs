/*
 * Root game scene. On ready it looks up the global_variables, ads and Firebase autoload nodes and
 * adds the gameplay GUI. On the first game it also shows a loading screen and signs the player in
 * through Firebase. When the ads node has continue_playing set, it restores the run at the height
 * of the saved score. Every frame it copies the global music level into the background music
 * volume.
 */
using Godot;
using Newtonsoft.Json;
using System;
using SpaceRider_Client.Classes;

namespace SpaceRider.scenes
{
    public class MainScene : Node2D
    {
       
        AudioStreamPlayer BackgroundMusic;
        Node Globals;
        Node Ads;
        Node Utils;
        Node Firebase;
        HTTPRequest HttpRequest;
        UserLocalData UserLocalData;
        /// <summary>
        /// Both scenes are loaded when the instance is constructed, before _Ready instances them.
        /// </summary>
        PackedScene LoadingScreen = GD.Load<PackedScene>("res://scenes/addons/LoadingScreen.tscn");
        PackedScene GamePlayUI = GD.Load<PackedScene>("res://scenes/GUI/GUI.tscn");

        public override void _Ready()
        {
            try
            {
                Globals = GetNode<Node>("/root/global_variables");
                Ads = GetNode<Node>("/root/ads");
                Firebase = GetNode<Node>("/root/Firebase");
                BackgroundMusic = GetNode<AudioStreamPlayer>("background_music");
                HttpRequest = GetNode<HTTPRequest>("/root/main_scene/HTTPRequest");
                HttpRequest.Connect("request_completed", this, nameof(OnHttpRequestResponse));
             
              
               
                // The GUI has to be added before the first-game branch, because that branch plays
                // the hide animation at the GUI's path.
                AddChild(GamePlayUI.Instance());
                

                if ((bool)Globals.Get("is_first_game"))
                {
                    AddChild(LoadingScreen.Instance());
                    GetNode<AnimationPlayer>("/root/main_scene/GUI/AnimationPlayer").Play("hide");
                    // userdata_load returns JSON text. A null result means there is no stored user
                    // and picks anonymous sign-in; otherwise the stored refresh token is reused.
                    // Both calls get the shared HTTPRequest, whose request_completed is connected
                    // to OnHttpRequestResponse.
                    UserLocalData = JsonConvert.DeserializeObject<UserLocalData>(Globals.Call("userdata_load").ToString());


                    if (UserLocalData == null)
                    {
                        Firebase.Call("SignInAnonymously", HttpRequest);
                    }
                    else
                    {
                        Firebase.Call("TokenSignIn", UserLocalData.RefreshToken, HttpRequest);
                    }
                   
                }
                
                if ((bool)Ads.Get("continue_playing"))
                {
                    // The flag is cleared before continuing, so a later load of this scene does
                    // not continue a second time.
                    Ads.Set("continue_playing", false);
                    ContinuePlaying();

                }
            }
            catch(Exception e)
            {
                GD.Print(e.Message);
            }
            
        }
        
        public override void _Process(float delta)
       
        {

            // The music global is in decibels and is applied every frame, so changes made in
            // Settings are heard at once.
            BackgroundMusic.VolumeDb = (float)Globals.Get("music");

        }

        void OnHttpRequestResponse(int result, int responseCode, string[] headers, byte[] body) {
           
                
        }
        void ContinuePlaying() {
            try
            {
                Utils = GetNode<Node>("/root/Utils");
                KinematicBody2D player_ = GetNode<KinematicBody2D>("/root/main_scene/player");
                KinematicBody2D enemyUnlimited = GetNode<KinematicBody2D>("UnlimitedEnemies");
                Area2D check_point = GetNode<Area2D>("/root/main_scene/pickups/score_checkpoint");
                Node2D star = GetNode<Node2D>("/root/main_scene/pickups/star");
                Position2D height_progress = GetNode<Position2D>("/root/main_scene/height_progress");
                // The player is put at x 720 and 530 units up per scored point, since negative y
                // is up; for example, a score of 3 gives y = -1590.
                player_.Position = new Vector2(720, (int)Globals.Get("player_score") * 530 * -1);
                // Gravity is zeroed and motion is set to 150 upward while the continue animation
                // plays.
                player_.Set("GRAVITY", 0);
                player_.Set("motion", new Vector2(0, -150));
                player_.GetNode<AnimationPlayer>("AnimationPlayer").Play("continue");
                Globals.Set("player_fuel", 200);
                star.Position = (Vector2)Utils.Call("GetPositionByName", "star");
                GD.Print(Utils.Call("GetPositionByName", "check_point"));
                Vector2 checkpoint = (Vector2)Utils.Call("GetPositionByName", "check_point");
                check_point.Position = checkpoint;
                check_point.Call("set_value", checkpoint.y);
                height_progress.Position = new Vector2(0, player_.Position.y);
                // The enemies node, found relative to this scene, is put 1000 units above the
                // player; in the score-3 case that is y = -2590.
                enemyUnlimited.Position = new Vector2(720, player_.Position.y - 1000);
            }
            catch(Exception e) {
                Console.WriteLine(e);
            }
            
        }
    }
}
