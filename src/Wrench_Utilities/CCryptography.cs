using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Wrench_Shared;

namespace Wrench_Utilities
{
    /// <summary>
    /// A symmetric pair on the framework's AES: what EncryptString makes, DecryptString reads back.
    /// The key is the one given, else the host's setting CryptographyKey.
    /// </summary>
    public partial class CCryptography
    {
        #region Constants

        /// <summary>Name of the key setting.</summary>
        public const string KEY_SETTING = "CryptographyKey";

        #endregion

        #region Private Members

        private CBaton moBaton;

        #endregion

        #region Constructor

        /// <summary>Cryptography for the baton's call.</summary>
        public CCryptography(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Encrypts a text (base64 of IV and cipher text). The IV is derived from the key and the text,
        /// so one text gives one cipher text: callers compare stored encrypted values (passwords) as text.
        /// </summary>
        public string EncryptString(string sPlainText, string sKey = null)
        {
            using (Aes oAes = MakeAes(sKey))
            {
                byte[] abPlain = Encoding.UTF8.GetBytes(sPlainText ?? string.Empty);
                using (HMACSHA256 oMac = new HMACSHA256(oAes.Key))
                {
                    byte[] abIV = new byte[oAes.BlockSize / 8];
                    Buffer.BlockCopy(oMac.ComputeHash(abPlain), 0, abIV, 0, abIV.Length);
                    oAes.IV = abIV;
                }
                using (ICryptoTransform oEncryptor = oAes.CreateEncryptor())
                {
                    byte[] abCipher = oEncryptor.TransformFinalBlock(abPlain, 0, abPlain.Length);
                    byte[] abResult = new byte[oAes.IV.Length + abCipher.Length];
                    Buffer.BlockCopy(oAes.IV, 0, abResult, 0, oAes.IV.Length);
                    Buffer.BlockCopy(abCipher, 0, abResult, oAes.IV.Length, abCipher.Length);
                    return Convert.ToBase64String(abResult);
                }
            }
        }

        /// <summary>Decrypts a text that EncryptString made with the same key.</summary>
        public string DecryptString(string sCipherText, string sKey = null)
        {
            byte[] abData = Convert.FromBase64String(sCipherText);
            using (Aes oAes = MakeAes(sKey))
            {
                byte[] abIV = new byte[oAes.BlockSize / 8];
                Buffer.BlockCopy(abData, 0, abIV, 0, abIV.Length);
                oAes.IV = abIV;
                using (ICryptoTransform oDecryptor = oAes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(oDecryptor.TransformFinalBlock(abData, abIV.Length, abData.Length - abIV.Length));
                }
            }
        }

        /// <summary>Encrypts a text with the setting's key; rsInfo tells how.</summary>
        public static void Encrypt_String(string sPlainText, ref string rsEncrypted, ref string rsInfo)
        {
            CBaton oBaton = new CBaton();
            rsEncrypted = new CCryptography(ref oBaton).EncryptString(sPlainText);
            rsInfo = "AES";
        }

        #endregion

        #region Private Methods

        private static Aes MakeAes(string sKey)
        {
            if (string.IsNullOrEmpty(sKey))
            {
                sKey = ConfigurationManager.AppSettings[KEY_SETTING];
                if (string.IsNullOrEmpty(sKey))
                {
                    throw new ConfigurationErrorsException("The setting " + KEY_SETTING + " is missing in the configuration.");
                }
            }
            Aes oAes = Aes.Create();
            using (SHA256 oHash = SHA256.Create())
            {
                oAes.Key = oHash.ComputeHash(Encoding.UTF8.GetBytes(sKey));
            }
            return oAes;
        }

        #endregion
    }
}
