/*
 * Builds SharePoint ClientContext objects for several sign-in methods: on-premises Windows, basic
 * or forms credentials; SharePoint Online username and password; Azure AD app-only with a
 * certificate or delegated user sign-in through MSAL; app id and secret through TokenHelper; and
 * an interactive browser login that captures cookies. Token-based paths all end in
 * GetClientContextWithAccessToken, which adds a bearer header to each request, and the browser
 * path ends in GetCookieContainerAuthenticatedContext. Before returning, those paths call the
 * optional handler delegates with the token or cookie container so callers can reuse them.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Constructs;
using Microsoft.Identity.Client;
using Microsoft.SharePoint.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace AutoMate.Plugins.SharePoint.Client.Authentication
{
    internal class AuthenticationManager
    {
        /// <summary>
        /// Called with the raw access token after a token-based sign-in, before the context is
        /// built.
        /// </summary>
        public delegate void AuthenticatedViaAccessToken(string accessToken);
        public AuthenticatedViaAccessToken AuthenticatedViaAccessTokenHandler { get; set; }

        /// <summary>
        /// Called with the filled cookie container after a successful interactive login.
        /// </summary>
        public delegate void AuthenticatedViaCookieContainer(CookieContainer cookieContainer);
        public AuthenticatedViaCookieContainer AuthenticatedViaCookieContainerHandler { get; set; }

        /// <summary>
        /// Username, password and domain are read only in Basic and Form modes; any other mode
        /// value returns a context with its default settings.
        /// </summary>
        public ClientContext GetOnPremiseAuthenticatedContext(string siteUrl, ObjectModelAuthMode authMode, string username, string password, string domain)
        {
            ClientContext clientContext = new ClientContext(siteUrl);
            // Default mode sends the Windows credentials of the account running the process.
            if (authMode == ObjectModelAuthMode.Default)
            {
                clientContext.AuthenticationMode = ClientAuthenticationMode.Default;
                clientContext.Credentials = CredentialCache.DefaultCredentials;
            }
            else if (authMode == ObjectModelAuthMode.Basic)
            {
                clientContext.Credentials = new NetworkCredential(username, password, domain);
            }
            else if (authMode == ObjectModelAuthMode.Form)
            {
                clientContext.AuthenticationMode = ClientAuthenticationMode.FormsAuthentication;
                clientContext.FormsAuthenticationLoginInfo = new FormsAuthenticationLoginInfo(username, password);
            }
            else if (authMode == ObjectModelAuthMode.Anonymous)
            {
                clientContext.AuthenticationMode = ClientAuthenticationMode.Anonymous;
            }
            return clientContext;
        }

        public ClientContext GetPasswordAuthenticatedContext(string siteUrl, string username, string password)
        {
            var clientContext = new ClientContext(siteUrl);
            // SharePointOnlineCredentials takes a SecureString, so the plain password is copied in
            // one character at a time; a null password throws here.
            var securePassword = new SecureString();
            foreach (char c in password.ToCharArray()) securePassword.AppendChar(c);
            clientContext.Credentials = new SharePointOnlineCredentials(username, securePassword);
            return clientContext;
        }

        public ClientContext GetAzureADAppOnlyAuthenticatedClientContextMSAL(string siteUrl, string clientId, string tenantId, string certPath, string certPassword, AzureEnvironment azureEnv, ProxyConstruct proxy)
        {
            // Only the scheme, host and port of siteUrl are kept, so a site URL with a path under
            // /sites/ is reduced to its root, which becomes the token scope base.
            var accessToken = GetAccessToken(new Uri(siteUrl).GetLeftPart(UriPartial.Authority), clientId, tenantId, certPath, certPassword, azureEnv, proxy);
            if (AuthenticatedViaAccessTokenHandler != null)
            {
                AuthenticatedViaAccessTokenHandler(accessToken);
            }
            return GetClientContextWithAccessToken(siteUrl, accessToken);
        }

        public ClientContext GetAzureADDelegatedAuthenticatedClientContextMSAL(string siteUrl, string clientId, string tenantId, AzureEnvironment azureEnv, ProxyConstruct proxy)
        {
            var accessToken = GetAccessToken(new Uri(siteUrl).GetLeftPart(UriPartial.Authority), clientId, tenantId, azureEnv, proxy);
            if (AuthenticatedViaAccessTokenHandler != null)
            {
                AuthenticatedViaAccessTokenHandler(accessToken);
            }
            return GetClientContextWithAccessToken(siteUrl, accessToken);
        }

        private string GetAccessToken(string endpoint, string clientId, string tenantId, string certPath, string certPassword, AzureEnvironment azureEnvironment, ProxyConstruct proxy)
        {
            // EphemeralKeySet keeps the private key in memory instead of a key store; the
            // certificate is disposed once the token is returned.
            using (X509Certificate2 cert = new X509Certificate2(certPath, certPassword, X509KeyStorageFlags.EphemeralKeySet))
            {
                IConfidentialClientApplication confidentialClient = ConfidentialClientApplicationBuilder.Create(clientId)
                    .WithAuthority(azureEnvironment, tenantId, true)
                    .WithCertificate(cert)
                    .WithHttpClientFactory(new CustomMsalHttpClientFactory(proxy))
                    .Build();

                // The scope is the resource root plus "/.default", asking for the permissions
                // already granted to the app; TrimEnd prevents a double slash when the endpoint
                // ends with '/'.
                string[] scopes = new string[] { endpoint.TrimEnd(new char[] { '/' }) + "/.default" };

                // Blocks on the async call so the method stays synchronous; a new confidential
                // client is built on every call.
                AuthenticationResult result = confidentialClient.AcquireTokenForClient(scopes)
                    .ExecuteAsync()
                    .GetAwaiter()
                    .GetResult();
                return result.AccessToken;
            }
        }

        /// <summary>
        /// Tries a cached account silently first and falls back to an interactive prompt only when
        /// MSAL reports that user interaction is required.
        /// </summary>
        private string GetAccessToken(string endpoint, string clientId, string tenantId, AzureEnvironment azureEnvironment, ProxyConstruct proxy)
        {
            IPublicClientApplication publicClient = PublicClientApplicationBuilder.Create(clientId)
                .WithAuthority(azureEnvironment, tenantId, true)
                .WithHttpClientFactory(new CustomMsalHttpClientFactory(proxy))
                .Build();

            string[] scopes = new string[] { endpoint.TrimEnd(new char[] { '/' }) + "/.default" };

            AuthenticationResult result;
            try
            {
                // With no cached account FirstOrDefault passes null, the silent call fails with
                // MsalUiRequiredException, and the catch turns that into an interactive sign-in.
                var accounts = publicClient.GetAccountsAsync().GetAwaiter().GetResult();
                result = publicClient.AcquireTokenSilent(scopes, accounts.FirstOrDefault())
                    .ExecuteAsync()
                    .GetAwaiter()
                    .GetResult();
            }
            catch (MsalUiRequiredException)
            {
                // The interactive call runs on a thread-pool task and is waited on; any other
                // exception from the silent attempt is not caught and propagates.
                result = Task.Run(async () => await publicClient.AcquireTokenInteractive(scopes).ExecuteAsync())
                    .ConfigureAwait(false).GetAwaiter().GetResult();
            }
            return result.AccessToken;
        }

        public ClientContext GetAppOnlyAuthenticatedContext(string siteUrl, string appId, string appSecret, AzureEnvironment env)
        {
            // The realm is read from the target site; TokenHelper gets the app id, secret, a fixed
            // principal id, the site authority (host and port) and the environment.
            string realm = TokenHelper.GetRealmFromTargetUrl(new Uri(siteUrl));
            string accessToken = TokenHelper.GetAppOnlyAccessToken(appId, appSecret, "00000003-0000-0ff1-ce00-000000000000", new Uri(siteUrl).Authority, realm, env);
            if (AuthenticatedViaAccessTokenHandler != null)
            {
                AuthenticatedViaAccessTokenHandler(accessToken);
            }
            return GetClientContextWithAccessToken(siteUrl, accessToken);
        }

        /// <summary>
        /// Anonymous mode keeps the context from adding credentials of its own. The
        /// ExecutingWebRequest handler captures accessToken and writes it into the Authorization
        /// header of every request, so the same token is sent for the life of the context.
        /// </summary>
        public ClientContext GetClientContextWithAccessToken(string siteUrl, string accessToken)
        {
            var clientContext = new ClientContext(siteUrl);
            clientContext.AuthenticationMode = ClientAuthenticationMode.Anonymous;
            clientContext.FormDigestHandlingEnabled = false;
            clientContext.DisableReturnValueCache = true;
            clientContext.ExecutingWebRequest += (oSender, webRequestEventArgs) => webRequestEventArgs.WebRequestExecutor.RequestHeaders["Authorization"] = "Bearer " + accessToken;
            return clientContext;
        }

        /// <summary>
        /// Shows a modal browser window for the user to sign in; a null return means the window
        /// closed without capturing any cookies.
        /// </summary>
        public ClientContext GetInteractiveAuthenticatedContext(string siteUrl, System.Drawing.Icon icon = null, bool scriptErrorsSuppressed = false, Uri loginRequestUri = null)
        {
            CookieContainer authCookiesContainer = new CookieContainer();
            Uri siteUri = new Uri(siteUrl);

            // The window's whole lifetime is wrapped in one Action so it can run either on the WPF
            // dispatcher or on the calling thread.
            Action windowThread = new Action(() => {
                var authForm = new System.Windows.Forms.Form();
                if (icon != null)
                {
                    authForm.Icon = icon;
                }
                System.Windows.Forms.WebBrowser browser = new System.Windows.Forms.WebBrowser { ScriptErrorsSuppressed = scriptErrorsSuppressed, Dock = System.Windows.Forms.DockStyle.Fill };
                authForm.SuspendLayout();
                authForm.Width = 960;
                authForm.Height = 600;
                authForm.Text = String.Format(AutoMate.Resources.Plugins.SharePoint.R.InteractiveLoginWindowTitle, siteUrl);
                authForm.Controls.Add(browser);
                authForm.ResumeLayout(false);

                // Navigate to the STS. The login page of the STS will be displayed
                browser.Navigate(loginRequestUri ?? siteUri);

                browser.Navigated += (object sender, System.Windows.Forms.WebBrowserNavigatedEventArgs args) =>
                {
                    // Only navigations to the host of loginRequestUri, or of siteUri when none is
                    // given, are checked; pages on other hosts, such as an identity provider, are
                    // ignored.
                    if ((loginRequestUri ?? siteUri).Host.Equals(args.Url.Host))
                        {
                            // Extract the cookies.
                            String wctcookie = (CookieReader.GetCookie(siteUrl) ?? string.Empty)
                                .Replace("; ", ",").Replace(";", ",");

                            // Stays null when neither cookie family is present, so the window
                            // stays open and the next navigation tries again.
                            IEnumerable<string> wctcookiesArray = null;

                            // Separators were turned into commas for CookieContainer.SetCookies,
                            // so "a=1; FedAuth=x;rtFa=y" becomes "a=1,FedAuth=x,rtFa=y" and the
                            // filter keeps "FedAuth=x" and "rtFa=y". FedAuth is checked first, so
                            // when both families exist EdgeAccessCookie is ignored.
                            if (System.Text.RegularExpressions.Regex.IsMatch(wctcookie, "FedAuth", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                            {
                                wctcookiesArray = wctcookie.Split(',')
                                    .Where(c => c.StartsWith("FedAuth", StringComparison.InvariantCultureIgnoreCase)
                                        || c.StartsWith("rtFa", StringComparison.InvariantCultureIgnoreCase));
                            }
                            else if (System.Text.RegularExpressions.Regex.IsMatch(wctcookie, "EdgeAccessCookie", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                            {
                                wctcookiesArray = wctcookie.Split(',')
                                    .Where(c => c.StartsWith("EdgeAccessCookie", StringComparison.InvariantCultureIgnoreCase));
                            }

                            if (wctcookiesArray != null)
                            {
                                string mergedCookies = string.Join(",", wctcookiesArray);
                                authCookiesContainer.SetCookies(siteUri, mergedCookies);
                                // The same cookies are also registered for the admin host, formed
                                // by replacing ".sharepoint.com" with "-admin.sharepoint.com"; for
                                // a host without that suffix this URI equals siteUri.
                                authCookiesContainer.SetCookies(new Uri(siteUri.Scheme + "://" + siteUri.Authority.Replace(".sharepoint.com", "-admin.sharepoint.com")), mergedCookies);
                                // All cookies are extracted. Authentication is successful and we no longer need the form.
                                authForm.Close();
                            }
                        }
                };

                // ShowDialog blocks until the handler or the user closes the form; the browser and
                // form are disposed only after that.
                authForm.Focus();
                authForm.ShowDialog();
                browser.Dispose();
                authForm.Dispose();
            });

            // Show the web browser control to allow the user to enter the login credentials
            if (System.Windows.Application.Current != null && System.Windows.Application.Current.Dispatcher != null)
            {
                // With a running WPF application the window is shown through its dispatcher at
                // Send priority, and Invoke waits for it; otherwise it runs on the calling thread,
                // which must be an STA thread for the WinForms WebBrowser.
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    windowThread();
                }), System.Windows.Threading.DispatcherPriority.Send);
            }
            else windowThread();


            // The container has entries only if the Navigated handler stored cookies before the
            // dialog closed.
            if (authCookiesContainer.Count > 0)
            {
                if (AuthenticatedViaCookieContainerHandler != null)
                {
                    AuthenticatedViaCookieContainerHandler(authCookiesContainer);
                }
                return GetCookieContainerAuthenticatedContext(siteUrl, authCookiesContainer);
            }
            else return null;
        }

        /// <summary>
        /// Each request's underlying WebRequest gets the shared container, so the captured cookies
        /// are sent and no other credentials are set.
        /// </summary>
        public ClientContext GetCookieContainerAuthenticatedContext(string siteUrl, CookieContainer authCookiesContainer)
        {
            ClientContext clientContext = new ClientContext(siteUrl);
            clientContext.DisableReturnValueCache = true;
            clientContext.ExecutingWebRequest += (object sender, WebRequestEventArgs e) => e.WebRequestExecutor.WebRequest.CookieContainer = authCookiesContainer;
            return clientContext;
        }
    }
}
