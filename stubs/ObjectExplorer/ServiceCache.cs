// Stand-in for SSMS's service cache (SQL Server Management Studio is a host program, not rebuilt).
using System;

namespace Microsoft.SqlServer.Management.UI.VSIntegration
{
    /// <summary>
    /// The host's services, set by the host as it starts.
    /// </summary>
    public static class ServiceCache
    {
        /// <summary>
        /// Gets or sets the provider of the host's services, the Object Explorer service among them.
        /// </summary>
        public static IServiceProvider ServiceProvider { get; set; }
    }
}
