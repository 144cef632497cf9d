/*
 * Holds the run's shared state in private fields that other nodes read and write by name through
 * Get and Set, and declares the signals they connect to. On _Ready it creates an HTTPRequest child
 * and loads the sound levels, the player's name and the best score from JSON files; a missing file
 * leaves the defaults. The save helpers write JSON back, creating the folder first, and game_over
 * keeps, saves and sends a new best score through the Firebase node.
 */
using Godot;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

namespace SpaceRider.scripts
{
    /// <summary>
    /// Autoload /root/global_variables: the run's state that every scene reads and sets by name, and the save files
    /// in the user data folder.
    /// </summary>
    public class GlobalVariables : Node
    {
        [Signal] delegate void enemies_slowed();
        [Signal] delegate void enemies_not_slowed();
        [Signal] delegate void player_shrink();
        [Signal] delegate void player_normal();
        [Signal] delegate void _screen_shake();

        bool is_first_game = true;
        int player_score = 0;
        int player_highest_score = 0;
        string player_name = "Player";
        string player_local_id = "";
        string player_token = "";
        float player_fuel = 100;
        bool player_shield = false;
        float effect_sound = 0;
        float music = 0;
        int slow_powerup_effect = 1;

        HTTPRequest HttpRequest;

        public override void _Ready()
        {
            // Added as a child so it is in the tree and gets frame processing; game_over hands it
            // to Firebase for the score upload.
            HttpRequest = new HTTPRequest();
            AddChild(HttpRequest);
            var settings = Load<Dictionary<string, float>>("settings.json");
            // A file that exists but lacks a key throws KeyNotFoundException here, and the rest of
            // _Ready is skipped.
            if (settings != null)
            {
                music = settings["music_level"];
                effect_sound = settings["sound_level"];
            }
            var game = Load<Dictionary<string, string>>("game_data.json");
            if (game != null)
            {
                player_name = game["player_name"];
                // The best score is stored as a string, e.g. "42", hence the parse; a non-number
                // throws FormatException.
                player_highest_score = int.Parse(game["player_highest_score"]);
            }
        }

        static string FilePath(string name) => Path.Combine(OS.GetUserDataDir(), name);

        static string Read(string name)
        {
            // A missing file reads as empty text, which Load's deserializing turns into null.
            return File.Exists(FilePath(name)) ? File.ReadAllText(FilePath(name)) : "";
        }

        static T Load<T>(string name) where T : class
        {
            return JsonConvert.DeserializeObject<T>(Read(name));
        }

        static void Save(string name, object data)
        {
            Directory.CreateDirectory(OS.GetUserDataDir());
            File.WriteAllText(FilePath(name), JsonConvert.SerializeObject(data));
        }

        void SaveGameData()
        {
            Save("game_data.json", new Dictionary<string, string>
            {
                { "player_name", player_name },
                { "player_highest_score", player_highest_score.ToString() }
            });
        }

        string userdata_load()
        {
            return Read("user_data.json");
        }

        void userdata_save(string userId, string refreshToken)
        {
            Save("user_data.json", new Dictionary<string, string> { { "UserId", userId }, { "RefreshToken", refreshToken } });
        }

        void player_name_save(string name)
        {
            player_name = name;
            SaveGameData();
        }

        void settings_save(Dictionary<string, double> settings)
        {
            Save("settings.json", settings);
        }

        // A better score becomes the best one, is saved and sent; the next start is not a first game.
        void game_over()
        {
            // Strictly greater: a score that only equals the best neither saves nor sends.
            if (player_score > player_highest_score)
            {
                player_highest_score = player_score;
                SaveGameData();
                GetNode("/root/Firebase").Call("UpdatePlayerScore", HttpRequest, player_highest_score);
            }
            is_first_game = false;
        }
    }
}
