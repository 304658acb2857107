// Stand-in for the Bend back-end: its sign-in tokens (JWT, HMAC-signed with a key made at start)
// and the TOTP check of the second factor (RFC 6238).
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.IdentityModel.Tokens;

class Auth
{
    readonly SymmetricSecurityKey key = new(RandomNumberGenerator.GetBytes(32));
    readonly JwtSecurityTokenHandler handler = new() { MapInboundClaims = false };

    /// <summary>Claims UserRole (AccessRole number), UserName and login (the login name) and exp;
    /// twoFARequired while the second factor is pending, else MustNextSetup=init when the user's
    /// data asks for a new password.</summary>
    public string Token(User user, bool twoFaPending)
    {
        var claims = new List<Claim> { new("UserRole", user.Role.ToString()), new("UserName", user.Login), new("login", user.Login) };
        if (twoFaPending)
        {
            claims.Add(new("twoFARequired", "true"));
        }
        else if (user.MustNextSetup)
        {
            claims.Add(new("MustNextSetup", "init"));
        }
        var token = handler.CreateJwtSecurityToken(subject: new ClaimsIdentity(claims),
            expires: DateTime.UtcNow.AddMinutes(twoFaPending ? 5 : 480),
            signingCredentials: new SigningCredentials(key, SecurityAlgorithms.HmacSha256));
        return handler.WriteToken(token);
    }

    /// <summary>The unblocked user of a valid token in the request's "token" header, or null. A token
    /// still waiting for its second factor is good only for that step (twoFaStep).</summary>
    public User? User(HttpContext context, IEnumerable<User> users, bool twoFaStep = false)
    {
        try
        {
            var principal = handler.ValidateToken(context.Request.Headers["token"].ToString(), new TokenValidationParameters
            {
                ValidateIssuer = false, ValidateAudience = false, IssuerSigningKey = key, ClockSkew = TimeSpan.Zero
            }, out _);
            if (principal.HasClaim(c => c.Type == "twoFARequired") != twoFaStep)
            {
                return null;
            }
            var login = principal.FindFirst("login")?.Value;
            return users.FirstOrDefault(u => u.Login == login && !u.IsBlocked);
        }
        catch (Exception)
        {
            return null;
        }
    }
}

static class Totp
{
    /// <summary>True when the code is the 6-digit HMAC-SHA1 TOTP (30 s step) of the base64 key for
    /// this step or the one before or after.</summary>
    public static bool Check(string? base64Key, string? code)
    {
        var key = new byte[64];
        if (string.IsNullOrEmpty(code) || !Convert.TryFromBase64String(base64Key ?? "", key, out var length) || length == 0)
        {
            return false;
        }
        var step = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30;
        return new[] { step - 1, step, step + 1 }.Any(s => Code(key[..length], s) == code.Trim());
    }

    static string Code(byte[] key, long step)
    {
        var counter = BitConverter.GetBytes(step);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(counter);
        }
        var hash = HMACSHA1.HashData(key, counter);
        var offset = hash[^1] & 0x0f;
        var binary = (hash[offset] & 0x7f) << 24 | hash[offset + 1] << 16 | hash[offset + 2] << 8 | hash[offset + 3];
        return (binary % 1_000_000).ToString("D6");
    }
}
