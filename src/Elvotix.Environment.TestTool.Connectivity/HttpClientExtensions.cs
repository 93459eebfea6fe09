/*
 * Extension methods that fetch a response body as a string and accept a cancellation token. The
 * string overload wraps the text in a Uri that may be relative or absolute and passes it to the
 * Uri overload, which sends a GET, throws on a non-success status code and then reads the content.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace Elvotix.Environment.TestTool.Connectivity
{
    [ExcludeFromCodeCoverage]
    public static class HttpClientExtensions
    {
        [NotNull]
        public static Task<string> GetStringAsync([NotNull] this HttpClient client, [NotNull] string requestUri,
            CancellationToken cancellationToken = default)
        {
            return client.GetStringAsync(new Uri(requestUri, UriKind.RelativeOrAbsolute), cancellationToken);
        }

        [NotNull]
        public static async Task<string> GetStringAsync([NotNull] this HttpClient client, [NotNull] Uri requestUri,
            CancellationToken cancellationToken = default)
        {
            using var response = await client.GetAsync(requestUri, cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();

            var responseContent = response.Content;
            // If the response has no Content object, the result is an empty string and no
            // exception is thrown.
            return responseContent != null
                ? await responseContent.ReadAsStringAsync().ConfigureAwait(false)
                : string.Empty;
        }
    }
}
