/*
 * Reachability is judged only by whether the device reports internet access; the host name is not
 * examined.
 */
using TORLERO.Core.Contracts;
using Microsoft.Maui.Networking;

namespace MyDay.Services;

public class HostService : IHostService
{
    public HostService() { }

    public bool IsHostReachable(string host)
    {
        return Connectivity.NetworkAccess == NetworkAccess.Internet;
    }
}
