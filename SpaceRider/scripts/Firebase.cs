/*
 * Sets the database address and API key on the base Firebase class's static fields before running
 * its _Ready.
 */
using Godot;
using SpaceRider_Client.Global;


namespace SpaceRider.scripts
{
   public class Firebase : SpaceRider_Client.Global.Firebase
    {
    
            
        
        public override void _Ready()
        {
            Firebase.FireBaseDB = "https://YOUR_FIREBASE_PROJECT.firebaseio.com";
            Firebase.APIKey = "YOUR_FIREBASE_API_KEY";
            base._Ready();
        }

    }
}
