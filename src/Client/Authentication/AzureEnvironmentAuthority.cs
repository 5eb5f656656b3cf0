/*
 * Lets an MSAL application builder take its cloud from the plug-in's AzureEnvironment: the
 * extension casts that value straight to AzureCloudInstance and passes the tenant and validation
 * flag through unchanged.
 */
using AutoMate.Plugins.SharePoint.Actions;
using Microsoft.Identity.Client;

namespace AutoMate.Plugins.SharePoint.Client.Authentication
{
    internal static class AzureEnvironmentAuthority
    {
        /// <summary>AzureEnvironment's values 1 to 4 are those of MSAL's AzureCloudInstance.</summary>
        public static T WithAuthority<T>(this AbstractApplicationBuilder<T> builder, AzureEnvironment azureEnvironment, string tenant, bool validateAuthority) where T : AbstractApplicationBuilder<T>
            => builder.WithAuthority((AzureCloudInstance)azureEnvironment, tenant, validateAuthority);
    }
}
