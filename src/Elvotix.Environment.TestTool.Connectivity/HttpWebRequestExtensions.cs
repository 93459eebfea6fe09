/*
 * Adds cancellation to the older HttpWebRequest API. GetResponseAsync registers an abort of the
 * request on the token for the length of the call. When the aborted request then fails with a
 * WebException, that is rethrown as an OperationCanceledException carrying the same token.
 * GetStringAsync builds on this and reads the whole body as text.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace Elvotix.Environment.TestTool.Connectivity
{
    [ExcludeFromCodeCoverage]
    public static class HttpWebRequestExtensions
    {
        [ItemNotNull]
        public static async Task<HttpWebResponse> GetResponseAsync([NotNull] this HttpWebRequest request,
            CancellationToken cancellationToken = default)
        {
            // The registration is disposed when this block ends, so a cancellation that comes
            // after the response has arrived no longer aborts the request.
            await using (cancellationToken.Register(request.Abort))
            {
                try
                {
                    return (HttpWebResponse) await request.GetResponseAsync().ConfigureAwait(false);
                }
                catch (WebException webException)
                {
                    // Any WebException that arrives after the token has fired counts as
                    // cancellation, whatever its status; in every other case the original
                    // exception is rethrown unchanged.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        throw new OperationCanceledException(webException.Message, webException,
                            cancellationToken);
                    }

                    throw;
                }
            }
        }

        [NotNull]
        public static async Task<string> GetStringAsync([NotNull] this HttpWebRequest request,
            CancellationToken cancellationToken = default)
        {
            var response = await request.GetResponseAsync(cancellationToken).ConfigureAwait(false);

            Stream? responseStream = response.GetResponseStream();
            if (responseStream == null) return string.Empty;

            using var streamReader = new StreamReader(responseStream);
            // The body is read with the caller's token, so a timeout also ends a stalled body.
            return await streamReader.ReadToEndAsync(cancellationToken).ConfigureAwait(false);
        }
    }
}
