using AutoMate.Plugins.SharePoint.Actions;

namespace AutoMate.Plugins.SharePoint.Constructs
{
    /// <summary>
    /// The proxy a session connects through; only an Http proxy carries a server and an account.
    /// </summary>
    public class ProxyConstruct
    {
        /// <summary>
        /// Gets or sets the kind of proxy.
        /// </summary>
        public ProxyType Type { get; set; }

        /// <summary>
        /// Gets or sets the proxy server's host name.
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// Gets or sets the proxy server's port.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets the proxy account's user name.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets the proxy account's password.
        /// </summary>
        public string Password { get; set; }
    }
}
