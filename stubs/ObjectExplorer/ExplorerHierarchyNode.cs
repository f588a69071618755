// Stand-in for a node of SSMS's Object Explorer (SQL Server Management Studio is a host program, not rebuilt).
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer
{
    /// <summary>
    /// A node of the Object Explorer tree: a server, a folder or a database.
    /// </summary>
    public class ExplorerHierarchyNode : TreeNode, IExplorerHierarchyNode, INavigationContext, INodeInformation, INavigableItem, INodeContext
    {
        #region Fields
        private readonly HierarchyObject _hierarchyObjectMenu;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="explorerHierarchy">The hierarchy of the node's server.</param>
        /// <param name="sText">The node's text.</param>
        /// <param name="sUrnPath">The node's type path.</param>
        /// <param name="sContext">The node's context.</param>
        /// <param name="hierarchyObjectMenu">The menu handler of the node's type.</param>
        /// <param name="connection">The connection of the node.</param>
        public ExplorerHierarchyNode(ExplorerHierarchy explorerHierarchy, string sText, string sUrnPath, string sContext,
            HierarchyObject hierarchyObjectMenu, SqlConnectionStringBuilder connection)
            : base(sText)
        {
            Hierarchy = explorerHierarchy;
            UrnPath = sUrnPath;
            Context = sContext;
            _hierarchyObjectMenu = hierarchyObjectMenu;
            Connection = connection;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the hierarchy of the node's server.
        /// </summary>
        public ExplorerHierarchy Hierarchy { get; private set; }

        /// <summary>
        /// Gets the node's type path.
        /// </summary>
        public string UrnPath { get; private set; }

        /// <summary>
        /// Gets the node's context.
        /// </summary>
        public string Context { get; private set; }

        /// <summary>
        /// Gets the connection of the node.
        /// </summary>
        public SqlConnectionStringBuilder Connection { get; private set; }

        INodeInformation INavigableItem.Context
        {
            get { return this; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gets the node's children.
        /// </summary>
        public IEnumerable<INavigableItem> GetChildren(ItemScope itemScope)
        {
            return Nodes.Cast<INavigableItem>().ToArray();
        }

        /// <summary>
        /// Gets the menu handler of the node's type, or the node itself as another of its faces.
        /// </summary>
        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(IMenuHandler))
            {
                return _hierarchyObjectMenu;
            }

            return serviceType.IsInstanceOfType(this) ? this : null;
        }
        #endregion
    }
}
