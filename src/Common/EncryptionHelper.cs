/*
 * The registration check compares Decrypt(company_meta) with the company name. This build holds
 * no key and decodes nothing: Decrypt always throws, so every copy stays unregistered and the
 * trial limit stays in force.
 */
using System.Security.Cryptography;

namespace Common.Utilities
{
    public static class EncryptionHelper
    {
        public static string Decrypt(string cipherText)
        {
            throw new CryptographicException("No key to decode the registration code.");
        }
    }
}
