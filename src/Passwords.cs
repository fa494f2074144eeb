using System;
using System.Security.Cryptography;
using System.Web.Configuration;

namespace FreightApp
{
    /// <summary>
    /// Sign-in passwords are kept as "salt:hash" (PBKDF2, SHA-256, Base64), never as plain text.
    /// </summary>
    public static class Passwords
    {
        /// <summary>The first password a new or reset account gets (appSettings FirstPassword).</summary>
        public static string First => WebConfigurationManager.AppSettings["FirstPassword"];

        public static string Hash(string pass)
        {
            var salt = new byte[16];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(salt);
            return Convert.ToBase64String(salt) + ":" + Derive(pass, salt);
        }

        public static bool Verify(string pass, string stored)
        {
            string[] parts = (stored ?? "").Split(':');
            return pass != null && parts.Length == 2 && Derive(pass, Convert.FromBase64String(parts[0])) == parts[1];
        }

        static string Derive(string pass, byte[] salt)
        {
            using (var kdf = new Rfc2898DeriveBytes(pass, salt, 10000, HashAlgorithmName.SHA256))
                return Convert.ToBase64String(kdf.GetBytes(32));
        }
    }
}
