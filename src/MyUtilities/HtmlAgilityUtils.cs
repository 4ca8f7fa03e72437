using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace MyUtilities
{
    /// <summary>
    /// Loads web pages into HtmlAgilityPack documents.
    /// </summary>
    public class HtmlAgilityUtils
    {
        /// <summary>
        /// GETs the page, with the headers when not null, and parses it; returns null when the
        /// request fails, times out or answers with an error status. Every await uses
        /// ConfigureAwait(false), since callers block on the window's thread.
        /// </summary>
        public static async Task<HtmlDocument> loadWebPage(string url, Dictionary<string, string> headers,
            int timeoutMilliseconds)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds) })
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url))
                {
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> header in headers)
                        {
                            request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                    using (HttpResponseMessage response = await httpClient.SendAsync(request).ConfigureAwait(false))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            return null;
                        }
                        HtmlDocument document = new HtmlDocument();
                        document.LoadHtml(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                        return document;
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLoggingUtils.writeToLogFile("Could not load " + url + ": " + e.Message);
                return null;
            }
        }
    }
}
