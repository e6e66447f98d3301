/*
 * Contract for checking whether a given host can be reached.
 */
namespace TORLERO.Core.Contracts;

public interface IHostService
{
    bool IsHostReachable(string host);
}
