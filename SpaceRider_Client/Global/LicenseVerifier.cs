/*
 * Checks an RSA signature over one string built from the data, a separator read from the string
 * table, and the extra data, using a public key loaded once by the static constructor.
 */
using System;
using Godot;
using System.Text;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace SpaceRider_Client.Global {
    public abstract class LicenseVerifier {
        private static readonly string PublicKey;

        static LicenseVerifier()
        {
            PublicKey = StringTable.Get(288);
        }

        internal static bool VerifySignature(string data, string extraData, string signature) {
            bool verified;
            try {
                ASCIIEncoding encoding = new ASCIIEncoding();
                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                // Null or empty data is rejected before any key parsing.
                if (string.IsNullOrEmpty(data)) {
                    return false;
                }

                byte[] keyBytes = Convert.FromBase64String(PublicKey);
                rsa.FromXmlString(encoding.GetString(keyBytes));

                // Hashes the ASCII bytes with SHA-1, and the signature must be Base64.
                verified = rsa.VerifyData(encoding.GetBytes(data + encoding.GetString(Convert.FromBase64String(StringTable.Get(276))) + extraData), new SHA1CryptoServiceProvider(), Convert.FromBase64String(signature));
            } catch (CryptographicException ex) {
                GD.Print(ex.Message);
                verified = false;
            }
            return verified;
        }
    }
}
