/*
 * Talks to Firebase over REST through a caller-supplied Godot HTTPRequest. It first signs in,
 * either anonymously or with a refresh token, then reads and writes player entries under
 * firebase_pool/scores in the realtime database. Each method sends one request, awaits the
 * request_completed signal, and treats only status 200 as success; otherwise it prints the
 * response body or error. Sign-in results are kept in UserLoginData and copied into the
 * global_variables node, whose player_token every database call reads, so a sign-in must succeed
 * before the score and name methods run. All methods are async void and catch their own
 * exceptions, so callers get no result or error back.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Godot;
using SpaceRider_Client.Classes;
using System.Text;
using GDC = Godot.Collections;

namespace SpaceRider_Client.Global
{
    public class Firebase : Node
    {
        private UTF8Encoding Utf8;
        private AnonymousUser UserLoginData;
        private Node Globals;
        /// <summary>
        /// FireBaseDB and APIKey are static, so every instance shares them. APIKey is concatenated
        /// into both auth URLs once in _Ready, so it must already hold its value by then; later
        /// changes do not reach SignInURL or TokenSignInURL.
        /// </summary>
        protected static string FireBaseDB { get; set; }
        protected static string APIKey { get; set; }
        private string SignInURL { get; set; }
        private string TokenSignInURL { get; set; }

        public override void _Ready()
        {

            // Looked up by absolute path, so the global_variables node must already exist under
            // the root when this node becomes ready.
            Globals = GetNode("/root/global_variables");
            SignInURL = "https://identitytoolkit.googleapis.com/v1/accounts:signUp?key=" + APIKey;
            TokenSignInURL = "https://securetoken.googleapis.com/v1/token?key=" + APIKey;
            Utf8 = new UTF8Encoding();
        }
        public async void SignInAnonymously(HTTPRequest httpRequest)
        {
        try{
            Dictionary<string, bool> postData = new Dictionary<string, bool>();
            postData.Add("returnSecureToken", true);
            httpRequest.Request(SignInURL, null, true, HTTPClient.Method.Post, JsonConvert.SerializeObject(postData));

            // The awaited array holds the signal's arguments in order: result, response code,
            // headers and body bytes. That is why index 1 is read as the status and index 3 as the
            // body.
            object[] userlogindata = await ToSignal(httpRequest, "request_completed");
            if ((int)(userlogindata[1]) == 200)
            {
                UserLoginData = JsonConvert.DeserializeObject<AnonymousUser>(Utf8.GetString((byte[])userlogindata[3]));
                Globals.Set("player_token", UserLoginData.IdToken);
                Globals.Set("player_local_id", UserLoginData.UserId);
                Globals.Call("userdata_save", UserLoginData.UserId, UserLoginData.RefreshToken );
                // A new anonymous account gets the stored high score and name written immediately.
                // This reuses the same HTTPRequest, which is free again because the sign-up
                // request has already completed.
                SavePlayerScore(httpRequest, int.Parse(Globals.Get("player_highest_score").ToString()), Globals.Get("player_name").ToString());
            }
            else
            {
                FirebaseGeneralError er = JsonConvert.DeserializeObject<FirebaseGeneralError>(Utf8.GetString((byte[])userlogindata[3]));
                GD.Print(er.Error.Message);
            }
        }catch(Exception E){
            GD.Print(E.Message, " Firebase - SignInAnonymously");
        }
        }
        /// <summary>
        /// Exchanges a saved refresh token for a new ID token and stores the same globals as
        /// SignInAnonymously, but it does not write the score afterwards.
        /// </summary>
        private async void TokenSignIn(string userLocalTokenId, HTTPRequest httpRequest)
        {
            try
            {
                Dictionary<string, string> postData = new Dictionary<string, string>
            {
                { "grant_type", "refresh_token" },
                { "refresh_token", userLocalTokenId }

            };
                httpRequest.Request(TokenSignInURL, null, true, HTTPClient.Method.Post, JsonConvert.SerializeObject(postData));

                object[] userlogindata = await ToSignal(httpRequest, "request_completed");
                if ((int)(userlogindata[1]) == 200)
                {
                    UserLoginData = JsonConvert.DeserializeObject<AnonymousUser>(Utf8.GetString((byte[])userlogindata[3]));
                    Globals.Set("player_token", UserLoginData.IdToken);
                    Globals.Set("player_local_id", UserLoginData.UserId);
                    Globals.Call("userdata_save", UserLoginData.UserId, UserLoginData.RefreshToken);

                }
                else
                {
                    FirebaseGeneralError er = JsonConvert.DeserializeObject<FirebaseGeneralError>(Utf8.GetString((byte[])userlogindata[3]));
                    // Any non-200 reply, such as a rejected refresh token, falls back to creating
                    // a new anonymous account. SignInAnonymously is async void and returns at its
                    // first await, so this error is printed after the sign-up request has been
                    // sent.
                    SignInAnonymously(httpRequest);
                    GD.Print(er.Error.Message);
                }


            }
            catch (Exception E)
            {
                GD.Print(E.Message, " Firebase - TokenSignIn");
                return;
            }
        }

        private async void GetScores(HTTPRequest httpRequest)//Gets the scores from the database
        {
            try
            {
                  string token = Globals.Get("player_token").ToString();
            // Fetches the whole scores node, passing the ID token as access_token. The reply body
            // is only used for printing on failure.
            httpRequest.Request(FireBaseDB + ("/firebase_pool/scores.json?access_token=" + token), null, true, HTTPClient.Method.Get, "");

            object[] data = await ToSignal(httpRequest, "request_completed");
            if ((int)(data[1]) != 200)
            {
                GD.Print(Utf8.GetString((byte[])data[3]));
            }
            }
            catch (Exception E)
            {
                GD.Print(E.Message, "Firebase - GetScores");
            }
           
        }
        private async void SavePlayerScore(HTTPRequest httpRequest, int score, string name)//Saves the player's score in the database
        {
          try
          {
               string token = Globals.Get("player_token").ToString();
            // Keyed by user id, so the PATCH on the scores node merges just this one child and
            // leaves other players' entries alone; for UserId abc the body is {"abc":{...}}.
            // UserLoginData stays null until a sign-in succeeds, and until then this line throws
            // into the catch.
            string json = JsonConvert.SerializeObject(new Dictionary<string, PlayerGameInfo>() {
                { UserLoginData.UserId, new PlayerGameInfo(){Name = name, PlayerScore = score } }
                });
            httpRequest.Request(FireBaseDB + ("/firebase_pool/scores/.json?access_token=" + token), null, true, HTTPClient.Method.Patch, json);
            GD.Print(json);
            object[] data = await ToSignal(httpRequest, "request_completed");
            if ((int)(data[1]) == 200)
            {
                GD.Print("Player saved on database. ", Utf8.GetString((byte[])data[3]));
            }
            else
            {
                GD.Print(Utf8.GetString((byte[])data[3]));
            }
          }
          catch (System.Exception E)
          {
                GD.Print(E.Message, "Firebase - GetPlayerScore");
          }
       
        }
        private async void UpdatePlayerScore(HTTPRequest httpRequest, int score)//Saves the player's score in the database
        {
           try
           {
               string token = Globals.Get("player_token").ToString();
            string json = JsonConvert.SerializeObject(new PlayerGameInfo(){Name = Globals.Get("player_name").ToString(), PlayerScore = score});
            // Targets the player's own child, for example /firebase_pool/scores/abc.json for
            // UserId abc. The body carries both fields, with the name re-read from player_name so
            // it is written alongside the new score.
            string urlPath = "/firebase_pool/scores/" + UserLoginData.UserId + ".json?access_token=" + token;
            httpRequest.Request(FireBaseDB + urlPath , null, true, HTTPClient.Method.Patch, json);
            object[] data = await ToSignal(httpRequest, "request_completed");
            if ((int)(data[1]) == 200)
            {
                GD.Print("Player's score was updated. ", Utf8.GetString((byte[])data[3]));
            }
            else
            {
                GD.Print(Utf8.GetString((byte[])data[3]));
            }
           }
           catch (System.Exception E)
           {
                GD.Print(E.Message, "Firebase - GetPlayerScore");
           }
            
        }
        private async void UpdatePlayerName(HTTPRequest httpRequest, string name)//Saves the player's name in the database
        {
          try
          {
                string token = Globals.Get("player_token").ToString();
            // Uses the same child path as UpdatePlayerScore, with the score taken from
            // player_highest_score. A non-numeric value there makes int.Parse throw into the catch
            // before any request is sent.
            string json = JsonConvert.SerializeObject(new PlayerGameInfo(){Name = name, PlayerScore = int.Parse(Globals.Get("player_highest_score").ToString())});
            httpRequest.Request(FireBaseDB + ("/firebase_pool/scores/" + UserLoginData.UserId + ".json?access_token=" + token), null, true, HTTPClient.Method.Patch, json);
            object[] data = await ToSignal(httpRequest, "request_completed");
            if ((int)(data[1]) == 200)
            {
                GD.Print("Player's name was updated ", Utf8.GetString((byte[])data[3]));
            }
            else
            {
                GD.Print(Utf8.GetString((byte[])data[3]));
            }
          }catch (System.Exception E)
          {
                GD.Print(E.Message, "Firebase - GetPlayerScore");
          }
          
        }

    }
}
