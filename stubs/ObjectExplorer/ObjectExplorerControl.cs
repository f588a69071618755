// Stand-in for the tree of SSMS's Object Explorer (SQL Server Management Studio is a host program, not rebuilt).
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer
{
    /// <summary>
    /// The Object Explorer tree: one hierarchy per connected server.
    /// </summary>
    public class ObjectExplorerControl : TreeView
    {
        #region Constructor
        /// <summary>
        /// Constructor: expanding a node loads it in its hierarchy.
        /// </summary>
        public ObjectExplorerControl()
        {
            BeforeExpand += (oSenderPar, treeViewCancelEventArgsPar) =>
            {
                ExplorerHierarchyNode explorerHierarchyNode = (ExplorerHierarchyNode)treeViewCancelEventArgsPar.Node;
                explorerHierarchyNode.Hierarchy.Expand(explorerHierarchyNode);
            };
        }
        #endregion

        #region Properties
        private IDictionary<string, IExplorerHierarchy> Hierarchies { get; } = new Dictionary<string, IExplorerHierarchy>();
        #endregion

        #region Methods
        /// <summary>
        /// Connects a server: its node, its Databases folder and a node for each database.
        /// </summary>
        /// <param name="sServerName">The server.</param>
        /// <param name="ieDatabaseNames">Its databases.</param>
        /// <returns>The server node.</returns>
        public ExplorerHierarchyNode ConnectServer(string sServerName, IEnumerable<string> ieDatabaseNames)
        {
            ExplorerHierarchy explorerHierarchy = new ExplorerHierarchy();
            string sServerContext = "Server[@Name='" + sServerName + "']";
            SqlConnectionStringBuilder connectionServer
                = new SqlConnectionStringBuilder { DataSource = sServerName, IntegratedSecurity = true };

            ExplorerHierarchyNode explorerHierarchyNodeServer = new ExplorerHierarchyNode(
                explorerHierarchy, sServerName, "Server", sServerContext, new HierarchyObject(), connectionServer);
            ExplorerHierarchyNode explorerHierarchyNodeDatabases = new ExplorerHierarchyNode(
                explorerHierarchy, "Databases", "Server/DatabasesFolder", sServerContext + "/DatabasesFolder", new HierarchyObject(), connectionServer);

            HierarchyObject hierarchyObjectDatabases = new HierarchyObject();
            foreach (string sDatabaseName in ieDatabaseNames)
            {
                explorerHierarchyNodeDatabases.Nodes.Add(new ExplorerHierarchyNode(
                    explorerHierarchy, sDatabaseName, "Server/Database", sServerContext + "/Database[@Name='" + sDatabaseName + "']",
                    hierarchyObjectDatabases, new SqlConnectionStringBuilder(connectionServer.ConnectionString) { InitialCatalog = sDatabaseName }));
            }

            explorerHierarchyNodeServer.Nodes.Add(explorerHierarchyNodeDatabases);
            Nodes.Add(explorerHierarchyNodeServer);
            Hierarchies[sServerName] = explorerHierarchy;

            return explorerHierarchyNodeServer;
        }
        #endregion
    }
}
