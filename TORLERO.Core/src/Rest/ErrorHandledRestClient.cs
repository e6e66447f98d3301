/*
 * Wraps an IRestClient so that every request returns an observable whose failures go through a
 * fixed chain of exception handlers. The four verb methods only fix the HTTP method and forward to
 * Execute, which builds that chain and hands the same IInteractionHelper to each handler.
 */
using System;
using System.Net.Http;
using System.Reactive.Linq;
using TORLERO.Core.Contracts;
using TORLERO.Core.Exceptions;
using TORLERO.Core.Extensions;

namespace TORLERO.Core.Rest
{
    public class ErrorHandledRestClient
    {
        private readonly IInteractionHelper _interactionHelper;
        private readonly IRestClient _client;

        public ErrorHandledRestClient(IRestClient client, IInteractionHelper interactionHelper)
        {
            _client = client;
            _interactionHelper = interactionHelper;
        }

        public IObservable<T> Get<T>(string apiPath, params object[] parameters)
        {
            return Execute<T>(HttpMethod.Get, apiPath, parameters);
        }

        public IObservable<T> Post<T>(string apiPath, params object[] parameters)
        {
            return Execute<T>(HttpMethod.Post, apiPath, parameters);
        }

        public IObservable<T> Put<T>(string apiPath, params object[] parameters)
        {
            return Execute<T>(HttpMethod.Put, apiPath, parameters);
        }

        public IObservable<T> Delete<T>(string apiPath, params object[] parameters)
        {
            return Execute<T>(HttpMethod.Delete, apiPath, parameters);
        }

        public IObservable<T> Execute<T>(HttpMethod method, string apiPath, params object[] parameters)
        {
            // The handlers run in this order, and each Catch also sees errors raised by the
            // handlers above it, so an error from PromptLogin reaches the alert handlers below.
            // After a login prompt, Execute is called again from the start, so the repeated
            // request gets the whole chain, including another login prompt. SelectMany repeats the
            // request once for each value the prompt emits.
            return _client.Execute<T>(method, apiPath, parameters)
                .CatchRetry<T, ServerConnectionException>(_interactionHelper)
                .CatchRetry<T, InternalServerException>(_interactionHelper)
                .CatchRetry<T, TooManyRequestException>(_interactionHelper)
                .Catch((LoginRequiredException arg) => _interactionHelper.PromptLogin().SelectMany(_ => Execute<T>(method, apiPath, parameters)))
                .CatchAlert<T, BadRequestException>(_interactionHelper)
                .CatchAlert<T, ForbiddenRequestException>(_interactionHelper)
                .CatchAlert<T, UnauthorizedAccessException>(_interactionHelper)
                .CatchAlert<T, RequestValidationException>(_interactionHelper)
                .CatchSilent<T, InvalidOperationException>();
        }
    }
}
