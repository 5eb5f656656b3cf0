// SharePoint stand-in, written for this project; it is not Microsoft's client library. The client
// object model's runtime over the in-memory farm (SharePointStandIn): the context with its queue
// of deferred operations, client objects and collections, credentials and errors. ExecuteQuery
// sends a real request to the farm's listener, which checks the credentials (401 when they fail);
// on success the queued operations run in order on the farm.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;
using M = SharePointStandIn;

namespace Microsoft.SharePoint.Client
{
    public enum ClientAuthenticationMode { Default, FormsAuthentication, Anonymous }

    public class FormsAuthenticationLoginInfo
    {
        public FormsAuthenticationLoginInfo(string loginName, string password) { LoginName = loginName; Password = password; }
        public string LoginName { get; set; }
        public string Password { get; set; }
    }

    /// <summary>Signs in through the site's sign-in service and sends its cookie, like forms sign-in.</summary>
    public class SharePointOnlineCredentials : ICredentials
    {
        public SharePointOnlineCredentials(string username, SecureString password) { UserName = username; Password = password; }
        public string UserName { get; }
        internal SecureString Password { get; }
        public NetworkCredential GetCredential(Uri uri, string authType) => new NetworkCredential(UserName, Password);
    }

    public class WebRequestExecutor
    {
        internal WebRequestExecutor(HttpWebRequest request) { WebRequest = request; }
        public HttpWebRequest WebRequest { get; }
        public WebHeaderCollection RequestHeaders => WebRequest.Headers;
    }

    public class WebRequestEventArgs : EventArgs
    {
        public WebRequestEventArgs(WebRequestExecutor executor) { WebRequestExecutor = executor; }
        public WebRequestExecutor WebRequestExecutor { get; }
    }

    public class ServerException : Exception
    {
        public ServerException(string message, string serverErrorTypeName, int serverErrorCode) : base(message)
        {
            ServerErrorTypeName = serverErrorTypeName;
            ServerErrorCode = serverErrorCode;
        }

        public string ServerErrorTypeName { get; }
        public int ServerErrorCode { get; }
    }

    /// <summary>A property or collection read before a query retrieved it.</summary>
    public class PropertyOrFieldNotInitializedException : InvalidOperationException
    {
        public PropertyOrFieldNotInitializedException() : base("The property or field has not been initialized. It has not been requested or the request has not been executed.") { }
    }

    /// <summary>A property read of an object the server did not find.</summary>
    public class ServerObjectNullReferenceException : InvalidOperationException
    {
        public ServerObjectNullReferenceException() : base("The server object is null.") { }
    }

    public class ClientResult<T>
    {
        public T Value { get; internal set; }
    }

    public class ClientContext : IDisposable
    {
        readonly List<Action> queue = new List<Action>();
        CookieContainer signedIn;

        public ClientContext(string webFullUrl)
        {
            Url = webFullUrl;
            Web = new Web(this, () => Farm.FindWeb(Url));
            Site = new Site(this, () => Web.Model<M.Web>().Site);
        }

        public string Url { get; }
        public Web Web { get; }
        public Site Site { get; }
        public ClientAuthenticationMode AuthenticationMode { get; set; }
        public ICredentials Credentials { get; set; }
        public FormsAuthenticationLoginInfo FormsAuthenticationLoginInfo { get; set; }
        public int RequestTimeout { get; set; } = 180000;
        public bool FormDigestHandlingEnabled { get; set; } = true;
        public bool DisableReturnValueCache { get; set; }
        public event EventHandler<WebRequestEventArgs> ExecutingWebRequest;
        internal M.Farm Farm { get; private set; }

        internal void Enqueue(Action operation) => queue.Add(operation);

        /// <summary>Queues the retrieval of an object; retrievals that return a subset of a collection (Where) filter it.</summary>
        public void Load<T>(T clientObject, params Expression<Func<T, object>>[] retrievals) where T : ClientObject
        {
            var reads = retrievals.Select(r => r.Compile()).ToArray();
            Enqueue(() =>
            {
                if (clientObject.Server == null) return;
                clientObject.Fill();
                // Retrievals change nothing for a single object here, since once its farm object
                // is found every property reads straight from it, whereas the real client throws
                // PropertyOrFieldNotInitializedException for a property that was neither requested
                // nor loaded by default.
                foreach (var read in reads) clientObject.Keep(read(clientObject));
            });
        }

        /// <summary>Queues a query (e.g. collection.Include(...).Where(...)); its result fills at ExecuteQuery.</summary>
        public IEnumerable<T> LoadQuery<T>(IQueryable<T> clientObjects) where T : ClientObject
        {
            var result = new List<T>();
            Enqueue(() => result.AddRange(clientObjects));
            return result;
        }

        public void ExecuteQuery()
        {
            var operations = queue.ToArray();
            queue.Clear();
            string user;
            // The request body is only the count of queued operations, and the response is read as
            // the user's name; the queued actions then run in this process, whereas the real
            // client posts a description of the operations for the server to run.
            using (var response = Send("POST", Url.TrimEnd('/') + "/_vti_bin/client.svc/ProcessQuery", Encoding.UTF8.GetBytes(operations.Length.ToString())))
            using (var reader = new StreamReader(response.GetResponseStream()))
                user = reader.ReadToEnd();
            Farm = M.Farm.Find(Url) ?? throw new WebException("The farm has stopped.", WebExceptionStatus.ConnectFailure);
            try
            {
                Farm.Run(user, () =>
                {
                    foreach (var operation in operations) operation();
                    return 0;
                });
            }
            catch (M.FarmException e)
            {
                throw new ServerException(e.Message, e.TypeName, e.Code);
            }
        }

        /// <summary>Sends one request with this context's credentials after raising ExecutingWebRequest.</summary>
        internal HttpWebResponse Send(string method, string url, byte[] body, string overwrite = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(Absolute(url));
            request.Method = method;
            request.Timeout = RequestTimeout;
            if (overwrite != null) request.Headers["Overwrite"] = overwrite;
            if (AuthenticationMode == ClientAuthenticationMode.FormsAuthentication || Credentials is SharePointOnlineCredentials)
                request.CookieContainer = SignIn();
            else if (AuthenticationMode != ClientAuthenticationMode.Anonymous && Credentials != null)
                request.Headers["Authorization"] = Authorization(Credentials);
            ExecutingWebRequest?.Invoke(this, new WebRequestEventArgs(new WebRequestExecutor(request)));
            if (body != null)
                using (var stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
            return (HttpWebResponse)request.GetResponse();
        }

        /// <summary>The process's default credentials go as Negotiate with its account name, others as Basic.</summary>
        static string Authorization(ICredentials credentials)
        {
            // Default credentials become a ready-made Negotiate header carrying the process
            // account name, and other credentials a Basic header sent up front; the real client
            // instead gives the credentials to the web request, which answers the server's
            // authentication challenge.
            if (credentials == CredentialCache.DefaultCredentials || credentials == CredentialCache.DefaultNetworkCredentials)
                return "Negotiate " + Convert.ToBase64String(Encoding.UTF8.GetBytes(M.Farm.ProcessAccount));
            var credential = credentials.GetCredential(null, "Basic");
            var user = string.IsNullOrEmpty(credential?.Domain) ? credential?.UserName : credential.Domain + "\\" + credential.UserName;
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + credential?.Password));
        }

        CookieContainer SignIn()
        {
            if (signedIn != null) return signedIn;
            var login = Credentials is SharePointOnlineCredentials online
                ? online.GetCredential(null, null)
                : new NetworkCredential(FormsAuthenticationLoginInfo?.LoginName, FormsAuthenticationLoginInfo?.Password);
            var jar = new CookieContainer();
            var request = (HttpWebRequest)WebRequest.Create(Url.TrimEnd('/') + "/_vti_bin/authentication.asmx");
            request.Method = "POST";
            request.Timeout = RequestTimeout;
            request.CookieContainer = jar;
            request.ContentType = "application/x-www-form-urlencoded";
            var body = Encoding.UTF8.GetBytes($"username={Uri.EscapeDataString(login.UserName ?? "")}&password={Uri.EscapeDataString(login.Password ?? "")}");
            using (var stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
            request.GetResponse().Close();
            return signedIn = jar;
        }

        internal string Absolute(string url) => M.Farm.IsHttp(url) ? url : new Uri(new Uri(Url), url).AbsoluteUri;

        public void Dispose() { }
    }

    /// <summary>
    /// A client object stands for a farm object that a query finds (or makes) when it first needs
    /// it. Properties read the farm object once a query retrieved it; set properties wait for Update.
    /// </summary>
    public class ClientObject
    {
        readonly Func<object> find;
        readonly Dictionary<string, object> children = new Dictionary<string, object>();
        object server;
        bool retrieved;
        internal readonly Dictionary<string, object> Pending = new Dictionary<string, object>();

        internal ClientObject(ClientContext context, Func<object> find) { Context = context; this.find = find; }
        public ClientContext Context { get; }
        public bool? ServerObjectIsNull => retrieved ? server == null : (bool?)null;

        internal object Server
        {
            get
            {
                if (!retrieved)
                {
                    server = find();
                    retrieved = true;
                }
                return server;
            }
        }

        internal TM Model<TM>() => Server is TM model ? model : throw new M.FarmException("The object was not found on the server.", "System.ArgumentException", -2147024809);
        internal object Retrieved => !retrieved ? throw new PropertyOrFieldNotInitializedException() : server ?? throw new ServerObjectNullReferenceException();
        internal virtual void Fill() { }
        internal virtual void Keep(object retrieval) { }

        protected T Get<T>([CallerMemberName] string name = null) =>
            Cast<T>(Pending.TryGetValue(name, out var value) ? value : Retrieved.GetType().GetProperty(name).GetValue(Retrieved));

        protected void Set(object value, [CallerMemberName] string name = null) => Pending[name] = value is Enum ? Convert.ToInt32(value) : value;

        protected T Child<T>(Func<T> make, [CallerMemberName] string name = null)
        {
            if (!children.TryGetValue(name, out var child)) children[name] = child = make();
            return (T)child;
        }

        internal static T Cast<T>(object value) => value == null ? default(T) : value is T same ? same
            : typeof(T).IsEnum ? (T)Enum.ToObject(typeof(T), Convert.ToInt64(value)) : (T)Convert.ChangeType(value, typeof(T));

        internal T Make<T>(Func<object> find) where T : ClientObject =>
            (T)Activator.CreateInstance(typeof(T), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { Context, find }, null);

        /// <summary>Queues the finding (or making) of a client object's farm object.</summary>
        internal T Queue<T>(T clientObject) where T : ClientObject
        {
            Context.Enqueue(() => _ = clientObject.Server);
            return clientObject;
        }

        internal void Do(Action operation) => Context.Enqueue(operation);

        internal ClientResult<T> Result<T>(Func<T> operation)
        {
            var result = new ClientResult<T>();
            Context.Enqueue(() => result.Value = operation());
            return result;
        }

        public virtual void Update()
        {
            var values = new Dictionary<string, object>(Pending);
            Pending.Clear();
            Do(() => Model<M.Node>().Update(values));
        }

        public virtual void DeleteObject() => Do(() => Model<M.Node>().Delete());
    }

    /// <summary>A collection of the farm objects that members gives of the owner's farm object.</summary>
    public class ClientObjectCollection<T> : ClientObject, IEnumerable<T> where T : ClientObject
    {
        readonly Func<object, IEnumerable> members;
        List<T> items;

        internal ClientObjectCollection(ClientContext context, Func<object> owner, Func<object, IEnumerable> members) : base(context, owner) { this.members = members; }
        public int Count => Items.Count;
        public T this[int index] => Items[index];
        List<T> Items => items ?? throw new PropertyOrFieldNotInitializedException();
        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        internal IEnumerable<object> Members => members(Server).Cast<object>();
        internal override void Fill() => Keep(Members.Select(Wrap).ToList());

        internal override void Keep(object retrieval)
        {
            if (retrieval is IEnumerable<T> subset && !ReferenceEquals(subset, this)) items = subset.ToList();
        }

        internal T Wrap(object model)
        {
            var clientObject = Make<T>(() => model);
            _ = clientObject.Server;
            return clientObject;
        }

        /// <summary>A member found at query time; none found is a null server object, or missing()'s error.</summary>
        internal T Find<TM>(Func<TM, bool> match, Func<Exception> missing = null) => Make<T>(() =>
        {
            var found = Members.OfType<TM>().FirstOrDefault(match);
            if (found == null && missing != null) throw missing();
            return found;
        });

        /// <summary>The server's contents, read when enumerated at ExecuteQuery (for Include and LoadQuery).</summary>
        internal IEnumerable<T> Contents()
        {
            Fill();
            foreach (var item in items) yield return item;
        }
    }

    public static class ClientObjectQueryableExtension
    {
        /// <summary>
        /// The retrievals are ignored here and the collection's full contents come back, whereas
        /// the real Include names the properties that each member loads.
        /// </summary>
        public static IQueryable<T> Include<T>(this ClientObjectCollection<T> clientObjects, params Expression<Func<T, object>>[] retrievals) where T : ClientObject =>
            clientObjects.Contents().AsQueryable();
    }
}
