/*
 * Gives MSAL one HttpClient, routed through the proxy described by ProxyConstruct when a server is
 * set. The client is built once in the constructor, and GetHttpClient returns that same instance
 * on every call.
 */
using AutoMate.Plugins.SharePoint.Constructs;
using Microsoft.Identity.Client;
using System.Net;
using System.Net.Http;

namespace AutoMate.Plugins.SharePoint.Client.Authentication
{
    internal class CustomMsalHttpClientFactory : IMsalHttpClientFactory
    {
        private readonly HttpClient httpClient;

        public CustomMsalHttpClientFactory(ProxyConstruct proxy)
        {
            // A null proxy or empty Server gives a plain HttpClient with default settings.
            if (proxy != null && !string.IsNullOrEmpty(proxy.Server))
            {
                WebProxy webProxy = new WebProxy(proxy.Server, proxy.Port);
                // Credentials are attached only when both username and password are non-empty;
                // otherwise the proxy is used without them.
                if (!string.IsNullOrEmpty(proxy.Username) && !string.IsNullOrEmpty(proxy.Password))
                {
                    webProxy.Credentials = new NetworkCredential(proxy.Username, proxy.Password);
                }

                HttpClientHandler httpClientHandler = new HttpClientHandler
                {
                    Proxy = webProxy,
                    UseProxy = true
                };

                httpClient = new HttpClient(httpClientHandler);
            }
            else
            {
                httpClient = new HttpClient();
            }
        }

        public HttpClient GetHttpClient()
        {
            return httpClient;
        }
    }
}
