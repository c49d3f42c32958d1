/*
 * Encrypts strings to TripleDES byte arrays and decrypts them back, with the key derived from a
 * caller-supplied passphrase. The constructor hashes the passphrase through TruncateHash into the
 * Key and IV of a held provider. EncryptData and DecryptData only read that Key and IV, and each
 * call builds a fresh provider with default mode and padding, so both directions match. Text is
 * UTF-16 on both sides, and results or exceptions come back inside an Error object instead of
 * being thrown.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Seltetec.clases;

namespace LandaRa.classes
{

	public class Simple3Des {
       /// <summary>
       /// Holds only the derived Key and IV; the actual cipher work is done by the per-call
       /// providers.
       /// </summary>
       protected TripleDESCryptoServiceProvider TripleDes;
		
        /// <summary>
        /// Inicialización del objeto cifrador
        /// </summary>
        /// <param name="_key">Clave para las operaciones</param>
        public Simple3Des(string _key)
		{
			TripleDes = new TripleDESCryptoServiceProvider(); 
			// KeySize is in bits, so the default 192 becomes 24 bytes; SHA-1 yields only 20, so
			// TruncateHash leaves the last 4 key bytes zero.
			TripleDes.Key = TruncateHash(_key, TripleDes.KeySize / 8); 
			// The IV comes from hashing an empty string, so it is the same for every key and every
			// instance; BlockSize 64 bits gives 8 bytes, all taken from the hash.
			TripleDes.IV = TruncateHash("", TripleDes.BlockSize / 8); 
		}

        /// <summary>
        /// Acorta la cadena de la clave con un algoritmo SHA1
        /// </summary>
        /// <param name="_key">Clave en bruto</param>
        /// <param name="_length">tamaño que se desea</param>
        /// <returns></returns>
        protected byte[] TruncateHash(string _key, int _length) {

            byte[] truncateHash = null
                , resultBytes = null;

            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
            
            try
            {
                byte[] bytes = Encoding.Unicode.GetBytes(_key);
                truncateHash = sha1.ComputeHash(bytes);
                resultBytes = new byte[_length];
                // Copies min(20, _length) bytes: for _length 24 the tail stays zero, and for
                // _length 8 the hash is cut to its first 8 bytes.
                Array.Copy(truncateHash, 0, resultBytes, 0, truncateHash.Length < _length ? truncateHash.Length : _length);
            }
            catch {
                truncateHash = null; 
            }

            return resultBytes;
        }

        public Error EncryptData(string _plaintext)
		{
            Error _resEncrypt = new Error();
            string result = string.Empty;
            byte[] encryptedStringBytes = null;

            try
            {
                using (var desService = new TripleDESCryptoServiceProvider())
                {
                    // Uses the same Key and IV as DecryptData, and the new provider's default mode
                    // and padding match the decryptor's, which is what makes the round trip work.
                    var encryptor = desService.CreateEncryptor(TripleDes.Key, TripleDes.IV);

                    using (var memoryStream = new MemoryStream())
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            // Disposing the writer also disposes the CryptoStream, which flushes
                            // the final padded block into memoryStream before ToArray reads it.
                            using (var streamWriter = new StreamWriter(cryptoStream, Encoding.Unicode))
                            {
                                streamWriter.Write(_plaintext);
                            }

                            // ToArray still works after the chain above has closed the
                            // MemoryStream; ReturnObject gets the raw bytes, not Base64.
                            encryptedStringBytes = memoryStream.ToArray();
                            _resEncrypt.ReturnObject = encryptedStringBytes;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = string.Empty;
                _resEncrypt.setError(ex);
            }


            return _resEncrypt;
		}

		public Error DecryptData(string encryptedBytes)
		{
            // Expects Base64; the decoding happens outside any try, so a null or malformed string
            // throws instead of returning an Error.
            byte[] encryptedBytesArray = Convert.FromBase64String(encryptedBytes);
			return DecryptData(encryptedBytesArray);
		}

		public Error DecryptData(byte[] encryptedBytes)
		{
            Error _resDecrypt = new Error();
            string plaintText = string.Empty;

            try
            {
                using(var desService = new TripleDESCryptoServiceProvider() )
                {
                    var decryptor = desService.CreateDecryptor(TripleDes.Key, TripleDes.IV);

                    using (var memoryStream = new MemoryStream(encryptedBytes))
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            // Must use the same UTF-16 encoding as EncryptData; a wrong key or
                            // corrupted bytes surface as an exception that the catch below stores
                            // in the Error.
                            using (var streamReader = new StreamReader(cryptoStream, Encoding.Unicode))
                            {
                                plaintText = streamReader.ReadToEnd();
                            }
                        }
                    }
                }

                // Reached only if the whole stream decrypted, so on failure ReturnObject is not
                // assigned here and the Error carries the exception instead.
                _resDecrypt.ReturnObject = plaintText;
            }
            catch(Exception ex)
            {
                _resDecrypt.setError(ex);
            }

            return _resDecrypt;
		}
	}
}
