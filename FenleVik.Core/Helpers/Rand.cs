/*
 * Builds random strings of letters and digits using BouncyCastle's SecureRandom.
 */
using System;
using System.Linq;
using Org.BouncyCastle.Security;

namespace FenleVik.Core.Helpers
{
    public static class Rand
    {
        private const string Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        private static readonly SecureRandom Random = new SecureRandom();

        public static string String(int length)
        {
            // Each character is drawn independently from the 62 listed characters; a length of 0
            // gives an empty string.
            return new string(Enumerable.Repeat(Chars, length).Select(s => s[Random.Next(s.Length)]).ToArray());
        }
    }
}
