// InSP stand-in, written for this project from the calls WebServiceClient makes; it is not the
// nsoftware InSP library. What the three components share: connection settings, Config, and Call,
// which sends one real request to the farm's listener with the component's credentials (the farm
// checks them through Farm.Accepts: 401 when they fail) and then runs the work on the farm model on
// behalf of the login the farm answered with, so every change goes through the model's methods.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using SharePointStandIn;

namespace nsoftware.InSP
{
    /// <summary>An error the server reported, with the farm's error code.</summary>
    public class InSPException : Exception
    {
        public InSPException(int code, string message) : base(message) { Code = code; }
        public int Code { get; }
    }

    public class Proxy
    {
        public string Server { get; set; }
        public int Port { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
    }

    /// <summary>A client certificate, read from the file named when a request is sent.</summary>
    public class Certificate
    {
        public Certificate(string fileName) { FileName = fileName; }
        public string FileName { get; }
    }

    /// <summary>Raised for a server certificate; Accept starts as whether it validated.</summary>
    public class SSLServerAuthenticationEventArgs : EventArgs
    {
        public bool Accept { get; set; }
    }

    public class SpsiteSSLServerAuthenticationEventArgs : SSLServerAuthenticationEventArgs { }
    public class SplistSSLServerAuthenticationEventArgs : SSLServerAuthenticationEventArgs { }
    public class SpdocumentsSSLServerAuthenticationEventArgs : SSLServerAuthenticationEventArgs { }

    public enum SpsiteAuthSchemes { authBasic, authDigest, authProprietary, authNone, authNtlm }
    public enum SplistAuthSchemes { authBasic, authDigest, authProprietary, authNone, authNtlm }
    public enum SpdocumentsAuthSchemes { authBasic, authDigest, authProprietary, authNone, authNtlm }

    public abstract class Component<TAuthSchemes, TSSLArgs> : IDisposable
        where TAuthSchemes : struct, Enum where TSSLArgs : SSLServerAuthenticationEventArgs, new()
    {
        readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The runtime licence is taken as given; the stand-in checks none.</summary>
        protected Component(string runtimeLicense) { }

        public delegate void OnSSLServerAuthenticationHandler(object sender, TSSLArgs e);
        public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
        public string URL { get; set; }
        public TAuthSchemes AuthScheme { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public Proxy Proxy { get; set; }
        /// <summary>Seconds; 0 keeps the default.</summary>
        public int Timeout { get; set; }
        public Certificate SSLCert { get; set; }

        /// <summary>"name=value" sets a setting (Subfolder, IncludedFields); "name" reads one (SOAPResponse).</summary>
        public string Config(string setting)
        {
            var parts = setting.Split(new[] { '=' }, 2);
            if (parts.Length == 2) settings[parts[0].Trim()] = parts[1];
            return parts.Length == 2 || !settings.TryGetValue(setting.Trim(), out var value) ? "" : value;
        }

        protected string Setting(string name) => settings.TryGetValue(name, out var value) && value.Length > 0 ? value : null;
        protected void Keep(string name, string value) => settings[name] = value;

        /// <summary>
        /// Sends the request to the web that holds URL (or to URL when no farm serves it); a refusal or
        /// an unreachable server surfaces as the WebException. The work's farm errors become InSPException.
        /// </summary>
        protected T Call<T>(Func<Web, T> work)
        {
            var farm = Farm.Find(URL);
            Web web = null;
            if (farm != null) lock (farm) web = farm.FindWeb(URL);
            var request = (HttpWebRequest)WebRequest.Create((web?.Url ?? URL).TrimEnd('/') + "/_vti_bin/Lists.asmx");
            request.Method = "POST";
            request.ContentLength = 0;
            if (Timeout > 0) request.Timeout = Timeout * 1000;
            if (Proxy != null) request.Proxy = new WebProxy(Proxy.Server, Proxy.Port) { Credentials = new NetworkCredential(Proxy.User, Proxy.Password) };
            if (SSLCert != null) request.ClientCertificates.Add(new X509Certificate(SSLCert.FileName));
            request.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
            {
                var e = new TSSLArgs { Accept = errors == SslPolicyErrors.None };
                OnSSLServerAuthentication?.Invoke(this, e);
                return e.Accept;
            };
            // User is domain\user; the client joins the two with the platform's directory separator,
            // which is / under Mono, and leaves a lone separator when there is no domain.
            var login = (User ?? "").Replace('/', '\\').TrimStart('\\');
            if (login.Length > 0 && AuthScheme.ToString() != "authNone")
                request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(login + ":" + Password));
            string user;
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                user = reader.ReadToEnd();
            try
            {
                return (farm ?? throw new WebException($"No farm serves {URL}.", WebExceptionStatus.ConnectFailure)).Run(user, () => work(web));
            }
            catch (FarmException e)
            {
                throw new InSPException(e.Code, e.Message);
            }
        }

        protected void Call(Action<Web> work) => Call(web => { work(web); return 0; });

        /// <summary>
        /// The list folder a path names: server-relative, or relative to URL with a list's title
        /// allowed for its first segment; \ separates like /.
        /// </summary>
        protected Folder Folder(Web web, string path)
        {
            path = (path ?? "").Replace('\\', '/');
            var folder = web.Farm.FindEntry(path.StartsWith("/") ? path : Farm.Combine(Farm.ServerRelative(URL), path)) as Folder;
            if (folder == null && !path.StartsWith("/"))
            {
                var parts = path.Split(new[] { '/' }, 2);
                folder = web.GetList(parts[0]).RootFolder;
                if (parts.Length > 1) folder = web.GetFolder(Farm.Combine(folder.ServerRelativeUrl, parts[1]));
            }
            return folder?.List != null ? folder : throw new InSPException(404, $"The folder '{path}' is not in a list of {web.Url}.");
        }

        protected static string Text(object value) => value is Principal principal ? principal.Title
            : value is DateTime date ? date.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture)
            : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);

        public void Dispose() { }
    }
}
