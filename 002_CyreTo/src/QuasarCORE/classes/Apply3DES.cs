using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace QuasarCORE.classes
{
    /// <summary>
    /// Class to appply and get with 3des device, to add more security in conextion with the app to server
    /// </summary>
    public class Apply3DES
    {
        internal Apply3DES()
        { 
        }
        /// <summary>
        /// Method to play with 3DES. 
        /// </summary>
        /// <param name="raw">Raw data with clear message</param>
        /// <param name="key">Key for encrypt and decrypt with "3 DES"</param>
        /// <param name="IV">Indicator of vector, used for the provider to choice internal key for "3 DES"</param>
        internal void play(string raw, string key, string IV)
        {
            try
            {
                using (TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider())
                {
                    // Step 2. Create Key and Initialization Vector         

                    tdes.Key = TruncateHash(key, tdes.KeySize / 8);
                    tdes.IV = TruncateHash(IV, tdes.BlockSize / 8);

                    // Step 3. Encrypt Plain Text                 
                    byte[] cipherText = Encrypt(raw, tdes.Key, tdes.IV);
                    // Cipher text is arbitrary bytes, so this UTF-8 print is not reversible.
                    System.Console.WriteLine("Encrypted data: " + Encoding.UTF8.GetString(cipherText));

                    // Step 4. Decrypt Cipher Text                 
                    string plainText = Decrypt(cipherText, tdes.Key, tdes.IV);
                    System.Console.WriteLine("Decrypted data: " + plainText);
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
            }
            System.Console.ReadKey();
        }
        /// <summary>
        /// Used to salt the key and is normalized to send a strength key
        /// </summary>
        /// <param name="_key">key to add</param>
        /// <param name="_length">lenth of byte array</param>
        /// <returns>arrays of bytes with the strength key</returns>
        protected byte[] TruncateHash(string _key, int _length)
        {
            byte[] sha1Hash = null;
            byte[] result = null;
            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();

            try
            {
                // Hash the key.
                byte[] keyBytes = Encoding.Unicode.GetBytes(_key);
                sha1Hash = sha1.ComputeHash(keyBytes);

                // Truncate or pad the hash.
                result = new byte[_length];
                Array.Copy(sha1Hash, 0, result, 0, sha1Hash.Length < _length ? sha1Hash.Length : _length);


            }
            catch
            {
                // When hashing fails, result is still null and the method returns null.
                sha1Hash = null;
            }

            return result;
        }

        /// <summary>
        /// Call "TripleDESCryptoServiceProvider" Provider to encrypt the data with raw data. Optional add IV for more Safetly Encrypt/Decript the data
        /// </summary>
        /// <param name="plainText">Raw data</param>
        /// <param name="Key">Key to convert the data</param>
        /// <param name="IV">Indicator of vector, used for the provider to choice internal key for "3 DES"</param>
        /// <returns></returns>
        internal byte[] Encrypt(string plainText, byte[] Key, byte[] IV)
        {
            byte[] encrypted;
            // Create a new TripleDESCryptoServiceProvider.
            using (TripleDESCryptoServiceProvider tdsAlg = new TripleDESCryptoServiceProvider())
            {

                // Create encryptor  
                ICryptoTransform encryptor = tdsAlg.CreateEncryptor(Key, IV);

                // Create MemoryStream  
                using (MemoryStream ms = new MemoryStream())
                {
                    // Create crypto stream using the CryptoStream class. This class is the key to encryption  
                    // and encrypts and decrypts data from any given stream. In this case, we will pass a memory stream  
                    // to encrypt  
                    using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {

                        // Create StreamWriter and write data to a stream  
                        using (StreamWriter sw = new StreamWriter(cs))
                        {
                            sw.Write(plainText);
                        }

                        // Read after the StreamWriter is disposed, because disposing it also
                        // closes the CryptoStream, which writes the final padded block into ms.
                        encrypted = ms.ToArray();
                    }
                }
            }


            // Return encrypted data  
            return encrypted;
        }
        /// <summary>
        /// Call "TripleDESCryptoServiceProvider" Provider to decryot the data codified.
        /// </summary>
        /// <param name="cipherText">ipher Text to decrypt</param>
        /// <param name="Key">Key to convert the data</param>
        /// <param name="IV">Indicator of vector, used for the provider to choice internal key for "3 DES"</param>
        /// <returns></returns>
        internal string Decrypt(byte[] cipherText, byte[] Key, byte[] IV)
        {
            string plaintext = null;

            // Create TripleDESCryptoServiceProvider
            using (TripleDESCryptoServiceProvider tdsAlg = new TripleDESCryptoServiceProvider())
            {

                // Create a decryptor 
                ICryptoTransform decryptor = tdsAlg.CreateDecryptor(Key, IV);

                // Create the streams used for decryption. 
                using (MemoryStream ms = new MemoryStream(cipherText))
                {
                    // Create crypto stream 
                    using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                    {
                        // Read crypto stream 
                        using (StreamReader reader = new StreamReader(cs))
                            plaintext = reader.ReadToEnd();
                    }
                }
            }

            return plaintext;
        }
    }
}
