/*
 * Both methods return their argument unchanged, so Decrypt(Encrypt(s)) equals s.
 */
using TORLERO.Core.Contracts;

namespace TORLERO.Core.Services
{
    public class EncryptionService : IEncryptionService
    {
        public EncryptionService()
        {
        }

        public string Decrypt(string encrypted) => encrypted;

        public string Encrypt(string original) => original;
    }
}
