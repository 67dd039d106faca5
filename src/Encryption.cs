/*
 * Applies a reversible byte transform chosen by method. With Xor, each byte is combined with a
 * cycling key byte and a cycling iv byte, so Encrypt and Decrypt run the same Xor. With None, both
 * return the given array as is.
 */
using System.Text;

[System.Serializable]
public class Encryption
{
    public enum Method
    {
        None,
        Xor
    }
    public string key;
    public string iv;
    public Method method = Method.Xor;

    public byte[] Encrypt(byte[] bytes)
    {
        switch (method)
        {
            case Method.Xor:
                return Xor(bytes);
            default:
                return bytes;
        }
    }

    public byte[] Decrypt(byte[] bytes)
    {
        switch (method)
        {
            case Method.Xor:
                return Xor(bytes);
            default:
                return bytes;
        }
    }

    /// <summary>
    /// A null or empty string yields a one-byte array, so both counts in Xor are at least 1 and the
    /// wrap checks never index an empty array.
    /// </summary>
    private byte[] GetBytes(string str)
    {
        return string.IsNullOrEmpty(str) ? new byte[1] : Encoding.UTF8.GetBytes(str);
    }

    private byte[] Xor(byte[] bytes)
    {
        int bytesCount = bytes.Length;
        byte[] outBytes = new byte[bytesCount];
        byte[] keyBytes = GetBytes(this.key);
        byte[] ivBytes = GetBytes(this.iv);
        int keyCount = keyBytes.Length;
        int ivCount = ivBytes.Length;
        int b = 0, k = 0, i = 0;
        while (b < bytesCount)
        {
            // Key and iv indices wrap separately. With a 3-byte key and a 2-byte iv, byte 3 uses
            // key[0] and iv[1], so the pair of bytes repeats only every 6 bytes.
            if (k >= keyCount)
            {
                k = 0;
            }
            if (i >= ivCount)
            {
                i = 0;
            }
            outBytes[b] = (byte)(bytes[b] ^ keyBytes[k] ^ ivBytes[i]);
            ++b;
            ++k;
            ++i;
        }
        return outBytes;
    }
}
