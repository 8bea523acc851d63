/*
 * Encrypts and decrypts text with Rijndael, taking the key and IV from the password given to the
 * constructor. The ciphertext travels as Base64 that XmlConvert escapes, so it can sit in an XML
 * name. EncryptXml and DecryptXml derive key material the same way, so text round-trips only under
 * the same password.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Xml;

namespace WiseDetector.Common
{
    class Encription
    {
        RijndaelManaged RijndaelCipher;
        string Password;

        public Encription(string password)
        {
            RijndaelCipher = new RijndaelManaged();
            Password = password;
        }

        public string DecryptXml(string str)
        {
           
            string ret = "";
            try
            {
                byte[] cipherBytes = Convert.FromBase64String(XmlConvert.DecodeName(str));
                // The salt is the ASCII digits of the password length, e.g. a 12-character
                // password gives the two bytes of "12".
                byte[] salt = Encoding.ASCII.GetBytes(Password.Length.ToString());
                using (PasswordDeriveBytes secretKey = new PasswordDeriveBytes(Password, salt))
                {

                    // The key (32 bytes) must be read before the IV (16 bytes), because successive
                    // GetBytes calls continue one derived stream. EncryptXml reads them in the
                    // same order.
                    ICryptoTransform decryptor = RijndaelCipher.CreateDecryptor(secretKey.GetBytes(32), secretKey.GetBytes(16));
                    MemoryStream memoryStream = new MemoryStream(cipherBytes);
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        // Plaintext is never longer than its ciphertext, so a buffer of
                        // cipherBytes.Length holds it, and decryptedCount trims the slack left by
                        // padding.
                        byte[] plainBytes = new byte[cipherBytes.Length];
                        int decryptedCount = cryptoStream.Read(plainBytes, 0, plainBytes.Length);

                        memoryStream.Close();
                        cryptoStream.Close();

                        ret = Encoding.Unicode.GetString(plainBytes, 0, decryptedCount);
                    }
                }
            }
            catch(Exception ex)
            {

                // Any failure, such as input that is not Base64 or a wrong password, gives null
                // instead of an exception.
                return null;
            }
            return ret;
        }

        public string EncryptXml(string inputText)
        {
            byte[] plainText = Encoding.Unicode.GetBytes(inputText);
            byte[] salt = Encoding.ASCII.GetBytes(Password.Length.ToString());
            using (PasswordDeriveBytes secretKey = new PasswordDeriveBytes(Password, salt))
            { 
                ICryptoTransform encryptor = RijndaelCipher.CreateEncryptor(secretKey.GetBytes(32), secretKey.GetBytes(16));

                MemoryStream memoryStream = new MemoryStream();
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(plainText, 0, plainText.Length);
                    cryptoStream.FlushFinalBlock();

                    byte[] cipherBytes = memoryStream.ToArray();

                    memoryStream.Close();
                    cryptoStream.Close();

                    return XmlConvert.EncodeName(Convert.ToBase64String(cipherBytes));
                }
            }
        }  
    }
}
