/*
 * Hashes new passwords with ASP.NET Core Identity's PasswordHasher and verifies stored values in
 * two formats. Stored values starting with either checked prefix go to PasswordHasher, where a
 * malformed value counts as a mismatch. Any other value is treated as an MD5 hex digest and
 * compared in constant time, ignoring case. An empty stored or given password always fails.
 */
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Identity;
using Store.Users.Entities;

namespace Store.Users.Services;

/// <summary>
/// 兼容 ASP.NET Core Identity 标准密文与历史 MD5 摘要
/// </summary>
public static class UserPassword
{
    private static readonly PasswordHasher<UserEntity> Hasher = new();

    public static string Hash(UserEntity user, string password)
    {
        return Hasher.HashPassword(user, password);
    }

    public static bool Verify(UserEntity user, string password)
    {
        if (string.IsNullOrEmpty(user.Password) || string.IsNullOrEmpty(password))
        {
            return false;
        }

        if (user.Password.StartsWith("AQAAAA", StringComparison.Ordinal)
            || user.Password.StartsWith("AA", StringComparison.Ordinal))
        {
            try
            {
                // SuccessRehashNeeded also counts as a match; the stored value is not rehashed
                // here.
                return Hasher.VerifyHashedPassword(user, user.Password, password)
                    != PasswordVerificationResult.Failed;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        // 历史 MD5 摘要：比较所给密码的十六进制 MD5
        return CryptographicOperations.FixedTimeEquals(
            Encoding.UTF8.GetBytes(user.Password.ToLowerInvariant()),
            Encoding.UTF8.GetBytes(Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(password)))));
    }
}
