/*
 * Contract for turning a string into an encrypted string and back.
 */
namespace TORLERO.Core.Contracts;

public interface IEncryptionService
{
    string Encrypt(string original);
    string Decrypt(string encrypted);
}
