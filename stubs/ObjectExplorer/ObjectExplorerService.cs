// Stand-in for SSMS's Object Explorer services (SQL Server Management Studio is a host program, not rebuilt).
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;

namespace Microsoft.SqlServer.Management.SqlStudio.Explorer
{
    /// <summary>
    /// The Object Explorer service, sited in a container together with its context service.
    /// </summary>
    public class ObjectExplorerService : Component, IObjectExplorerService
    {
        #region Fields
        private readonly ObjectExplorerControl _objectExplorerControl;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor: selecting a node of the tree makes it the current context.
        /// </summary>
        /// <param name="objectExplorerControl">The Object Explorer tree.</param>
        public ObjectExplorerService(ObjectExplorerControl objectExplorerControl)
        {
            _objectExplorerControl = objectExplorerControl;

            ContextService contextService = new ContextService();
            Container container = new Container();
            container.Add(this);
            container.Add(contextService);

            objectExplorerControl.AfterSelect += (oSenderPar, treeViewEventArgsPar)
                => contextService.ChangeContext((INavigationContext)treeViewEventArgsPar.Node);
        }
        #endregion

        #region Properties
        private ObjectExplorerControl Tree
        {
            get { return _objectExplorerControl; }
        }
        #endregion
    }

    /// <summary>
    /// Tells which node of the Object Explorer is selected.
    /// </summary>
    public class ContextService : Component, INavigationContextProvider
    {
        #region Properties
        /// <summary>
        /// Gets the provider of the Object Explorer's selected node.
        /// </summary>
        public INavigationContextProvider ObjectExplorerContext
        {
            get { return this; }
        }

        /// <summary>
        /// Gets the selected node.
        /// </summary>
        public INavigationContext CurrentContext { get; private set; }
        #endregion

        #region Events
        /// <summary>
        /// Raised with the provider as sender when another node is selected.
        /// </summary>
        public event NodesChangedEventHandler CurrentContextChanged;
        #endregion

        #region Methods
        internal void ChangeContext(INavigationContext inavigationContext)
        {
            CurrentContext = inavigationContext;

            NodesChangedEventHandler nodesChangedEventHandler = CurrentContextChanged;
            if (nodesChangedEventHandler != null)
            {
                nodesChangedEventHandler(this, new NodesChangedEventArgs());
            }
        }
        #endregion
    }
}
