using System;
using System.Security.Cryptography;

namespace QuabeVan.Util
{
    /// <summary>
    /// Salted PBKDF2 password hashes. The stored string is "iterations:salt:hash", the salt and
    /// hash in Base64, so it carries all that ValidatePassword needs.
    /// </summary>
    public class PasswordHash
    {
        private const int SaltBytes = 24;
        private const int HashBytes = 24;
        private const int Iterations = 10000;

        public static string CreateHash(string password)
        {
            byte[] salt = new byte[SaltBytes];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(salt);
            }
            byte[] hash = Pbkdf2(password, salt, Iterations, HashBytes);
            return string.Format("{0}:{1}:{2}", Iterations, Convert.ToBase64String(salt), Convert.ToBase64String(hash));
        }

        public static bool ValidatePassword(string password, string storedHash)
        {
            string[] parts = storedHash.Split(':');
            byte[] salt = Convert.FromBase64String(parts[1]);
            byte[] hash = Convert.FromBase64String(parts[2]);
            byte[] testHash = Pbkdf2(password, salt, int.Parse(parts[0]), hash.Length);

            // Every byte is compared, so the time taken does not tell how much of the hash matched.
            int diff = 0;
            for (int i = 0; i < hash.Length; i++)
            {
                diff |= hash[i] ^ testHash[i];
            }
            return diff == 0;
        }

        private static byte[] Pbkdf2(string password, byte[] salt, int iterations, int outputBytes)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, iterations))
            {
                return pbkdf2.GetBytes(outputBytes);
            }
        }
    }
}
