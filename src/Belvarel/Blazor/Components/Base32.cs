/*
 * Packs each byte into an int bit buffer and, whenever 5 or more bits are waiting, emits the top 5
 * of them as an index into the 32-character alphabet.
 */
using System.Text;

namespace Belvarel.Blazor.Components;

public static class Base32
{
    private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

    /// <summary>
    /// RFC 4648 Base32; with padding the text is filled with '=' to a multiple of 8 characters.
    /// </summary>
    public static string ToBase32String(byte[] data, bool padding)
    {
        StringBuilder result = new StringBuilder();
        int buffer = 0;
        int bits = 0;
        foreach (byte b in data)
        {
            buffer = (buffer << 8) | b;
            bits += 8;
            while (bits >= 5)
            {
                bits -= 5;
                result.Append(Alphabet[(buffer >> bits) & 31]);
            }
        }
        // Pads the last 1 to 4 bits with zeros: one byte 0xFF gives 31 ('7') with 3 bits left,
        // then 111 becomes 11100 = 28 ('4'), so the result is "74======" with padding.
        if (bits > 0) result.Append(Alphabet[(buffer << (5 - bits)) & 31]);
        if (padding)
        {
            while (result.Length % 8 != 0) result.Append('=');
        }
        return result.ToString();
    }
}
