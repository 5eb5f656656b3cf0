using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Client;

using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Plugins.SharePoint.Client;
using AutoMate.Plugins.SharePoint.Constructs;
using AutoMate.Plugins.SharePoint.Core;
using AutoMate.Plugins.Types;

using AutoMate.Utilities.v11;
using AutoMate.Core.Utilities;

using AutoMate_Resources = AutoMate.Resources.Plugins.SharePoint.R;

namespace AutoMate.Plugins.SharePoint
{
    /// <summary>
    /// Shared utility methods for use by this plugin.
    /// </summary>
    public class Utilities
    {
        /// <summary>
        /// A shared method for generating the session string from SharePoint Provider action parameters.
        /// </summary>
        /// <param name="p">The <see cref="AmlParam"/> for the given action.</param>
        /// <param name="action">The action instance.</param>
        /// <returns>The generated session string.</returns>
        public static string GetSessionString( AmlParam p, ActionInfo action)
        {
            // Built up piece by piece, though exactly one formatted fragment is ever appended, so
            // the result is that fragment alone.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // An unrecognised or missing PROVIDER string falls back to Custom, which means the
            // site URL branch is taken.
            Provider providerType = AutoMate.Utilities.v11.StringUtilities.StringToEnum<Provider>( p.GetString( Parameters.ParamProvider ), Provider.Custom );

            // A session on the action overrides whatever provider the PROVIDER parameter named, so
            // the session name wins over a site URL.
            if( action.HasSession( p ) )
            {
                providerType = Provider.Session_Based;
            }

            // Only Custom shows the site URL; every other provider value, not only Session_Based,
            // is described by its session name.
            if( providerType == Provider.Custom )
            {
                sb.Append( string.Format( AutoMate_Resources.ActivitySDSharePoint_SITEURL, p.GetString( Parameters.ParamSiteUrl ) ) );
            }
            else
            {
                sb.Append( string.Format( AutoMate_Resources.ActivitySDSharePoint_SESSION, action.GetSessionName( p ) ) );
            }

            return sb.ToString( );
        }

        // <summary>
        // Gets the list of supported list template types.
        // </summary>
        // <param name="returnFilter">Whether or not to prepend the 'Doesn't matter' option.</param>
        // <returns>The enumerable list of list template types.</returns>
        public static IEnumerable<string> GetListTemplateTypes(bool returnFilter)
        {
            // The filter entry comes first so it sits at the top of a selection list, ahead of the
            // enum names.
            if (returnFilter)
                yield return Parameters.Default_DefaultFilter;

            // Names come in the enum's declared order; the sequence is lazy, so nothing is read
            // until it is enumerated.
            foreach (string name in Enum.GetNames(typeof(ListTemplateType)))
            {
                yield return name;
            }
        }

        // <summary>
        // Gets the list of supported quicklaunch options.
        // </summary>
        // <param name="returnFilter">Whether or not to prepend the 'Doesn't matter' option.</param>
        // <returns>The enumerable list of quicklaunch options.</returns>
        public static IEnumerable<string> GetQuickLaunchOptions(bool returnFilter)
        {
            if (returnFilter)
                yield return Parameters.Default_DefaultFilter;

            foreach (string name in Enum.GetNames(typeof(QuickLaunchOptions)))
            {
                yield return name;
            }
        }

        // <summary>
        // Gets the list of supported checkin options.
        // </summary>
        // <returns>The enumerable list of checkin options.</returns>
        public static IEnumerable<string> GetCheckinTypes()
        {
            // Unlike the list template and quick launch options, this list never carries a
            // "Doesn't matter" entry.
            foreach (string name in Enum.GetNames(typeof(CheckinType)))
            {
                yield return name;
            }
        }
        
        // <summary>
        // Gets the list of supported move operations.
        // </summary>
        // <returns>The enumerable list of move operations.</returns>
        public static IEnumerable<string> GetMoveOperations()
        {
            foreach (string name in Enum.GetNames(typeof(MoveOperations)))
            {
                yield return name;
            }
        }
        
        /// <summary>
        /// Gets the list of supported permission options.
        /// </summary>
        /// <returns>The enumerable list of permisstions.</returns>
        public static IEnumerable<string> GetPermissions()
        {
            // Names of the client library's PermissionKind enum; aliases that share a value each
            // appear as their own name.
            foreach (string name in Enum.GetNames(typeof(PermissionKind)))
            {
                yield return name;
            }
        }

        /// <summary>
        /// Binder counterpart of GetSessionString; it appends to the caller's builder and does not
        /// apply the session override, relying on the binder's ProviderType alone.
        /// </summary>
        internal static void GetSharePointSessionString(SessionControlBinder binder, StringBuilder stringBuilder)
        {
            if (binder.ProviderType == Actions.Provider.Custom)
            {
                stringBuilder.AppendFormat(AutoMate_Resources.ActivitySDSharePoint_SITEURL, binder.SiteUrl);
            }
            else
            {
                stringBuilder.AppendFormat(AutoMate_Resources.ActivitySDSharePoint_SESSION, binder.SessionName);
            }
        }

        /// <summary>
        /// Builds the connection settings of a session from its binder; create_session keeps them
        /// under the session name, and a step with its own settings connects with them directly.
        /// </summary>
        internal static ServerConstruct CreateServerConstruct(CreateSessionBinder binder)
        {
            var server = new ServerConstruct
            {
                SiteURL = binder.RSiteUrl,
                Version = binder.ServerVersion,
                AuthenticationMode = binder.AuthType,
                SPOAuthMode = binder.SPOAuthMode,
                AzureEnvironment = binder.AzureEnv,
                ClientId = binder.ClientId,
                ClientSecret = binder.ClientSecret,
                AADClientId = binder.AADClientId,
                AADTenantId = binder.AADTenantId,
                AADCertificate = binder.AADCertificate,
                AADCertificatePassword = binder.AADCertificatePassword,
                Username = binder.UserName,
                Password = binder.UserPassword,
                DomainName = binder.Domain,
                IgnoreServerCertificate = binder.IgnoreServerCertificate,
                Certificate = binder.Certificate,
                Timeout = GenericBinder.GetInt(CreateSessionBinder.PTimeout, binder.Timeout),
                Proxy = new ProxyConstruct { Type = binder.ProxyType }
            };

            // Only these modes sign in with a user name and password.
            if ((binder.ServerVersion == ServerType.SharePoint2010 && (binder.ObjAuthMode == ObjectModelAuthMode.Basic || binder.ObjAuthMode == ObjectModelAuthMode.Form)) ||
                (binder.ServerVersion == ServerType.SharePointOnline && binder.SPOAuthMode == SharePointOnlineAuthMode.Default) ||
                (binder.ServerVersion == ServerType.SharePoint2007 && binder.WebAuthMode != WebServiceAuthMode.None))
            {
                server.Username = binder.RUserName;
                server.Password = binder.RUserPassword;
            }

            if (binder.ProxyType == ProxyType.Http)
            {
                server.Proxy.Server = binder.RProxyServer;
                server.Proxy.Port = GenericBinder.GetInt(CreateSessionBinder.PProxyPort, binder.ProxyPort);
                server.Proxy.Username = binder.ProxyUser;
                server.Proxy.Password = binder.ProxyPassword;
            }
            return server;
        }

        /// <summary>
        /// Gets the client that reaches a server of the session's version.
        /// </summary>
        internal static ISharePoint CreateClient(ServerConstruct server)
        {
            if (server.Version == ServerType.SharePoint2007)
                return new WebServiceClient(server);
            return new ObjectModelClient(server);
        }

        /// <summary>
        /// Gets the SharePoint client of a session step: the session kept under its name, or, for
        /// a step with its own connection settings, one built from them.
        /// </summary>
        internal static ISharePoint GetSharePoint(SessionControlBinder binder, IContext context)
        {
            if (binder.ProviderType == Actions.Provider.Custom)
                return CreateClient(CreateServerConstruct(binder));

            if (!(context.GetSession(binder.SessionName) is ServerConstruct server))
                throw new ActivityException(SharePointError.ConnectionFailed, AutoMate_Resources.ErrorConnectionFailed);
            return CreateClient(server);
        }

        /// <summary>
        /// Runs a call on the step's SharePoint client. A failure becomes an ActivityException: a
        /// refused sign-in is UnAuthorized, a server that does not answer ConnectionFailed,
        /// anything else the given error.
        /// </summary>
        internal static T Invoke<T>(SessionControlBinder binder, IContext context, Func<ISharePoint, T> call, SharePointError error = SharePointError.SPError)
        {
            return OnServer(() => call(GetSharePoint(binder, context)), error);
        }

        internal static void Invoke(SessionControlBinder binder, IContext context, Action<ISharePoint> call, SharePointError error = SharePointError.SPError)
        {
            Invoke(binder, context, sharePoint => { call(sharePoint); return true; }, error);
        }

        internal static ActivityException ToActivityException(Exception e, SharePointError error)
        {
            var status = ((e as WebException)?.Response as HttpWebResponse)?.StatusCode;
            if (status == HttpStatusCode.Unauthorized)
                return new ActivityException(SharePointError.UnAuthorized, e.Message, e);
            if (e is WebException && status == null)
                return new ActivityException(SharePointError.ConnectionFailed, e.Message, e);
            return new ActivityException(error, e.Message, e);
        }

        /// <summary>
        /// Runs a server step (no session: the server object model works in this process) on the
        /// web at url: no site there is WrongUrl, any other failure the given error.
        /// </summary>
        internal static void OnWeb(string url, Action<SPWeb> call, SharePointError error = SharePointError.SPError)
        {
            using (var site = OnServer(() => new SPSite(url), SharePointError.WrongUrl))
            using (var web = site.OpenWeb())
                OnServer(() => call(web), error);
        }

        /// <summary>
        /// Runs a call; a failure other than the plug-in's own becomes an ActivityException as
        /// ToActivityException says.
        /// </summary>
        internal static T OnServer<T>(Func<T> call, SharePointError error = SharePointError.SPError)
        {
            try
            {
                return call();
            }
            catch (Exception e) when (!(e is AutoMateException))
            {
                throw ToActivityException(e, error);
            }
        }

        internal static void OnServer(Action call, SharePointError error = SharePointError.SPError)
        {
            OnServer(() => { call(); return true; }, error);
        }

        /// <summary>
        /// The site user of an alert step, found by login or by e-mail as its filter says.
        /// </summary>
        internal static SPUser GetUser(SPWeb web, UserAlertFilter filter, string user)
        {
            return filter == UserAlertFilter.Email ? web.SiteUsers.GetByEmail(user) : web.SiteUsers[user];
        }

        /// <summary>
        /// The server object model's member of the same name (case aside) as a step's choice.
        /// </summary>
        internal static T ToServer<T>(Enum choice)
        {
            return (T)Enum.Parse(typeof(T), choice.ToString(), true);
        }

        /// <summary>
        /// Puts the rows into the named dataset, one column for each property.
        /// </summary>
        internal static void SetDataset<T>(IContext context, string name, IEnumerable<T> rows)
        {
            context.SetDataset(name, DataSet.FromObjects(rows));
        }

        /// <summary>
        /// Turns a three-state choice into the "yes" or "no" the clients read; DoesNotMatter
        /// leaves the setting out.
        /// </summary>
        internal static string ToYesNo(BoolFilter filter)
        {
            return filter == BoolFilter.DoesNotMatter ? null : filter == BoolFilter.Yes ? "yes" : "no";
        }

        /// <summary>
        /// A role definition from a role step: its permissions as the permission kind names the
        /// clients parse, and a blank order as 0.
        /// </summary>
        internal static RoleConstruct CreateRoleConstruct(string name, string description, string permissions, string order)
        {
            return new RoleConstruct
            {
                Name = name,
                Description = description,
                Permissions = ToPermissionKinds(permissions),
                Order = string.IsNullOrWhiteSpace(order) ? 0 : GenericBinder.GetInt(CreateRoleBinder.POrder, order)
            };
        }

        /// <summary>
        /// Turns a step's comma list of permissions, each a PermissionTypes parameter text (such as
        /// "view_list_items") or name, into the comma list of permission kind names the clients parse.
        /// </summary>
        internal static string ToPermissionKinds(string permissions)
        {
            if (string.IsNullOrWhiteSpace(permissions))
                return permissions;
            return string.Join(",", permissions.Split(',').Select(permission => permission.Trim()).Select(permission =>
                EnumParameters.TryParse(typeof(PermissionTypes), permission, out object kind) ? kind.ToString() : permission));
        }

        /// <summary>
        /// The error of a failed grant or removal of a role: on a list the list was not found, on an
        /// item the item, on the site the role.
        /// </summary>
        internal static SharePointError PermissionError(PermissionObject scope)
        {
            return scope == PermissionObject.List ? SharePointError.WrongTitle : scope == PermissionObject.ListItem ? SharePointError.ItemNotExist : SharePointError.RoleNotFound;
        }

        /// <summary>
        /// The workflow instance id of a step; text that is not a GUID is InvalidWorkflowInstanceID.
        /// </summary>
        internal static Guid ToWorkflowInstanceID(Func<Guid> read)
        {
            try
            {
                return read();
            }
            catch (FormatException)
            {
                throw new ActivityException(SharePointError.InvalidWorkflowInstanceID, AutoMate_Resources.ErrorInvalidWorkflowInstanceID);
            }
        }
    }
}
