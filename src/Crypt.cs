using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class Crypt
{
    public Crypt()
    { }

    static byte[] EncryptStringToBytes_Aes(string plainText, byte[] Key, byte[] IV)
    {
        byte[] encrypted;
        // Create a new Aes instance.
        using (Aes aes = Aes.Create())
        {
            aes.Key = Key;
            aes.IV = IV;
            // ECB does not use the IV, so the IV only fills the property.
            aes.Mode = CipherMode.ECB;
            // Create an encryptor to perform the stream transform.
            ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
            // Create the streams used for encryption.
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {
                        //Write all data to the stream.
                        swEncrypt.Write(plainText);
                    }
                    // Read only after the StreamWriter is disposed: that closes the CryptoStream,
                    // which writes the final padded block, and MemoryStream.ToArray still works on
                    // a closed stream.
                    encrypted = msEncrypt.ToArray();
                    string base64String = Encoding.ASCII.GetString(msEncrypt.ToArray());
                }
            }
        }


        // Return the encrypted bytes from the memory stream.
        return encrypted;
    }

    static string DecryptStringFromBytes_Aes(byte[] cipherText, byte[] Key, byte[] IV)
    {
        // Declare the string used to hold the decrypted text.
        string plaintext = null;

        // Create an Aes object with the specified key and IV.
        using (Aes aesAlg = Aes.Create())
        {
            aesAlg.Key = Key;
            aesAlg.IV = IV;
            aesAlg.Mode = CipherMode.ECB;

            // Create a decrytor to perform the stream transform.
            ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
            // Create the streams used for decryption.
            using (MemoryStream msDecrypt = new MemoryStream(cipherText))
            {
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    // StreamReader defaults to UTF-8, which matches the default encoding of the
                    // StreamWriter used for encryption.
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                    {
                        // Read the decrypted bytes from the decrypting stream
                        // and place them in a string.
                        plaintext = srDecrypt.ReadToEnd();
                    }
                }
            }
        }

        return plaintext;
    }

    public static string Decrypt(string message)
    {
        string key = "YOUR_AES_KEY_16B";
        byte[] iv = new byte[16];
        Array.Clear(iv, 0, iv.Length);
        string data = string.Empty;
        using (AesManaged aesAlg = new AesManaged())
        {
            aesAlg.Mode = CipherMode.ECB;
            aesAlg.Padding = PaddingMode.PKCS7;
            // AES accepts only 16, 24 or 32 key bytes, and ASCII gives one byte per character, so
            // a key of any other length makes this setter throw.
            aesAlg.Key = System.Text.Encoding.ASCII.GetBytes(key);
            aesAlg.IV = iv;

            // The message must be Base64 text of the ciphertext, or FromBase64String throws a
            // FormatException.
            data = DecryptStringFromBytes_Aes(System.Convert.FromBase64String(message), aesAlg.Key, aesAlg.IV);
        }
        return data;
    }
}
