using System;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using Ssms;
using Torritix.Common.Map;
using Torritix.Common.Threading;
using Torritix.Toad.SSMSAddin.Communication;
using Torritix.Toad.SSMSAddin.Menus;
using Xunit;

namespace Torritix.Toad.SSMSAddin.Tests
{
    /// <summary>
    /// The add-in's jobs, through Connect on the stand-in SSMS host.
    /// </summary>
    public sealed class ConnectTests : IDisposable
    {
        /// <summary>
        /// Matches the name SsmsCommands.AddNamedCommand builds (ProgID, a dot, then the short
        /// name), which is what SsmsCommands.Item looks up when ExecCommand runs.
        /// </summary>
        private const string CommandName_LaunchToad = "Torritix.Toad.SSMSAddin.Connect." + AddinLoader35.CommandName_LaunchToad;

        private readonly KeepingSynchronizationContext _keepingSynchronizationContext = new KeepingSynchronizationContext();
        private readonly SsmsWindow _ssmsWindow = new SsmsWindow("SRV", new[] { "Sales", "Inventory" });

        public void Dispose()
        {
            _ssmsWindow.Dispose();
        }

        /// <summary>
        /// The context must be set before Show, because Show raises OnLoad, which calls
        /// OnConnection and selects the server node; anything the add-in posts during that load
        /// lands in the keeping context.
        /// </summary>
        private void ConnectAddin()
        {
            SynchronizationContext.SetSynchronizationContext(_keepingSynchronizationContext);
            _ssmsWindow.Show();
        }

        /// <summary>
        /// Texts of the add-in's submenus among the node's menu-handler children; other menu items
        /// are ignored.
        /// </summary>
        private static string[] SubmenuTexts(ExplorerHierarchyNode explorerHierarchyNode)
        {
            return ((HierarchyObject)explorerHierarchyNode.GetService(typeof(IMenuHandler))).Children
                .OfType<TorritixSubmenuItem>().Select(torritixSubmenuItemPar => torritixSubmenuItemPar.Text).ToArray();
        }

        private string[] ToolsCaptions()
        {
            return _ssmsWindow.Dte.CommandBars.Tools.Controls.Items.Select(controlPar => controlPar.Caption).ToArray();
        }

        /// <summary>
        /// The bar starts as Profiler 0, Tuning Advisor 1, Snippets 2, External Tools 3, Options 4.
        /// With the advisor, Launch Toad lands at 2, right after it; without it, four entries
        /// remain and Launch Toad lands at 4, the end.
        /// </summary>
        [Theory]
        [InlineData(true, 2)]
        [InlineData(false, 4)]
        public void ToolsMenu_HoldsLaunchToadAfterTuningAdvisorOrAtTheEnd_UntilDisconnection(bool bTuningAdvisor, int nIndexExpected)
        {
            if (!bTuningAdvisor)
            {
                _ssmsWindow.Dte.CommandBars.Tools.Controls.Items.RemoveAll(controlPar => controlPar.Caption == "Database Engine Tuning Advisor");
            }

            ConnectAddin();

            Assert.Equal(nIndexExpected, Array.IndexOf(ToolsCaptions(), "Launch Toad"));
            // Closing raises OnFormClosed, which calls OnDisconnection; that must take the control
            // off the bar.
            _ssmsWindow.Close();
            Assert.DoesNotContain("Launch Toad", ToolsCaptions());
            Assert.Empty(_keepingSynchronizationContext.Posted);
        }

        [Fact]
        public void LaunchToad_StartsToadOfTheShippedSettings()
        {
            ConnectAddin();

            Assert.True(_ssmsWindow.ExecCommand(CommandName_LaunchToad));
            using (NamedPipeClientStream namedPipeClientStream
                = new NamedPipeClientStream(".", new ToadAppId("Professional", new Version(6, 1)).ToString(), PipeDirection.Out))
            {
                namedPipeClientStream.Connect(20000);
            }
            Assert.Empty(_keepingSynchronizationContext.Posted);
        }

        [Fact]
        public void ServerSubmenu_IsAddedOnceToTheSelectedServerNode()
        {
            ConnectAddin();
            // Nodes[0] is the databases folder; its first child is the Sales database.
            ExplorerHierarchyNode explorerHierarchyNodeDatabase = (ExplorerHierarchyNode)_ssmsWindow.ServerNode.Nodes[0].Nodes[0];

            Assert.Equal(new[] { "Server" }, SubmenuTexts(_ssmsWindow.ServerNode));
            // Moving the selection away and back must not add a second Server submenu or put one
            // on the database node.
            _ssmsWindow.ObjectExplorer.SelectedNode = explorerHierarchyNodeDatabase;
            _ssmsWindow.ObjectExplorer.SelectedNode = _ssmsWindow.ServerNode;

            Assert.Equal(new[] { "Server" }, SubmenuTexts(_ssmsWindow.ServerNode));
            Assert.DoesNotContain("Server", SubmenuTexts(explorerHierarchyNodeDatabase));
            Assert.Empty(_keepingSynchronizationContext.Posted);
        }

        [Fact]
        public void DatabaseSubmenu_IsAddedOnceToTheDatabasesSharedMenu_WhenDatabasesExpand()
        {
            ConnectAddin();
            ExplorerHierarchyNode explorerHierarchyNodeDatabases = (ExplorerHierarchyNode)_ssmsWindow.ServerNode.Nodes[0];

            // Expanding twice checks that each database still shows exactly one Database submenu.
            explorerHierarchyNodeDatabases.Hierarchy.Expand(explorerHierarchyNodeDatabases).Wait();
            explorerHierarchyNodeDatabases.Hierarchy.Expand(explorerHierarchyNodeDatabases).Wait();

            Assert.Equal(new[] { "Database" }, SubmenuTexts((ExplorerHierarchyNode)explorerHierarchyNodeDatabases.Nodes[0]));
            Assert.Equal(new[] { "Database" }, SubmenuTexts((ExplorerHierarchyNode)explorerHierarchyNodeDatabases.Nodes[1]));
            Assert.Empty(_keepingSynchronizationContext.Posted);
        }

        [Fact]
        public void StartToad_WithToadAppIdUnset_HandsTheErrorToTheNotifier()
        {
            // The window is never shown, so the add-in is not connected; only the main-thread
            // helper is set up under the keeping context.
            SynchronizationContext.SetSynchronizationContext(_keepingSynchronizationContext);
            MainThreadHelper.InitializeInMainThread();
            ToadStarter.ToadAppId = null;

            ToadStarter.StartToad();

            // WaitForPosted blocks until the error from the unset app id has been posted.
            Assert.IsType<InvalidOperationException>(Assert.Single(_keepingSynchronizationContext.WaitForPosted()));
        }
    }
}
