// Stand-in for SQL Server Management Studio (a host program, not rebuilt): a window with a Tools menu and the
// Object Explorer, which loads the add-in through its Connect class as SSMS does.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using EnvDTE;
using Extensibility;
using Microsoft.SqlServer.Management.SqlStudio.Explorer;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using Torritix.Toad.SSMSAddin;

namespace Ssms
{
    /// <summary>
    /// The host window: Tools menu and Object Explorer with one connected server.
    /// </summary>
    public class SsmsWindow : Form
    {
        #region Fields
        private Array _arrCustom = new object[0];
        private readonly ContextMenuStrip _contextMenuStripNode = new ContextMenuStrip();
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor: connects a server in the Object Explorer.
        /// </summary>
        /// <param name="sServerName">The server.</param>
        /// <param name="ieDatabaseNames">Its databases.</param>
        public SsmsWindow(string sServerName, IEnumerable<string> ieDatabaseNames)
        {
            Text = "SQL Server Management Studio";

            Dte = new SsmsDte();
            ObjectExplorer = new ObjectExplorerControl { Dock = DockStyle.Fill };
            ServerNode = ObjectExplorer.ConnectServer(sServerName, ieDatabaseNames);
            ObjectExplorer.NodeMouseClick += OnObjectExplorer_NodeMouseClick;

            ServiceContainer serviceContainer = new ServiceContainer();
            serviceContainer.AddService(typeof(IObjectExplorerService), new ObjectExplorerService(ObjectExplorer));
            ServiceCache.ServiceProvider = serviceContainer;

            ToolStripMenuItem toolStripMenuItemTools = new ToolStripMenuItem("Tools");
            // a placeholder, so that the menu opens and is filled from the Tools bar as it opens
            toolStripMenuItemTools.DropDownItems.Add(new ToolStripSeparator());
            toolStripMenuItemTools.DropDownOpening += (oSenderPar, eventArgsPar) => FillToolsMenu(toolStripMenuItemTools);
            MenuStrip menuStrip = new MenuStrip();
            menuStrip.Items.Add(toolStripMenuItemTools);

            Controls.Add(ObjectExplorer);
            Controls.Add(menuStrip);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the host's DTE.
        /// </summary>
        public SsmsDte Dte { get; private set; }

        /// <summary>
        /// Gets the Object Explorer tree.
        /// </summary>
        public ObjectExplorerControl ObjectExplorer { get; private set; }

        /// <summary>
        /// Gets the node of the connected server.
        /// </summary>
        public ExplorerHierarchyNode ServerNode { get; private set; }

        /// <summary>
        /// Gets the loaded add-in.
        /// </summary>
        public Connect Addin { get; private set; }
        #endregion

        #region Methods - the add-in
        /// <summary>
        /// Runs an add-in command.
        /// </summary>
        /// <param name="sCommandName">The command's full name.</param>
        /// <returns>Whether the add-in handled it.</returns>
        public bool ExecCommand(string sCommandName)
        {
            object oVariantIn = null;
            object oVariantOut = null;
            bool bHandled = false;
            Addin.Exec(sCommandName, vsCommandExecOption.vsCommandExecOptionDoDefault, ref oVariantIn, ref oVariantOut, ref bHandled);

            return bHandled;
        }

        /// <summary>
        /// Loads the add-in once the window exists, then selects the server node as SSMS does after connecting.
        /// </summary>
        protected override void OnLoad(EventArgs eventArgs)
        {
            base.OnLoad(eventArgs);
            Addin = new Connect();
            Addin.OnConnection(DteProxy.Create(Dte), ext_ConnectMode.ext_cm_AfterStartup, DteProxy.Create(new SsmsAddIn(Dte)), ref _arrCustom);
            ObjectExplorer.SelectedNode = ServerNode;
        }

        /// <summary>
        /// Unloads the add-in as the window closes.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs formClosedEventArgs)
        {
            Addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref _arrCustom);
            base.OnFormClosed(formClosedEventArgs);
        }
        #endregion

        #region Methods - menus
        private void FillToolsMenu(ToolStripMenuItem toolStripMenuItemTools)
        {
            toolStripMenuItemTools.DropDownItems.Clear();
            foreach (SsmsCommandBarControl ssmsCommandBarControl in Dte.CommandBars.Tools.Controls.Items)
            {
                ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(ssmsCommandBarControl.Caption);
                if (ssmsCommandBarControl.Command != null)
                {
                    string sCommandName = ssmsCommandBarControl.Command.Name;
                    vsCommandStatus commandStatus = vsCommandStatus.vsCommandStatusUnsupported;
                    object oCommandText = null;
                    Addin.QueryStatus(sCommandName, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref commandStatus, ref oCommandText);
                    toolStripMenuItem.Enabled = (commandStatus & vsCommandStatus.vsCommandStatusEnabled) != 0;
                    toolStripMenuItem.Click += (oSenderPar, eventArgsPar) => ExecCommand(sCommandName);
                }

                toolStripMenuItemTools.DropDownItems.Add(toolStripMenuItem);
            }
        }

        private void OnObjectExplorer_NodeMouseClick(object oSender, TreeNodeMouseClickEventArgs treeNodeMouseClickEventArgs)
        {
            if (treeNodeMouseClickEventArgs.Button != MouseButtons.Right)
            {
                return;
            }

            ExplorerHierarchyNode explorerHierarchyNode = (ExplorerHierarchyNode)treeNodeMouseClickEventArgs.Node;
            ObjectExplorer.SelectedNode = explorerHierarchyNode;

            _contextMenuStripNode.Items.Clear();
            HierarchyObject hierarchyObject = (HierarchyObject)explorerHierarchyNode.GetService(typeof(IMenuHandler));
            foreach (ToolsMenuItemBase toolsMenuItemBase in hierarchyObject.Children.OfType<ToolsMenuItemBase>())
            {
                toolsMenuItemBase.Parent = explorerHierarchyNode;
                ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(toolsMenuItemBase.Text);
                IWinformsMenuHandler iwinformsMenuHandler = toolsMenuItemBase as IWinformsMenuHandler;
                if (iwinformsMenuHandler != null)
                {
                    try
                    {
                        toolStripMenuItem.DropDownItems.AddRange(iwinformsMenuHandler.GetMenuItems());
                    }
                    catch (Exception exception)
                    {
                        toolStripMenuItem.DropDownItems.Add(new ToolStripMenuItem(exception.GetType().Name + ": " + exception.Message) { Enabled = false });
                    }
                }

                _contextMenuStripNode.Items.Add(toolStripMenuItem);
            }

            _contextMenuStripNode.Show(ObjectExplorer, treeNodeMouseClickEventArgs.Location);
        }
        #endregion

        #region Methods - start
        /// <summary>
        /// Starts the host: Ssms.exe SERVER DB1 DB2 ...
        /// </summary>
        /// <param name="asArgs">The server and its databases.</param>
        [STAThread]
        public static void Main(string[] asArgs)
        {
            Application.Run(new SsmsWindow(asArgs[0], asArgs.Skip(1)));
        }
        #endregion
    }
}
