// Stand-in for SSMS's Object Explorer (SQL Server Management Studio is a host program, not rebuilt):
// the interfaces of its nodes, hierarchies and services, with the members that the add-in calls.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer
{
    /// <summary>
    /// The Object Explorer service.
    /// </summary>
    public interface IObjectExplorerService
    {
    }

    /// <summary>
    /// The nodes of one connected server, loaded asynchronously.
    /// </summary>
    public interface IExplorerHierarchy
    {
        /// <summary>
        /// Raised on the UI thread when a node starts loading.
        /// </summary>
        event EventHandler BeginAsynchronousUpdate;

        /// <summary>
        /// Raised on a pool thread when the node has loaded.
        /// </summary>
        event EventHandler EndAsynchronousUpdate;
    }

    /// <summary>
    /// A node of a hierarchy; its services are its other faces and its menu handler.
    /// </summary>
    public interface IExplorerHierarchyNode : IServiceProvider
    {
    }

    /// <summary>
    /// A node as the navigation context sees it.
    /// </summary>
    public interface INavigationContext : IServiceProvider
    {
        /// <summary>
        /// Gets the node's context, such as Server[@Name='NAME'].
        /// </summary>
        string Context { get; }
    }

    /// <summary>
    /// A node's information.
    /// </summary>
    public interface INodeInformation : IServiceProvider
    {
        /// <summary>
        /// Gets the node's type path, such as Server/Database.
        /// </summary>
        string UrnPath { get; }

        /// <summary>
        /// Gets the node's context.
        /// </summary>
        string Context { get; }
    }

    /// <summary>
    /// Which children a node gives.
    /// </summary>
    public enum ItemScope
    {
        Children = 0
    }

    /// <summary>
    /// A node whose children can be listed.
    /// </summary>
    public interface INavigableItem
    {
        /// <summary>
        /// Gets the node's information.
        /// </summary>
        INodeInformation Context { get; }

        /// <summary>
        /// Gets the node's children.
        /// </summary>
        IEnumerable<INavigableItem> GetChildren(ItemScope itemScope);
    }

    /// <summary>
    /// A node with the connection of its server.
    /// </summary>
    public interface INodeContext
    {
        /// <summary>
        /// Gets the node's context.
        /// </summary>
        string Context { get; }

        /// <summary>
        /// Gets the connection of the node.
        /// </summary>
        SqlConnectionStringBuilder Connection { get; }
    }

    /// <summary>
    /// The selected node of the Object Explorer.
    /// </summary>
    public interface INavigationContextProvider
    {
        /// <summary>
        /// Gets the selected node.
        /// </summary>
        INavigationContext CurrentContext { get; }

        /// <summary>
        /// Raised with the provider as sender when another node is selected.
        /// </summary>
        event NodesChangedEventHandler CurrentContextChanged;
    }

    /// <summary>
    /// Handles a change of nodes.
    /// </summary>
    public delegate void NodesChangedEventHandler(object sender, NodesChangedEventArgs args);

    /// <summary>
    /// The arguments of a change of nodes.
    /// </summary>
    public class NodesChangedEventArgs : EventArgs
    {
    }
}
