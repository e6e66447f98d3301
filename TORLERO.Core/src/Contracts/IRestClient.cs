/*
 * Runs an HTTP method on an API path and yields a typed result observable.
 */
using System;
using System.Net.Http;

namespace TORLERO.Core.Contracts;

public interface IRestClient
{
    IObservable<T> Execute<T>(HttpMethod method, string apiPath, params object[] parameters);
}
