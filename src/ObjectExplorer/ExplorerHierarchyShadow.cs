/*
 * Wraps an SSMS Object Explorer hierarchy and reports, when asynchronous updates end, which nodes
 * were being refreshed. The nodes are read through reflection from the hierarchy's private
 * runningQueries queue and from each queue item's Node field. Each begin-update event raises a
 * nesting count and appends the currently running nodes to a shared sequence using lock-free
 * compare-and-swap loops. Each end-update event lowers the count, clears the sequence when the
 * outermost update finishes, and raises EndAsynchronousUpdate with the nodes gathered. Dispose
 * detaches both event handlers from the hierarchy.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Threading;
using Torritix.Common;
using Torritix.Common.LiveTime;
using Torritix.Toad.SSMSAddin.ExtCodeUtils;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using Torritix.Common.Attributes;

namespace Torritix.Toad.SSMSAddin.ObjectExplorer
{
    public sealed class ExplorerHierarchyShadow : BaseShadow<IExplorerHierarchy>, IDisposable
    {
        /// <summary>
        /// Full internal type and member names in the Object Explorer assembly, looked up by
        /// reflection; if a name changes in that assembly, the lookup breaks.
        /// </summary>
        private const String TypeName_ExplorerHierarchy = "Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer.ExplorerHierarchy";
        private const String FieldName_runningQueries    = "runningQueries";

        private const String TypeName_QueueItem = "Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer.ExplorerHierarchy+QueueItem";
        private const String FieldName_Node     = "Node";

        private static Type _s_typeExplorerHierarchy;
        private static FieldInfo _s_fieldInfo_runningQueries;
        private static Type _s_typeQueueItem;
        private static FieldInfo _s_fieldInfo_Node;

        /// <summary>
        /// Resolves the reflected types and fields once for all instances; if a type name is not
        /// found, GetType returns null and the type initializer fails on the next GetField call.
        /// </summary>
        static ExplorerHierarchyShadow()
        {
            Assembly assemblyObjectExplorer = ObjectExplorerHelper.GetAssembly_ObjectExplorer();
                
            _s_typeExplorerHierarchy = assemblyObjectExplorer.GetType(TypeName_ExplorerHierarchy);
            _s_fieldInfo_runningQueries = _s_typeExplorerHierarchy.GetField(FieldName_runningQueries, BindingFlags.NonPublic | BindingFlags.Instance);

            _s_typeQueueItem = assemblyObjectExplorer.GetType(TypeName_QueueItem);
            _s_fieldInfo_Node = _s_typeQueueItem.GetField(FieldName_Node, BindingFlags.Public | BindingFlags.Instance);
        }

        /// <summary>
        /// Raised after each end-update with the hierarchy and the nodes collected so far, which
        /// may be null.
        /// </summary>
        public event Action<IExplorerHierarchy, IEnumerable<IExplorerHierarchyNode>> EndAsynchronousUpdate;


        public ExplorerHierarchyShadow(IExplorerHierarchy iexplorerHierarchy)
                            : base(iexplorerHierarchy)
        {
            Boolean bDisposable;
            Action<ExplorerHierarchyShadow, Boolean> actDispose;

            bDisposable = true;
            actDispose = Dispose;
            // The helper receives the static Dispose overload, which forwards to Dispose(Boolean)
            // on the given instance.
            _idisposingHelper = DisposingHelper<ExplorerHierarchyShadow>.CreateInstance(bDisposable, actDispose);

            // These subscriptions are removed in Dispose(Boolean); until then the hierarchy keeps
            // this shadow reachable through its event handlers.
            iexplorerHierarchy.BeginAsynchronousUpdate += OnIExplorerHierarchy_BeginAsynchronousUpdate;
            iexplorerHierarchy.EndAsynchronousUpdate   += OnIExplorerHierarchy_EndAsynchronousUpdate;
        }


        [ThreadSafe("ATTENTION! Sets and resets internal lock over field 'ExporerHierarchy.runningQueries'")]
        private IEnumerable<IExplorerHierarchyNode> RunningQueries
        {
            // Returns null when there is no owned hierarchy or no queries are running; otherwise
            // it returns an array snapshot taken under the lock, so callers can enumerate it after
            // the lock is released.
            get
            {
                IEnumerable<IExplorerHierarchyNode> ieNodeRes;

                IExplorerHierarchy explorerHierarchy = Owned;

                ieNodeRes = null;
                if (null != explorerHierarchy)
                {
                    Boolean bLockTaken = false;
                    ArrayList arlstrunningQueueitems = null;
                    try
                    {
                        // Locks on the ArrayList instance itself, so any other code that locks the
                        // same list waits until the snapshot has been copied.
                        Monitor.Enter(arlstrunningQueueitems = (ArrayList)_s_fieldInfo_runningQueries.GetValue(explorerHierarchy));  // ATTENTION! Internal lock over field 'ExporerHierarchy.runningQueries'
                            bLockTaken = true;

                        if (0 < arlstrunningQueueitems.Count)
                        {
                            ieNodeRes = arlstrunningQueueitems.Cast<Object>()
                                                              .Select(oQueueItem => (IExplorerHierarchyNode)_s_fieldInfo_Node.GetValue(oQueueItem))
                                                              .ToArray();
                        }
                    }
                    finally
                    {
                        if (bLockTaken)
                        {
                            Monitor.Exit(arlstrunningQueueitems); // ATTENTION! Internal lock over field 'ExporerHierarchy.runningQueries'
                        }
                        arlstrunningQueueitems = null;
                    }
                }

                return ieNodeRes;
            }
        }



        [UsableFromMainThreadOnly("Other calls are unkonwn excluding one in the main UI thread")]
        private void OnIExplorerHierarchy_BeginAsynchronousUpdate(Object sender, EventArgs eventArgs)
        {
            IncrementUpdatesCounter();
            // CompareExchange with null as both value and comparand reads the field atomically
            // without changing it.
            IEnumerable<IExplorerHierarchyNode> ieNodesExplorerHierarchyUpdating = Interlocked.CompareExchange(ref _ieNodesUpdating, null, null);


            IEnumerable<IExplorerHierarchyNode> ieNodesNew;
            IEnumerable<IExplorerHierarchyNode> ieNodesUpdating;
            // Lock-free append: builds the previous sequence followed by the current running nodes
            // and installs it only if the field still holds what was read; otherwise it retries
            // with the newer value. Example: the field holds [A] and the running queries are [B];
            // the install stores A then B unless another thread changed the field first.
            do
            {
                ieNodesNew = ieNodesExplorerHierarchyUpdating;
                ieNodesUpdating = this.RunningQueries;
                if (null != ieNodesNew)
                {
                    // Concat is lazy, so the stored sequence chains earlier sequences and
                    // running-node arrays rather than copying them.
                    ieNodesUpdating = ieNodesNew.Concat(ieNodesUpdating ?? Enumerable.Empty<IExplorerHierarchyNode>());
                }

                ieNodesExplorerHierarchyUpdating = Interlocked.CompareExchange(ref _ieNodesUpdating, ieNodesUpdating, ieNodesNew);
            }
            while (!Object.Equals(ieNodesExplorerHierarchyUpdating, ieNodesNew));
        }

        [UsableFromNonMainThread("Called from a pool thread")]
        private void OnIExplorerHierarchy_EndAsynchronousUpdate(Object sender, EventArgs eventArgs)
        {
            // True when this end matches the outermost begin, that is, when the counter reached
            // zero or was clamped there.
            Boolean bEndRunningQueries = 0 >= DecrementUpdatesCounter();

            IEnumerable<IExplorerHierarchyNode> ieNodesCurrentlyUpdated = Interlocked.CompareExchange(ref _ieNodesUpdating, null, null);
            // Atomically swaps the shared sequence to null, retrying until the swap sees the
            // current value; the value swapped out is what subscribers receive.
            if (bEndRunningQueries)
            {
                IEnumerable<IExplorerHierarchyNode> ieNodesOldExplorerHierarchyUpdating;
                IEnumerable<IExplorerHierarchyNode> ieNodesNewAfterSwitchingToNull;
                do
                {
                    ieNodesOldExplorerHierarchyUpdating = ieNodesCurrentlyUpdated;
                    ieNodesNewAfterSwitchingToNull = Interlocked.CompareExchange(ref _ieNodesUpdating, null, ieNodesOldExplorerHierarchyUpdating);
                    ieNodesCurrentlyUpdated = ieNodesNewAfterSwitchingToNull;
                }
                while (!Object.Equals(ieNodesNewAfterSwitchingToNull, ieNodesOldExplorerHierarchyUpdating));
            }


            if (null != ieNodesCurrentlyUpdated)
            {
                foreach (IExplorerHierarchyNode explorerHierarchyNodeRes in ieNodesCurrentlyUpdated)
                {
                }
            }

            IExplorerHierarchy explorerHierarchy = sender as IExplorerHierarchy;

            if (null != Owned)
            {
                if (!explorerHierarchy.Equals(sender))
                {
                    throw new InvalidOperationException(String.Format("Sender: '{0}' of event EndAsynchronousUpdate is not the owned IExplorerHierarchy: '{1}'", sender, explorerHierarchy));
                }

                // Copying the delegate to a local keeps a concurrent unsubscribe from nulling it
                // between the check and the call.
                Action<IExplorerHierarchy, IEnumerable<IExplorerHierarchyNode>> actEndAsynchronousUpdate = EndAsynchronousUpdate;
                if (null != actEndAsynchronousUpdate)
                {
                    actEndAsynchronousUpdate(explorerHierarchy, ieNodesCurrentlyUpdated);
                }
            }
        }

        private int IncrementUpdatesCounter()
        {
            int rCount = Interlocked.Increment(ref _nAsynchronousUpdateCounter);

            return rCount;
        }

        /// <summary>
        /// Never leaves the counter negative: an end without a matching begin is undone by a
        /// compare-and-swap back up. Example: the counter is 0, the decrement yields -1, the swap
        /// restores 0, and 0 is returned.
        /// </summary>
        private int DecrementUpdatesCounter()
        {
            int rCount = Interlocked.Decrement(ref _nAsynchronousUpdateCounter);
            if (0 > rCount)
            {
                int rPrevCount;
                while((rPrevCount = Interlocked.CompareExchange(ref _nAsynchronousUpdateCounter, rCount + 1, rCount)) != rCount)
                {
                    rCount = rPrevCount;
                }
                rCount++;
            }

            return rCount;
        }


        private readonly IDisposingHelper<ExplorerHierarchyShadow> _idisposingHelper;
        /// <summary>
        /// Nesting depth of begin-update events still waiting for their end;
        /// DecrementUpdatesCounter keeps it from going negative.
        /// </summary>
        private Int32 _nAsynchronousUpdateCounter;
        /// <summary>
        /// Nodes gathered since the outermost begin; it is accessed only through Interlocked, so
        /// pool threads and the UI thread can share it.
        /// </summary>
        private IEnumerable<IExplorerHierarchyNode> _ieNodesUpdating;

        public Boolean IsDisposed
        {
            get { return _idisposingHelper.IsDisposing; }
        }

        public void Dispose()
        {
            _idisposingHelper.Dispose(this, true);
        }
        private static void Dispose(ExplorerHierarchyShadow explorerHierarchyShadow, Boolean bNotFromFinalizer)
        {
            explorerHierarchyShadow.Dispose(bNotFromFinalizer);
        }

        /// <summary>
        /// Detaches the handlers only on explicit disposal, and only while the owned hierarchy is
        /// still available.
        /// </summary>
        private void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                IExplorerHierarchy explorerHierarchy = Owned;
                if (null != explorerHierarchy)
                {
                    explorerHierarchy.BeginAsynchronousUpdate -= OnIExplorerHierarchy_BeginAsynchronousUpdate;
                    explorerHierarchy.EndAsynchronousUpdate   -= OnIExplorerHierarchy_EndAsynchronousUpdate;
                }
            }
        }
    }
}
