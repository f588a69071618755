using System;
using System.Collections.Generic;
using Torritix.Common.Attributes;
using Torritix.Toad.SSMSAddin.ExtCodeUtils;
using Torritix.Toad.SSMSAddin.ObjectExplorer;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using NodesChangedEventHandler = Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer.NodesChangedEventHandler;
using ServiceCache = Microsoft.SqlServer.Management.UI.VSIntegration.ServiceCache;
using IObjectExplorerService = Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer.IObjectExplorerService;
using IMenuHandler = Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer.IMenuHandler;

namespace Torritix.Toad.SSMSAddin.Explorer
{
    /// <summary>
    /// A shadow for INavigationContextProvider inherits from Torritix.Toad.SSMSAddin.ExtCodeUtils.BaseShadow.
    /// We must explicitly state what unmanaged events are handled and how they are handled.
    /// </summary>
    public sealed class NavigationContextProviderShadow: BaseShadow<INavigationContextProvider>
    {
        // Other object shadows
        private ObjectExplorerServiceShadow _objectExplorerServiceShadow = null;
        private Action<INavigationContextProvider, NodesChangedEventArgs> _methodCurrentContextChanged;
        private Action<IExplorerHierarchy, IEnumerable<IExplorerHierarchyNode>> _methodNodesUpdate;

        /// <summary>
        /// Registers itself with the base shadow for tracking ownership and as a listener for unmanaged events
        /// </summary>
        /// <param name="inavigationContextProvider"></param>
        public NavigationContextProviderShadow(INavigationContextProvider inavigationContextProvider)
            : base(inavigationContextProvider)
        {
            // The provider's event now references this shadow and, through it, every subscriber
            // added below.
            inavigationContextProvider.CurrentContextChanged += new NodesChangedEventHandler(OnINavigationContextProvider_CurrentContextChanged);
        }

        /// <summary>
        /// Raised after the owned INavigationContextProvider reports a change of its current context.
        /// </summary>
        public event Action<INavigationContextProvider, NodesChangedEventArgs> CurrentContextChanged
        {
            add
            {
                _methodCurrentContextChanged += value;
            }
            remove
            {
                _methodCurrentContextChanged -= value;
            }
        }

        /// <summary>
        /// Event CurrentContextChanged Listener will populate the CurrentContextChanged event for the controller.
        /// </summary>
        /// <param name="sender">Owner of Event</param>
        /// <param name="nodesChangedEventArgs">Event Arguments</param>
        private void OnINavigationContextProvider_CurrentContextChanged(Object sender, NodesChangedEventArgs nodesChangedEventArgs)
        {
            INavigationContextProvider inavigationContextProvider = sender as INavigationContextProvider;

            // Nothing is raised while the base shadow holds no owned object.
            if (Owned != null)
            {
                if (!inavigationContextProvider.Equals(sender))
                {
                    throw new InvalidOperationException(
                        String.Format("Sender: '{0}' of event CurrentContextChanged is not the owned INavigationContextProvider: '{1}'", sender, inavigationContextProvider));
                }else
                {
                    // The internal hookup runs first, so hierarchy update handlers are attached
                    // before subscribers learn of the change.
                    OnCurrentContextChanged(inavigationContextProvider, nodesChangedEventArgs);
                    // Copied to a local so that a concurrent remove cannot leave the field null
                    // between the check and the call.
                    Action<INavigationContextProvider, NodesChangedEventArgs> methodCurrentContextChanged = _methodCurrentContextChanged;
                    if (methodCurrentContextChanged != null)
                    {
                        methodCurrentContextChanged(inavigationContextProvider, nodesChangedEventArgs);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the "CurrentContextChanged" event. Makes sure the object explorer
        /// shadow exists and hooks up for the update events of its explorer hierarchies.
        /// </summary>
        /// <param name="inavigationContextProvider">INavigationContextProvider object doing the notify</param>
        /// <param name="nodesChangedEventArgs">Parameters accompanying the event</param>
        [UsableFromNonMainThread("Called from the timers' thread")]
        private void OnCurrentContextChanged(INavigationContextProvider inavigationContextProvider, NodesChangedEventArgs nodesChangedEventArgs)
        {
            // Get the Architype for Shadowing the object Explorer Hierarchies
            if (_objectExplorerServiceShadow == null)
            {
                // Created on the first context change and reused after that.
                _objectExplorerServiceShadow = new ObjectExplorerServiceShadow((IObjectExplorerService) ServiceCache.ServiceProvider.GetService(typeof (IObjectExplorerService)));
            }

            IEnumerable<ExplorerHierarchyShadow> ieExplorerHierarchyShadows;
            // Update handlers are hooked only when this returns true.
            if (_objectExplorerServiceShadow.ObjectExplorerControl.SynchronizeAndGetExplorerHierarchies(out ieExplorerHierarchyShadows))
            {
                foreach (ExplorerHierarchyShadow explorerHierarchyShadow in ieExplorerHierarchyShadows)
                {
                    // Hook up for Update events
                    explorerHierarchyShadow.EndAsynchronousUpdate -= OnExplorerHierarchy_EndAsynchronousUpdate;
                    // Removing first keeps exactly one subscription per hierarchy, even though
                    // this runs on every context change.
                    explorerHierarchyShadow.EndAsynchronousUpdate += OnExplorerHierarchy_EndAsynchronousUpdate;
                }
            }
        }

        /// <summary>
        /// Forwards each hierarchy's end of update to NodesUpdate subscribers; a null node list is
        /// passed on as is.
        /// </summary>
        private void OnExplorerHierarchy_EndAsynchronousUpdate(IExplorerHierarchy explorerHierarchy, IEnumerable<IExplorerHierarchyNode> ieNodesUpdating)
        {
            if (ieNodesUpdating != null)
            {
                foreach (IExplorerHierarchyNode explorerNode in ieNodesUpdating)
                {
                    IMenuHandler menuHandler = (IMenuHandler)((IServiceProvider)explorerNode).GetService(typeof(IMenuHandler));
                }
            }

            // Propagate upwards
            if (_methodNodesUpdate != null)
            {
                _methodNodesUpdate(explorerHierarchy, ieNodesUpdating);
            }
        }

        public event Action<IExplorerHierarchy, IEnumerable<IExplorerHierarchyNode>> NodesUpdate
        {
            add
            {
                // Combine and Remove return the other operand when one side is null, so the first
                // add and the last remove need no special case.
                _methodNodesUpdate = (Action<IExplorerHierarchy, IEnumerable<IExplorerHierarchyNode>>) Delegate.Combine(_methodNodesUpdate, value);
            }
            remove
            {
                _methodNodesUpdate = (Action<IExplorerHierarchy, IEnumerable<IExplorerHierarchyNode>>) Delegate.Remove(_methodNodesUpdate, value);
            }
        }
    }
}
