/*
 * Unit tests for ErrorHandledRestClient, using two fakes. FailingClient throws queued exceptions
 * on successive calls and then answers "ok". AnsweringHelper confirms every prompt at once and
 * records it. Each test queues one exception, then checks the result, how often the inner call ran
 * and which prompt was shown.
 */
using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using TORLERO.Core.Contracts;
using TORLERO.Core.Exceptions;
using TORLERO.Core.Rest;

namespace MyDay.Tests.Core;

public class ErrorHandledRestClientTests
{
    /// <summary>Fails each call with the next queued exception, then answers "ok".</summary>
    private sealed class FailingClient(params Exception[] failures) : IRestClient
    {
        /// <summary>
        /// Failures are thrown in the order they were given.
        /// </summary>
        private readonly Queue<Exception> _failures = new(failures);
        public int Calls { get; private set; }

        /// <summary>
        /// Defer runs the counting and dequeuing on each subscription. A retry that subscribes
        /// again therefore reaches the next failure, or "ok" once the queue is empty.
        /// </summary>
        public IObservable<T> Execute<T>(HttpMethod method, string apiPath, params object[] parameters) =>
            Observable.Defer(() =>
            {
                Calls++;
                // The cast goes through object and works only when T is string, which is the type
                // every test asks for.
                return _failures.Count > 0 ? Observable.Throw<T>(_failures.Dequeue()) : Observable.Return((T)(object)"ok");
            });
    }

    /// <summary>Answers every prompt at once, as a user confirming it would, and counts them.</summary>
    private sealed class AnsweringHelper : IInteractionHelper
    {
        public List<string> Asked { get; } = new();

        /// <summary>
        /// A completed Unit value stands for the user's confirmation, so the client continues right
        /// away.
        /// </summary>
        private IObservable<Unit> Answer(string what)
        {
            Asked.Add(what);
            return Observable.Return(Unit.Default);
        }

        public IObservable<Unit> ShowShouldRetry(string message, bool cancelable, string title = "Alert") => Answer("retry: " + message);
        public IObservable<Unit> ShowAlert(string msg, string title = "Alert", string okButton = "Ok") => Answer("alert: " + msg);
        public IObservable<Unit> PromptLogin() => Answer("login");
        public string GetRetryMessage(Exception ex) => ex.Message;
        public string GetAlertMessage(Exception ex) => ex.Message;
        public string GetRetryTitle(Exception exception) => "Error";
        /// <summary>
        /// Prompts these tests never expect throw, so a test that reaches one fails.
        /// </summary>
        public IObservable<Unit> PromptConfirm(string message, string title = "Confirm", string acceptButton = "Yes", string rejectButton = "No") => throw new NotSupportedException();
        public void SafeAlert(string msg, string title = "Error") => throw new NotSupportedException();
        public void ShowOptionsPicker(Dictionary<string, Action> actions, string title, Action onCancel) => throw new NotSupportedException();
        public void MakePhoneCall(string number) => throw new NotSupportedException();
        public IObservable<Unit> OpenLoginPopup() => throw new NotSupportedException();
        public IObservable<string> PickPhoto(int? desiredWidth = 1800, int? desiredHeight = 1800) => throw new NotSupportedException();
        public IObservable<string> PickVideo() => throw new NotSupportedException();
        public IObservable<Unit> ShowPhoto(string localPath, string? url = null) => throw new NotSupportedException();
        public IObservable<Unit> ShowVideo(string local, string? url = null) => throw new NotSupportedException();
    }

    [Fact]
    public async Task ConnectionErrorAsksToRetryAndRepeatsTheCall()
    {
        var inner = new FailingClient(new ServerConnectionException("offline"));
        var helper = new AnsweringHelper();

        var result = await new ErrorHandledRestClient(inner, helper).Get<string>("todos");

        Assert.Equal("ok", result);
        // Two calls: the failing one, plus one repeat after the retry prompt.
        Assert.Equal(2, inner.Calls);
        Assert.Equal(new[] { "retry: offline" }, helper.Asked);
    }

    [Fact]
    public async Task BadRequestRaisesAnAlertAndEndsQuietly()
    {
        var inner = new FailingClient(new BadRequestException("bad input"));
        var helper = new AnsweringHelper();

        // ToList collects no values, because after the alert the call completes without emitting.
        var results = await new ErrorHandledRestClient(inner, helper).Post<string>("todos").ToList();

        Assert.Empty(results);
        Assert.Equal(1, inner.Calls);
        Assert.Equal(new[] { "alert: bad input" }, helper.Asked);
    }

    [Fact]
    public async Task LoginRequiredAsksForLoginAndRepeatsTheCall()
    {
        var inner = new FailingClient(new LoginRequiredException());
        var helper = new AnsweringHelper();

        var result = await new ErrorHandledRestClient(inner, helper).Put<string>("todos/1");

        Assert.Equal("ok", result);
        Assert.Equal(2, inner.Calls);
        // The login prompt is the only prompt shown, and one repeat follows it.
        Assert.Equal(new[] { "login" }, helper.Asked);
    }
}
