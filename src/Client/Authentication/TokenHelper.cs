using AutoMate.Plugins.SharePoint.Actions;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace AutoMate.Plugins.SharePoint.Client.Authentication
{
    /// <summary>
    /// App-only sign-in through the Azure Access Control service (ACS): the site's realm, and an
    /// access token for an app id and secret.
    /// </summary>
    internal static class TokenHelper
    {
        /// <summary>
        /// The realm of the bearer challenge that the site answers a request carrying an empty bearer
        /// token with; null when the site gives none.
        /// </summary>
        public static string GetRealmFromTargetUrl(Uri targetApplicationUri)
        {
            var request = WebRequest.Create(targetApplicationUri.AbsoluteUri.TrimEnd('/') + "/_vti_bin/client.svc");
            request.Headers.Add("Authorization", "Bearer ");
            try
            {
                request.GetResponse().Close();
            }
            catch (WebException e) when (e.Response != null)
            {
                var match = Regex.Match(e.Response.Headers["WWW-Authenticate"] ?? "", "Bearer realm=\"([^\"]*)\"", RegexOptions.IgnoreCase);
                if (match.Success) return match.Groups[1].Value;
            }
            return null;
        }

        /// <summary>
        /// Gets an app-only access token for principal/authority@realm from the ACS token endpoint of
        /// the given cloud, with the client credentials grant.
        /// </summary>
        public static string GetAppOnlyAccessToken(string appId, string appSecret, string principal, string authority, string realm, AzureEnvironment env)
        {
            var host = env == AzureEnvironment.AzureChina ? "accounts.accesscontrol.chinacloudapi.cn"
                : env == AzureEnvironment.AzureGermany ? "login.microsoftonline.de"
                : env == AzureEnvironment.AzureUSGovernment ? "login.microsoftonline.us"
                : "accounts.accesscontrol.windows.net";
            var request = WebRequest.Create($"https://{host}/{realm}/tokens/OAuth/2");
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            var body = Encoding.UTF8.GetBytes("grant_type=client_credentials&client_id=" + Uri.EscapeDataString(appId + "@" + realm)
                + "&client_secret=" + Uri.EscapeDataString(appSecret) + "&resource=" + Uri.EscapeDataString(principal + "/" + authority + "@" + realm));
            using (var stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return Regex.Match(reader.ReadToEnd(), "\"access_token\"\\s*:\\s*\"([^\"]*)\"").Groups[1].Value;
        }
    }
}
