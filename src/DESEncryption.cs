/*
 * Encrypts strings with DES under a key derived from a password, and reverses it. Encrypt makes a
 * random IV and derives an 8-byte key from the password and that IV with PBKDF2. It writes the IV
 * in clear ahead of the ciphertext and Base64-encodes both. TryDecrypt reads the first 8 bytes
 * back as the IV, derives the same key and decrypts the rest.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class DESEncryption : IEncryption
{
    /// <summary>
    /// Shared by both methods; changing it changes every derived key, so earlier output no longer
    /// decrypts.
    /// </summary>
    private const int Iterations = 1000;

    public string Encrypt(string plainText, string password)
    {
        if (plainText == null)
            throw new ArgumentNullException("plainText");
        if (String.IsNullOrEmpty(password))
            throw new ArgumentNullException("password");
        DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();
        desProvider.GenerateIV();
        var key = new Rfc2898DeriveBytes(password, desProvider.IV, Iterations);
        // sizeof(double) is 8, the DES key length in bytes.
        var googByte = key.GetBytes(sizeof(double));
        using (MemoryStream memoryStream = new MemoryStream())
        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, desProvider.CreateEncryptor(googByte, desProvider.IV), CryptoStreamMode.Write))
        {
            // The IV is written to the memory stream directly, not through the crypto stream, so
            // it sits unencrypted at the front of the output.
            memoryStream.Write(desProvider.IV, 0, desProvider.IV.Length);
            byte[] inputBuffer = Encoding.UTF8.GetBytes(plainText);
            cryptoStream.Write(inputBuffer, 0, inputBuffer.Length);
            // Writes the padded final block so the buffer holds the complete ciphertext before it
            // is read.
            cryptoStream.FlushFinalBlock();
            return Convert.ToBase64String(memoryStream.ToArray());
        }
    }

    public bool TryDecrypt(string cipherText, string password, out string plainText)
    {
        // Null or empty input returns false with an empty plainText rather than throwing, unlike
        // Encrypt.
        if (String.IsNullOrEmpty(cipherText) || String.IsNullOrEmpty(password))
        {
            plainText = string.Empty;
            return false;
        }

        try
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (MemoryStream memoryStream = new MemoryStream(cipherBytes))
            {
                DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();
                byte[] iv = new byte[sizeof(double)];
                // Reads the 8-byte IV prefix; the crypto stream then continues from the current
                // position, so only the bytes after it are decrypted.
                memoryStream.Read(iv, 0, iv.Length);
                var key = new Rfc2898DeriveBytes(password, iv, Iterations);
                var googByte = key.GetBytes(sizeof(double));
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, desProvider.CreateDecryptor(googByte, iv), CryptoStreamMode.Read))
                using (StreamReader streamReader = new StreamReader(cryptoStream))
                {
                    plainText = streamReader.ReadToEnd();
                    return true;
                }
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            plainText = string.Empty;
            return false;
        }
    }
}
