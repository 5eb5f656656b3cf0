// SharePoint stand-in, written for this project; it is not Microsoft's SharePoint. The farm: one
// in-memory set of site collections served on a loopback HttpListener, shared by every stand-in
// API (the client object model here; later the server object model and the InSP components).
// Every change of the model goes through its methods, which call OnChanged: the one place where
// an audit log can listen (the Changed event). Credentials are checked by Accepts alone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace SharePointStandIn
{
    /// <summary>One change made to the farm: what changed, how, by whom and when.</summary>
    public class FarmChange : EventArgs
    {
        internal FarmChange(Node target, string change, string user) { Target = target; Change = change; User = user; }
        public Node Target { get; }
        public string Change { get; }
        public string User { get; }
        public DateTime Time { get; } = DateTime.UtcNow;
    }

    /// <summary>
    /// The farm. <see cref="Start"/> creates it with one site collection and serves it until it is
    /// disposed; <see cref="Find"/> finds a running farm by any URL on its host and port.
    /// </summary>
    public sealed class Farm : IDisposable
    {
        static readonly List<Farm> running = new List<Farm>();
        readonly HttpListener listener = new HttpListener();
        readonly string password;
        readonly Dictionary<string, string> sessions = new Dictionary<string, string>();

        Farm(Uri baseUri, string account, string password)
        {
            BaseUri = baseUri;
            Account = account;
            CurrentUser = account;
            this.password = password;
        }

        /// <summary>scheme://host:port/ that the farm answers on.</summary>
        public Uri BaseUri { get; }
        /// <summary>The account the farm was started with: the owner of its sites.</summary>
        public string Account { get; }
        /// <summary>The process's own Windows account, accepted without a password.</summary>
        public static string ProcessAccount => Environment.UserDomainName + "\\" + Environment.UserName;
        /// <summary>Realm of the bearer challenge the farm answers unauthorised requests with.</summary>
        public string Realm { get; } = Guid.NewGuid().ToString();
        public List<Site> Sites { get; } = new List<Site>();
        /// <summary>The login on whose behalf the farm is changed right now (see <see cref="Run"/>).</summary>
        public string CurrentUser { get; private set; }
        /// <summary>Raised after each change of the model.</summary>
        public event EventHandler<FarmChange> Changed;

        public static IReadOnlyList<WebTemplate> Templates { get; } = new[]
        {
            new WebTemplate("STS#0", "Team Site", "A site for teams to share documents and lists."),
            new WebTemplate("STS#1", "Blank Site", "A site with no lists or libraries."),
            new WebTemplate("STS#2", "Document Workspace", "A site for colleagues to work together on a document."),
            new WebTemplate("BLOG#0", "Blog", "A site for a person or team to post ideas."),
            new WebTemplate("PROJECTSITE#0", "Project Site", "A site for managing and collaborating on a project."),
        };

        /// <summary>Creates the site collection at siteUrl (a loopback URL) and serves it.</summary>
        public static Farm Start(string siteUrl, string userName, string password)
        {
            var uri = new Uri(siteUrl);
            if (!uri.IsLoopback) throw new ArgumentException("The stand-in farm serves loopback URLs only.", nameof(siteUrl));
            var farm = new Farm(new Uri(uri.GetLeftPart(UriPartial.Authority) + "/"), userName, password);
            farm.CreateSite(uri.AbsolutePath);
            farm.Changed += Microsoft.SharePoint.SPAudit.Record;
            farm.listener.Prefixes.Add(farm.BaseUri.AbsoluteUri);
            farm.listener.Start();
            lock (running) running.Add(farm);
            new Thread(farm.Listen) { IsBackground = true }.Start();
            return farm;
        }

        /// <summary>The running farm that serves this absolute URL's scheme, host and port, or null.</summary>
        public static Farm Find(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)) return null;
            lock (running) return running.FirstOrDefault(f => Uri.Compare(f.BaseUri, uri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0);
        }

        public void Dispose()
        {
            lock (running) running.Remove(this);
            listener.Close();
        }

        /// <summary>The farm's one credential check: the account it was started with (its user name
        /// with or without a domain, and its password), or, with no password, the process's own
        /// Windows account.</summary>
        public bool Accepts(string userName, string password) => password == null
            ? string.Equals(userName, ProcessAccount, StringComparison.OrdinalIgnoreCase)
            : string.Equals(Bare(userName), Bare(Account), StringComparison.OrdinalIgnoreCase) && password == this.password;

        static string Bare(string login) => login?.Substring(login.LastIndexOf('\\') + 1);

        /// <summary>Runs work on the farm, alone, on behalf of the given login.</summary>
        public T Run<T>(string user, Func<T> work)
        {
            lock (this)
            {
                var was = CurrentUser;
                CurrentUser = user;
                try { return work(); }
                finally { CurrentUser = was; }
            }
        }

        internal void OnChanged(Node target, string change) => Changed?.Invoke(this, new FarmChange(target, change, CurrentUser));

        public Site CreateSite(string url)
        {
            var path = ServerRelative(url);
            if (FindWeb(path)?.ServerRelativeUrl.Equals(path, StringComparison.OrdinalIgnoreCase) == true)
                throw new FarmException($"A site already exists at {path}.");
            var site = new Site(this, path);
            Sites.Add(site);
            site.Changed("Create");
            return site;
        }

        /// <summary>The deepest web whose URL holds the given one (absolute or server-relative).</summary>
        public Web FindWeb(string url)
        {
            var path = ServerRelative(url);
            return Sites.SelectMany(s => s.AllWebs).Where(w => Under(path, w.ServerRelativeUrl))
                .OrderByDescending(w => w.ServerRelativeUrl.Length).FirstOrDefault();
        }

        /// <summary>The folder or file at the given URL, or null.</summary>
        public Entry FindEntry(string url)
        {
            var path = ServerRelative(url);
            var web = FindWeb(path);
            Entry entry = web?.RootFolder;
            foreach (var name in path.Substring(web?.ServerRelativeUrl.TrimEnd('/').Length ?? 0).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                entry = (entry as Folder)?.Child(name);
            return entry;
        }

        /// <summary>A URL's unescaped path without a trailing slash; an absolute http(s) URL gives its path.</summary>
        public static string ServerRelative(string url)
        {
            url = url ?? "";
            if (IsHttp(url)) url = new Uri(url).AbsolutePath;
            return "/" + Uri.UnescapeDataString(url).Trim('/');
        }

        internal static bool IsHttp(string url) => url.StartsWith("http:", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https:", StringComparison.OrdinalIgnoreCase);

        public static bool Under(string path, string root) => root == "/" || path.Equals(root, StringComparison.OrdinalIgnoreCase) || path.StartsWith(root + "/", StringComparison.OrdinalIgnoreCase);

        public static string Combine(string folder, string name) => folder.TrimEnd('/') + "/" + name;

        public string Absolute(string serverRelativeUrl) => new Uri(BaseUri, serverRelativeUrl).AbsoluteUri;

        void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        /// <summary>
        /// Answers a request: a URL outside every site is 404 without the SharePoint header; inside
        /// one, the header always comes, a sign-in (authentication.asmx) gets its cookie, a request
        /// whose credentials fail is 401 with the challenges, and otherwise client.svc answers with
        /// the signed-in login (on a web's own URL), GET gives a file's bytes (or a page for a folder)
        /// and PUT saves a file; anything else is 404.
        /// </summary>
        void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                var path = ServerRelative(request.Url.AbsoluteUri);
                Web web;
                lock (this) web = FindWeb(path);
                if (web == null)
                {
                    response.StatusCode = 404;
                    return;
                }
                response.AddHeader("MicrosoftSharePointTeamServices", "16.0.0.0");
                var body = new MemoryStream();
                request.InputStream.CopyTo(body);
                if (path.EndsWith("/_vti_bin/authentication.asmx", StringComparison.OrdinalIgnoreCase))
                {
                    SignIn(Encoding.UTF8.GetString(body.ToArray()), response);
                    return;
                }
                var user = Authenticate(request.Headers["Authorization"], request.Cookies["FedAuth"]?.Value);
                if (user == null)
                {
                    response.StatusCode = 401;
                    response.AddHeader("WWW-Authenticate", $"Basic realm=\"{BaseUri.Host}\", NTLM, Bearer realm=\"{Realm}\",client_id=\"00000003-0000-0ff1-ce00-000000000000\"");
                    return;
                }
                var service = path.IndexOf("/_vti_bin/", StringComparison.OrdinalIgnoreCase);
                var reply = request.HttpMethod == "PUT"
                    ? Encoding.UTF8.GetBytes(Run(user, () => web.SaveFile(path, body.ToArray(), request.Headers["Overwrite"] != "F")).ServerRelativeUrl)
                    : service >= 0 ? (string.Equals(web.ServerRelativeUrl.TrimEnd('/'), path.Substring(0, service), StringComparison.OrdinalIgnoreCase) ? Encoding.UTF8.GetBytes(user) : null)
                    : Run(user, () => FindEntry(path) is File file ? file.Bytes : FindEntry(path) is Folder ? Encoding.UTF8.GetBytes(web.Title) : null);
                if (reply == null) throw FarmException.NotFound();
                response.OutputStream.Write(reply, 0, reply.Length);
            }
            catch (FarmException e)
            {
                response.StatusCode = e.TypeName == FarmException.FileNotFound ? 404 : 409;
                response.StatusDescription = e.Message.Replace('\n', ' ');
            }
            catch (Exception)
            {
                response.StatusCode = 500;
            }
            finally
            {
                response.Close();
            }
        }

        /// <summary>The login a request's credentials stand for, or null: Basic, Negotiate (the
        /// process's account) or a FedAuth cookie this farm issued at sign-in. Bearer tokens and other
        /// cookies are refused.</summary>
        string Authenticate(string authorization, string fedAuth)
        {
            if (fedAuth != null)
                lock (sessions) return sessions.TryGetValue(fedAuth, out var login) ? login : null;
            var parts = (authorization ?? "").Split(new[] { ' ' }, 2);
            string text;
            try { text = parts.Length == 2 ? Encoding.UTF8.GetString(Convert.FromBase64String(parts[1])) : null; }
            catch (FormatException) { return null; }
            if (parts[0] == "Basic" && text?.IndexOf(':') > 0)
                return Accepts(text.Substring(0, text.IndexOf(':')), text.Substring(text.IndexOf(':') + 1)) ? Account : null;
            return parts[0] == "Negotiate" && Accepts(text, null) ? text : null;
        }

        /// <summary>Forms and SharePoint Online sign-in: username=..&amp;password=.. gives a FedAuth cookie.</summary>
        void SignIn(string form, HttpListenerResponse response)
        {
            var fields = form.Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                .ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1].Replace('+', ' ')));
            fields.TryGetValue("username", out var user);
            fields.TryGetValue("password", out var pass);
            if (!Accepts(user, pass ?? ""))
            {
                response.StatusCode = 401;
                return;
            }
            var token = Guid.NewGuid().ToString("N");
            lock (sessions) sessions[token] = Account;
            response.SetCookie(new Cookie("FedAuth", token, "/"));
        }
    }
}
