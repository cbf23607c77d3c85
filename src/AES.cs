using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encoding of every web form value: AES-256-CBC with PKCS7 padding, Base64 text. The web server
/// reads the values with the same key; the IV is the key's first 16 bytes.
/// </summary>
public static class AES
{
    static readonly byte[] key = Encoding.UTF8.GetBytes("RhythmBattleLocalStandInKey2026!");

    public static string AESEncrypt256(string plain)
    {
        byte[] plainBytes = Encoding.UTF8.GetBytes(plain ?? string.Empty);
        using (Aes aes = Aes.Create())
        {
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = key;
            aes.IV = key.AsSpan(0, 16).ToArray();
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length));
            }
        }
    }
}
