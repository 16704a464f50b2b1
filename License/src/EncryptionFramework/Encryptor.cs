using System.Security.Cryptography;
using System.Text;

namespace EncryptionFramework
{
    /// <summary>
    /// One-way keyed encryption: HMAC-SHA256 of the UTF-8 text under the UTF-8 key, written as
    /// upper-case hex. The same text and key always give the same result; an empty key is allowed.
    /// The result holds only 0-9 and A-F, so it never holds '-', '\' or '/'.
    /// </summary>
    public class Encryptor
    {
        public string encrypt(string text)
        {
            return encrypt(text, "");
        }

        public string encrypt(string text, string key)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key ?? "")))
            {
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
                StringBuilder hex = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                    hex.Append(b.ToString("X2"));
                return hex.ToString();
            }
        }
    }
}
