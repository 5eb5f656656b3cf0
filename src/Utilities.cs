using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.SharePoint.Client;

using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;

using AutoMate.Utilities.v11;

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

            string strProvider = p.GetString( "PROVIDER" );

            // An unrecognised or missing PROVIDER string falls back to Custom, which means the
            // site URL branch is taken.
            Provider providerType = AutoMate.Utilities.v11.StringUtilities.StringToEnum<Provider>( strProvider, Provider.Custom );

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
                string siteurl = p.GetString( "SITE" );
                sb.Append( string.Format( AutoMate_Resources.ActivitySDSharePoint_SITEURL, siteurl ) );
            }
            else
            {
                string sessionname = action.GetSessionName( p );
                sb.Append( string.Format( AutoMate_Resources.ActivitySDSharePoint_SESSION, sessionname ) );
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
                yield return "Doesn't matter";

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
                yield return "Doesn't matter";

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
    }
}
