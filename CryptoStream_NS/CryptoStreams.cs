using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CryptoStream_NS
{
    /// <summary>
    /// Writes UTF-8 text to a file, encrypted with AES (256-bit key, 16-byte IV, CBC, PKCS7).
    /// </summary>
    public class CryptoWriter
    {
        private readonly Aes aes;
        private readonly StreamWriter writer;

        public CryptoWriter(byte[] key, byte[] iv, string path)
        {
            aes = Aes.Create();
            FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write);
            CryptoStream crypto = new CryptoStream(file, aes.CreateEncryptor(key, iv), CryptoStreamMode.Write);
            writer = new StreamWriter(crypto, new UTF8Encoding(false));
        }

        public void WriteLine(string line)
        {
            writer.WriteLine(line);
        }

        public void Flush()
        {
            writer.Flush();
        }

        public void Close()
        {
            writer.Close();
            aes.Dispose();
        }
    }

    public abstract class AReader
    {
        public abstract string ReadLine();
        public abstract void Close();
    }

    /// <summary>
    /// Reads back the text that a CryptoWriter with the same key and IV wrote.
    /// </summary>
    public class CryptoReader : AReader
    {
        private readonly Aes aes;
        private readonly FileStream file;
        private readonly StreamReader reader;

        public CryptoReader(byte[] key, byte[] iv, string path)
        {
            aes = Aes.Create();
            file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            CryptoStream crypto = new CryptoStream(file, aes.CreateDecryptor(key, iv), CryptoStreamMode.Read);
            reader = new StreamReader(crypto, Encoding.UTF8);
        }

        public override string ReadLine()
        {
            return reader.ReadLine();
        }

        public string ReadToEnd()
        {
            return reader.ReadToEnd();
        }

        /// <summary>
        /// Closing before the end was read leaves the cipher's last block unchecked, which Mono
        /// reports as bad padding, and a file that is no whole number of blocks makes it throw
        /// ArgumentException; whatever the reader throws, the file is closed all the same.
        /// </summary>
        public override void Close()
        {
            try
            {
                reader.Close();
            }
            catch (System.Exception)
            {
                file.Close();
            }
            aes.Dispose();
        }
    }
}
