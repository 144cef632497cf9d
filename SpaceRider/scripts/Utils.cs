/*
 * Holds ad network settings as static readonly values: AdMob and Unity flags, unit identifiers and
 * a placement name. On ready it sets the verification key and purchase code statics on the base
 * Utils class, then runs the base _Ready.
 */
using Godot;
using SpaceRider_Client.Global;




namespace SpaceRider.scripts
{
    
    public class Utils : SpaceRider_Client.Global.Utils
    {
        static readonly bool AdmobAds = true;
        static readonly string AdmobBanner = "YOUR_ADMOB_BANNER_UNIT_ID";
        static readonly string AdmobInterstitial = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
        static readonly string AdmobRewarded = "YOUR_ADMOB_REWARDED_UNIT_ID";
        static readonly bool UnityAds = true;
        static readonly string UnityGameId = "YOUR_UNITY_GAME_ID";
        static readonly string UnityPlacementName = "video";

        public override void _Ready()
        {
            Utils.VerificationKey = "YOUR_VERIFICATION_KEY";
            Utils.PurchaseCode = "YOUR_PURCHASE_CODE";
         
            base._Ready();
        }
        
        
      
    }
}
