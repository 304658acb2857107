using System.Security.Cryptography;

namespace BRIVATIA.Bend.Admin.Tests;

/// <summary>
/// The code an authenticator app shows now for a key: RFC 6238, HMAC-SHA1, 6 digits, 30 s.
/// </summary>
public static class Totp
{
    public const string AdminKey = "MTIzNDU2Nzg5MDEyMzQ1Njc4OTAxMjM0NTY3ODkwMTI=";

    public static string Now(string base64Key)
    {
        var counter = BitConverter.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30);
        Array.Reverse(counter);
        var hash = HMACSHA1.HashData(Convert.FromBase64String(base64Key), counter);
        var offset = hash[^1] & 0x0f;
        var binary = (hash[offset] & 0x7f) << 24 | hash[offset + 1] << 16 | hash[offset + 2] << 8 | hash[offset + 3];
        return (binary % 1_000_000).ToString("D6");
    }
}
