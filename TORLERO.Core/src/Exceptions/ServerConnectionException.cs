/*
 * REST API error for connection failures, with a message and an optional inner exception.
 */
using System;

namespace TORLERO.Core.Exceptions;

public class ServerConnectionException : RestApiException
{
    public ServerConnectionException( string msg) : base(msg)
    {
    }
    
    public ServerConnectionException( string msg,  Exception inner) : base(msg, inner)
    {
    }
}
