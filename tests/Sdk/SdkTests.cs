/*
 * Tests the SDK's ContinueAndPropagateExceptions extensions on Task and Task<T>: a result, fault
 * or cancellation of the source reaches the returned task, and an optional handler can settle a
 * faulted source through the completion source. It also tests the RestSharp response helpers
 * Content and ToErrorString against a TestHttpServer per case.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Sdk.Common;
using ObsaDex.CloudServices.Sdk.Common.RestSharp;
using RestSharp.Portable;
using Xunit;

namespace ObsaDex.Tests.Sdk
{
    public class TaskExtensionsTests
    {
        [Fact]
        public async Task ResultFaultAndCancellationReachTheReturnedTask()
        {
            // The continuation gets the source's result: 1 + 2 gives 3.
            Assert.Equal(3, await Task.FromResult(1).ContinueAndPropagateExceptions(v => v + 2));
            Assert.Equal("done", await Task.CompletedTask.ContinueAndPropagateExceptions(() => "done"));

            var fault = new InvalidOperationException("boom");
            Task failed = Task.FromException(fault);
            Task<int> failedOfT = Task.FromException<int>(fault);
            // Assert.Same shows the returned task faults with the original exception object, not
            // an AggregateException wrapped around it.
            Assert.Same(fault, await Assert.ThrowsAsync<InvalidOperationException>(() => failed.ContinueAndPropagateExceptions(() => 1)));
            Assert.Same(fault, await Assert.ThrowsAsync<InvalidOperationException>(() => failedOfT.ContinueAndPropagateExceptions(v => v)));

            var cancelled = Task.FromCanceled<int>(new CancellationToken(true));
            // A cancelled source gives a cancelled task, not a faulted one, for both the generic
            // and the plain overloads.
            await Assert.ThrowsAsync<TaskCanceledException>(() => cancelled.ContinueAndPropagateExceptions(v => v));
            await Assert.ThrowsAsync<TaskCanceledException>(() => ((Task)cancelled).ContinueAndPropagateExceptions(() => 1));
        }

        [Fact]
        public async Task HandlerSeesTheFaultAndAThrowingHandlerOrContinuationFaultsTheTask()
        {
            var fault = new InvalidOperationException("boom");
            // The handler gets the faulted source task and the completion source. Whatever it sets
            // becomes the result, and the continuation is not run.
            var handled = await Task.FromException<int>(fault).ContinueAndPropagateExceptions<int, string>(
                v => "unused",
                (t, tcs) => tcs.TrySetResult("handled " + t.Exception.InnerException.Message));
            Assert.Equal("handled boom", handled);

            var handledPlain = await Task.FromException(fault).ContinueAndPropagateExceptions<string>(
                () => "unused",
                (t, tcs) => tcs.TrySetResult("plain"));
            Assert.Equal("plain", handledPlain);

            var rethrown = new ArgumentException("handler");
            // A handler that throws faults the returned task with its own exception.
            Assert.Same(rethrown, await Assert.ThrowsAsync<ArgumentException>(() =>
                Task.FromException<int>(fault).ContinueAndPropagateExceptions<int, int>(v => v, (t, tcs) => throw rethrown)));

            // An exception thrown by the continuation faults the returned task.
            Assert.Equal("continuation", (await Assert.ThrowsAsync<FormatException>(() =>
                Task.FromResult(1).ContinueAndPropagateExceptions<int, int>(v => throw new FormatException("continuation")))).Message);
            await Assert.ThrowsAsync<FormatException>(() =>
                Task.CompletedTask.ContinueAndPropagateExceptions<int>(() => throw new FormatException("continuation")));
        }
    }

    public class RestResponseExtensionsTests
    {
        /// <summary>
        /// Each call sends a request for "thing" at the server's base URL.
        /// </summary>
        private static Task<IRestResponse> Get(TestHttpServer server) => new RestClient(server.BaseUrl).ExecuteAsync(new RestRequest("thing"));

        [Fact]
        public async Task EmptyBodyHasEmptyContent()
        {
            using (var server = new TestHttpServer(204, string.Empty))
            {
                // A 204 with no body gives string.Empty, not null.
                Assert.Equal(string.Empty, (await Get(server)).Content());
            }
        }

        [Fact]
        public async Task ErrorStringCarriesTheApiMessageOrTheRawBody()
        {
            using (var server = new TestHttpServer(400, "{\"message\":\"name is taken\"}"))
            {
                var error = (await Get(server)).ToErrorString();
                // When the body is JSON with a "message" field, that text appears under the
                // errorMesage label together with the status code and description.
                Assert.Contains("errorMesage: name is taken", error);
                Assert.Contains("statusCode: BadRequest statusDescription: Bad Request", error);
            }

            using (var server = new TestHttpServer(500, "<html>down</html>"))
            {
                // When the body is not JSON, the string falls back to apiCallStatus and the raw
                // response content.
                var error = (await Get(server)).ToErrorString();
                Assert.Contains("apiCallStatus: InternalServerError", error);
                Assert.Contains("content of response: <html>down</html>", error);
            }
        }
    }
}
