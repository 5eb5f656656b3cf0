using System;
using System.Net;

using AutoMate.Plugins.SharePoint.Actions;

namespace AutoMate.Plugins.SharePoint.Constructs
{
    /// <summary>
    /// An instance of this class represents all the fields for a single ServerConstruct.
    /// </summary>
    public class ServerConstruct : IDisposable
    {
        /// <summary>
        /// Gets or sets the URL of the SharePoint site.
        /// </summary>
        public string SiteURL { get; set; }

        /// <summary>
        /// Gets or sets the version of this SharePoint server.
        /// </summary>
        public ServerType Version { get; set; }

        /// <summary>
        /// Gets or sets the authentication mode of the SharePoin instance.
        /// </summary>
        public string AuthenticationMode { get; set; }

        /// <summary>
        /// Gets or sets the authentication mode for the SharePoint Online instance.
        /// </summary>
        public SharePointOnlineAuthMode SPOAuthMode { get; set; }

        /// <summary>
        /// Gets or sets the Azure Environment.
        /// </summary>
        public AzureEnvironment AzureEnvironment { get; set; }

        /// <summary>
        /// Gets or sets the client ID.
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// Gets or sets the Azure AD client id.
        /// </summary>
        public string AADClientId { get; set; }

        /// <summary>
        /// Gets or sets the Azure AD tenant id.
        /// </summary>
        public string AADTenantId { get; set; }

        /// <summary>
        /// Gets or sets the client secret.
        /// </summary>
        public string ClientSecret { get; set; }

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the domain name.
        /// </summary>
        public string DomainName { get; set; }

        /// <summary>
        /// Gets or sets the timeout for the correspoding <see cref=" Session"/>.
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// Gets or sets whether or not to ignore a server SSL certificate.
        /// </summary>
        public bool IgnoreServerCertificate { get; set; }

        /// <summary>
        /// Gets or sets the file path of the certificate to use.
        /// </summary>
        public string Certificate { get; set; }

        /// <summary>
        /// Gets or sets the file path of the certificate to use Azure AD.
        /// </summary>
        public string AADCertificate { get; set; }

        /// <summary>
        /// Gets or sets the password for the certificate to use in Azure AD.
        /// </summary>
        public string AADCertificatePassword { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ProxyConstruct"/> to use.
        /// </summary>
        public ProxyConstruct Proxy { get; set; }

        /// <summary>
        /// Gets whether or not this session has been authenticated.
        /// </summary>
        public bool IsAuthenticatedSession { get; private set; }

        /// <summary>
        /// Gets the access token used to authenticate with SharePoint Online.
        /// </summary>
        public string AccessToken { get; private set; }

        /// <summary>
        /// Gets the <see cref="CookieContainer"/>
        /// </summary>
        public CookieContainer CookieContainer { get; private set; }

        /// <summary>
        /// Only one authentication is allowed per instance: a token or cookies, never both and
        /// never twice.
        /// </summary>
        public void Authenticate( string accesstoken )
        {
            if( IsAuthenticatedSession ) throw new InvalidOperationException( "Session already authenticated." );

            // A token that is null, empty or only whitespace is refused, and the session stays
            // unauthenticated.
            if( string.IsNullOrWhiteSpace( accesstoken ) ) throw new ArgumentException( "Invalid Authentcation details." );

            AccessToken = accesstoken;
            IsAuthenticatedSession = true;
        }

        /// <summary>
        /// Cookie-based counterpart of the token overload; it shares the same single-use rule
        /// through IsAuthenticatedSession.
        /// </summary>
        public void Authenticate( CookieContainer cookieContainer )
        {
            if( IsAuthenticatedSession ) throw new InvalidOperationException( "Session already authenticated." );

            // An empty container is refused along with null, so an authenticated session always
            // holds at least one cookie.
            if( cookieContainer == null || cookieContainer.Count == 0 ) throw new ArgumentException( "Invalid Authentcation details." );

            CookieContainer = cookieContainer;
            IsAuthenticatedSession = true;
        }

        /// <summary>
        /// Does nothing, so disposing neither clears the credentials nor resets the authenticated
        /// state.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
