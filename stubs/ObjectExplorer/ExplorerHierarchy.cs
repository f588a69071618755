// Stand-in for a server's hierarchy in SSMS's Object Explorer (SQL Server Management Studio is a host program, not rebuilt).
using System;
using System.Collections;
using System.Threading.Tasks;

namespace Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer
{
    /// <summary>
    /// The nodes of one connected server; expanding a node loads it asynchronously.
    /// </summary>
    public class ExplorerHierarchy : IExplorerHierarchy
    {
        #region Nested types
        /// <summary>
        /// A node being loaded.
        /// </summary>
        public class QueueItem
        {
            /// <summary>
            /// The node.
            /// </summary>
            public IExplorerHierarchyNode Node;
        }
        #endregion

        #region Fields
        private readonly ArrayList runningQueries = new ArrayList();
        #endregion

        #region Events
        /// <summary>
        /// Raised on the calling thread when a node starts loading.
        /// </summary>
        public event EventHandler BeginAsynchronousUpdate;

        /// <summary>
        /// Raised on a pool thread when the node has loaded.
        /// </summary>
        public event EventHandler EndAsynchronousUpdate;
        #endregion

        #region Methods
        /// <summary>
        /// Loads a node: it is a running query from the start to the end of the update.
        /// </summary>
        /// <param name="explorerHierarchyNode">The node.</param>
        /// <returns>The end of the update, on a pool thread.</returns>
        public Task Expand(IExplorerHierarchyNode explorerHierarchyNode)
        {
            QueueItem queueItem = new QueueItem { Node = explorerHierarchyNode };
            lock (runningQueries)
            {
                runningQueries.Add(queueItem);
            }

            EventHandler eventHandlerBegin = BeginAsynchronousUpdate;
            if (eventHandlerBegin != null)
            {
                eventHandlerBegin(this, EventArgs.Empty);
            }

            return Task.Run(() =>
            {
                EventHandler eventHandlerEnd = EndAsynchronousUpdate;
                if (eventHandlerEnd != null)
                {
                    eventHandlerEnd(this, EventArgs.Empty);
                }

                lock (runningQueries)
                {
                    runningQueries.Remove(queueItem);
                }
            });
        }
        #endregion
    }
}
