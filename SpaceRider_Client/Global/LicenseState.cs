/*
 * Holds process-wide license data: the static constructor copies the purchase code and
 * verification key from Utils, while ProductInfo and IsValid start unset.
 */
using Godot;
using System.Security.Cryptography;

namespace SpaceRider_Client.Global {
    internal abstract class LicenseState {
        static LicenseState() {
            PurchaseCode = Utils.PurchaseCode;
            VerificationKey = Utils.VerificationKey;
        }

        internal static string ProductInfo;
        internal static string PurchaseCode;
        internal static string VerificationKey;
        internal static bool IsValid;
    }
}
