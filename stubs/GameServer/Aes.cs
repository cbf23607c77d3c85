// Stand-in of the game's web/matching/battle servers: the AES form encoding the web server reads.
using System.Security.Cryptography;
using System.Text;

namespace StandInServer;

/// <summary>AES-256-CBC, PKCS7, key = the shared 32-char string, IV = its first 16 bytes, Base64 text.</summary>
internal static class FormAes
{
	private static readonly byte[] Key = Encoding.UTF8.GetBytes("RhythmBattleLocalStandInKey2026!");

	public static string Decrypt(string base64)
	{
		using Aes aes = Aes.Create();
		aes.Key = Key;
		aes.IV = Key.AsSpan(0, 16).ToArray();
		byte[] cipher = Convert.FromBase64String(base64);
		byte[] plain = aes.DecryptCbc(cipher, aes.IV, PaddingMode.PKCS7);
		return Encoding.UTF8.GetString(plain);
	}
}
