using System.IO;
using System.Security.Cryptography;

namespace Wrench_Utilities
{
    /// <summary>
    /// File cryptography on the same key as the strings.
    /// </summary>
    public partial class CCryptography
    {
        #region Files

        /// <summary>
        /// Decrypts a file made with this key (the IV, then the cipher text) into another file.
        /// </summary>
        /// <param name="sSourceFile">The encrypted file.</param>
        /// <param name="sTargetFile">The file to write the plain content to.</param>
        public void DecryptFile(string sSourceFile, string sTargetFile)
        {
            using (Aes oAes = MakeAes(null))
            using (FileStream oSource = File.OpenRead(sSourceFile))
            {
                byte[] abIV = new byte[oAes.BlockSize / 8];
                if (oSource.Read(abIV, 0, abIV.Length) != abIV.Length)
                {
                    throw new CryptographicException("The file " + sSourceFile + " is not encrypted content.");
                }
                oAes.IV = abIV;
                using (ICryptoTransform oDecryptor = oAes.CreateDecryptor())
                using (CryptoStream oPlain = new CryptoStream(oSource, oDecryptor, CryptoStreamMode.Read))
                using (FileStream oTarget = File.Create(sTargetFile))
                {
                    oPlain.CopyTo(oTarget);
                }
            }
        }

        #endregion
    }
}
