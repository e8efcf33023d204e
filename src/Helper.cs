using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

/// <summary>
/// Save helpers: the state is written as XML, then encrypted with the game's AES key.
/// </summary>
public static class Helper
{
    public static string Serialize<T>(T toSerialize)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        using (StringWriter writer = new StringWriter())
        {
            serializer.Serialize(writer, toSerialize);
            return writer.ToString();
        }
    }

    public static T Deserialize<T>(string toDeserialize)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        using (StringReader reader = new StringReader(toDeserialize))
        {
            return (T)serializer.Deserialize(reader);
        }
    }

    public static string Encrypt(string plainText)
    {
        return Security.EncryptStringAES(plainText);
    }

    public static string Decrypt(string cipherText)
    {
        return Security.DecryptStringAES(cipherText);
    }
}

/// <summary>
/// AES-256 in CBC mode with a key and IV derived from the game's passphrase. The cipher text is
/// base64, so it fits in PlayerPrefs strings and JSON.
/// </summary>
public static class Security
{
    private const string PASSPHRASE = "ninja-sword-arena";

    private static readonly byte[] key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(PASSPHRASE));
    private static readonly byte[] iv = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(PASSPHRASE));

    public static string EncryptStringAES(string plainText)
    {
        using (Aes aes = Aes.Create())
        using (ICryptoTransform encryptor = aes.CreateEncryptor(key, iv))
        {
            byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length));
        }
    }

    public static string DecryptStringAES(string cipherText)
    {
        using (Aes aes = Aes.Create())
        using (ICryptoTransform decryptor = aes.CreateDecryptor(key, iv))
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
        }
    }
}
