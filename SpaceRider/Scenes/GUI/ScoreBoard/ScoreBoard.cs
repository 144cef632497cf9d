/*
 * Shows a leaderboard fetched through the Firebase node and lets the player rename themselves.
 * _Ready requests scores, and every completed request lands in OnHttpRequestResponse, which parses
 * the body into Data and builds rows through OrderScores. Saving a name sends an update, clears
 * the old rows and sets IsNameChange. That makes the update's reply be skipped and start a fresh
 * score request. Rows show the top ten by score, and the player's own row bounces; it is appended
 * below when the player ranks lower.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using SpaceRider_Client.Classes;
using static SpaceRider_Client.Global.Utils;

using Newtonsoft.Json;

namespace SpaceRider.scenes.GUI.ScoreBoard
{
    public class ScoreBoard : CanvasLayer
    {
        private TouchScreenButton CloseBtn;
        private TouchScreenButton SaveNameBtn;

        private LineEdit NameField;
        private AnimationPlayer WrongTextAnimation;

        private HTTPRequest HTTPRequest;
        private Node Firebase;
        private Node Globals;

        private VBoxContainer ParentContainer;

        private PackedScene OneUserDataRow;
        /// <summary>
        /// Position of this player in the descending score list, or -1 when no key contains the
        /// local id.
        /// </summary>
        private int UserIndex = 0;

        private Label LoadingIndicator;

        /// <summary>
        /// Set after a rename so the next 200 reply, which answers the update, is not parsed as
        /// scores. Clearing it yields a null Data, and that null leads to a new GetScores call.
        /// </summary>
        private bool IsNameChange = false;
        
        public override void _Ready()
        {
            OneUserDataRow = GD.Load<PackedScene>("res://scenes/GUI/ScoreBoard/OneUserData.tscn");
            ParentContainer = GetNode<VBoxContainer>("Background/ParentContainer");

            CloseBtn = GetNode<TouchScreenButton>("Background/CloseBtn");
            CloseBtn.Connect("released", this, "OnCloseButtonPress");

            SaveNameBtn = GetNode<TouchScreenButton>("Background/SaveButton");
            SaveNameBtn.Connect("released", this, "OnSaveButtonPress");

            NameField = GetNode<LineEdit>("Background/Name");
            WrongTextAnimation = GetNode<AnimationPlayer>("WrondTextAnimation");

            LoadingIndicator = GetNode<Label>("Background/wait");

            HTTPRequest = GetNode<HTTPRequest>("HTTPRequest");
            HTTPRequest.Connect("request_completed", this, "OnHttpRequestResponse");

            Firebase = GetNode<Node>("/root/Firebase");
            // The scores reply arrives later through the request_completed signal connected above.
            Firebase.Call("GetScores", HTTPRequest);
            Globals = GetNode("/root/global_variables");
        }
        // Get The Request Responce 
        private void OnHttpRequestResponse(int result, int responseCode, string[] headers, byte[] body)
        {
            try
            {
                // Non-200 replies are ignored, and the loading label stays as it is.
                if (responseCode == 200)
                {
                    UTF8Encoding utf8 = new UTF8Encoding();
                    // The body is wrapped as the value of a scores property so it deserializes
                    // into Data.Scores.
                    Data data = IsNameChange ? null : JsonConvert.DeserializeObject<Data>("{scores:" + utf8.GetString(body) + '}');
                    IsNameChange = false;
                    // When Scores is null or empty, no rows are built and the loading label stays
                    // visible.
                    if (data?.Scores?.Count > 0)
                    {
                        OrderScores(data);
                    }
                    else if (data == null)
                    {
                        Firebase.Call("GetScores", HTTPRequest);
                    }
                }
            }
            catch (Exception e)
            {
                GD.Print(e);
            }
        }
        private void OnCloseButtonPress()
        {
            this.QueueFree();
        }
        private void OnSaveButtonPress()
        {
            string newname = NameField.Text;
            // Matching uses substrings of the lower-cased name, so a listed word inside a longer
            // name also rejects it.
            if (BadWords.Any(word => newname.ToLower().Contains(word)))
            {
                WrongTextAnimation.Play("WrongName");
                return;
            }


            // Show Loading Text
            LoadingIndicator.Visible = true;

            Firebase.Call("UpdatePlayerName", HTTPRequest, newname);
            Globals.Call("player_name_save", newname);

            IsNameChange = true;

            int childCount = ParentContainer.GetChildCount();
            // Index 0 is kept. All later rows are queued for removal so the reload after the
            // rename rebuilds the list.
            for (int i = 1; i < childCount; i++)
            {
                ParentContainer.GetChild(i).QueueFree();
            }
        }

        // Make The Scores Rank ListView 
        private void OrderScores(Data data)
        {
            try
            {
                // Hide Loading Text
                LoadingIndicator.Visible = false;

                // Highest score first. LINQ ordering is stable, so tied scores keep their
                // dictionary order.
                List<KeyValuePair<string, PlayerGameInfo>> ScoreList = data.Scores.OrderByDescending(oneScore => oneScore.Value.PlayerScore).ToList();

                string userId = Globals.Get("player_local_id").ToString();
                // Keys are matched with Contains, not equality. With no match, FirstOrDefault
                // returns a default pair that is not in the list, so IndexOf gives -1.
                UserIndex = ScoreList.IndexOf(ScoreList.Where(element => element.Key.Contains(userId)).FirstOrDefault()); // Index of this player
                NameField.Text = Globals.Get("player_name").ToString();

                // count is the 1-based rank shown in each row. The loop stops right after the row
                // for rank 10 is added.
                int count = 1;
                // Make Top 10 Scores Rank List
                foreach (var OneScore in ScoreList)
                {
                    HBoxContainer userDataRow = (HBoxContainer)OneUserDataRow.Instance();
                    userDataRow.Set("Rank", $"{count}");
                    userDataRow.Set("UserName", OneScore.Value?.Name ?? "");
                    userDataRow.Set("Score", $"{OneScore.Value?.PlayerScore}");

                    // if This player Update UI
                    if (OneScore.Key.Contains(userId))
                    {
                        userDataRow.GetNode<AnimationPlayer>("BounceAnimation").Play("bounce");
                    } 
                    
                    ParentContainer.AddChild(userDataRow);

                    count++;

                    // Break on top 10
                    if(count > 10)
                    {
                        break;
                    }
                }

                // Check is in Top 10 or Less
                if (UserIndex != -1)
                {
                    
                    // Indexes 0 to 9 already appear in the top ten with a bounce. For example,
                    // UserIndex 14 appends one extra row ranked 15.
                    if (UserIndex > 9)
                    {
                        KeyValuePair<string, PlayerGameInfo> OneScore = ScoreList[UserIndex];
                        HBoxContainer userDataRow = (HBoxContainer)OneUserDataRow.Instance();
                        userDataRow.Set("Rank", $"{UserIndex + 1}");
                        userDataRow.Set("UserName", OneScore.Value?.Name ?? "");
                        userDataRow.Set("Score", $"{OneScore.Value?.PlayerScore}");

                        userDataRow.GetNode<AnimationPlayer>("BounceAnimation").Play("bounce");

                        ParentContainer.AddChild(userDataRow);
                    }
                }
                else
                {

                    // For Player Who Are not In Top 10
                    HBoxContainer userDataRow = (HBoxContainer)OneUserDataRow.Instance();
                    // When the player is absent from the scores, a fixed "+20" rank is shown with
                    // the locally stored name and highest score.
                    userDataRow.Set("Rank", "+20");
                    userDataRow.Set("UserName", $"{Globals.Get("player_name")}");
                    userDataRow.Set("Score", $"{Globals.Get("player_highest_score")}");
                    userDataRow.GetNode<AnimationPlayer>("BounceAnimation").Play("bounce");

                    ParentContainer.AddChild(userDataRow);
                }               
            }
            catch(Exception e)
            {
                GD.Print(e, " OrderScores Catch");
            }
        }
    }
}
