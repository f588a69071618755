/*
 * Mirrors the hierarchies held in a non-public Hierarchies property of an object-explorer tree
 * control, read by reflection, as a keyed collection of ExplorerHierarchyShadow wrappers. The
 * static constructor resolves the control type and property once. Each synchronize call compares
 * the current hierarchies with the stored snapshot; on any difference it builds a new collection
 * and disposes the old wrappers. The control itself is held only weakly, through the base class,
 * and Dispose disposes the wrappers of the current collection through a disposing helper.
 */
using System;
using System.Linq;
using System.Reflection;
using Torritix.Common.LiveTime;
using Torritix.Common.Threading;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;

using System.Collections.Generic; // IDictionary, SynchronizedCollection
using System.Windows.Forms;
using Torritix.Toad.SSMSAddin.ExtCodeUtils;

namespace Torritix.Toad.SSMSAddin.ObjectExplorer
{
    public sealed class ObjectExplorerControlShadow : BaseShadow<TreeView>, IDisposable
    {
        #region Fields - constant
        /// <summary>
        /// These type and property names are resolved by reflection; the property is non-public and
        /// belongs to each instance.
        /// </summary>
        private const string TypeName_ObjectExplorerControl = @"Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer.ObjectExplorerControl";
        private const string PropertyName_Hierarchies = @"Hierarchies";
        #endregion

        #region Fields - static
        // fields
        private static Type s_typeObjectExplorerControl;
        private static PropertyInfo s_propertyInfoHierarchies;
        #endregion

        #region Fields
        // readonly fields
        private readonly IDisposingHelper<ObjectExplorerControlShadow> _idisposingHelper;
        // fields
        private SynchronizedKeyedDictionarySimple<string, ExplorerHierarchyShadow> _condicsExplorerHierarchies;
        #endregion

        #region Constructor
        static ObjectExplorerControlShadow()
        {
            // Runs once per app domain. If the assembly isn't loaded yet, the lookup throws and
            // the type fails to initialize.
            Assembly assemblyObjectExplorer = ObjectExplorerHelper.GetAssembly_ObjectExplorer();
            s_typeObjectExplorerControl = assemblyObjectExplorer.GetType(ObjectExplorerControlShadow.TypeName_ObjectExplorerControl);
            s_propertyInfoHierarchies = s_typeObjectExplorerControl.GetProperty(ObjectExplorerControlShadow.PropertyName_Hierarchies, BindingFlags.NonPublic | BindingFlags.Instance);
        }
        #endregion

        #region Constructor
        public ObjectExplorerControlShadow(System.Windows.Forms.TreeView treeView) : base(treeView)
        {
            bool bIsDisposable = true;
            // The helper receives a static callback that forwards to the instance Dispose(bool),
            // together with the flag marking this object as disposable.
            Action<ObjectExplorerControlShadow, bool> actDispose = ObjectExplorerControlShadow.Dispose;
            _idisposingHelper = DisposingHelper<ObjectExplorerControlShadow>.CreateInstance(bIsDisposable, actDispose);
        }
        #endregion

        #region Methods - state synchronization
        /// <summary>
        /// Returns a snapshot array of the current wrappers and reports whether synchronizing
        /// replaced the collection. The result is true on the first call and after any change in
        /// keys or hierarchy instances, and false when the stored collection was kept.
        /// </summary>
        public bool SynchronizeAndGetExplorerHierarchies(out IEnumerable<ExplorerHierarchyShadow> ieExplorerHierarchies)
        {
            // locals
            SynchronizedKeyedDictionarySimple<string, ExplorerHierarchyShadow> condicsExplorerHierarchies = _condicsExplorerHierarchies;
            // The stored reference is read before syncing, so a reference comparison afterwards
            // shows whether a new collection was made.
            SynchronizedKeyedDictionarySimple<string, ExplorerHierarchyShadow> condicsExplorerHierarchiesSynchronized = SynchronizeAndGetExplorerHierarchies();
            //
            //
            lock (condicsExplorerHierarchiesSynchronized.SyncRoot)
            {
                // The collection enumerates pairs keyed by the wrapper, with the name as value, so
                // kvp.Key is the wrapper here.
                ieExplorerHierarchies = condicsExplorerHierarchiesSynchronized.Select(
                    (KeyValuePair<ExplorerHierarchyShadow, string> kvp) =>
                    {
                        return kvp.Key;
                    }
                ).ToArray();
            }
            //
            //
            return (!object.ReferenceEquals(condicsExplorerHierarchiesSynchronized, condicsExplorerHierarchies));
        }

        private SynchronizedKeyedDictionarySimple<string, ExplorerHierarchyShadow> SynchronizeAndGetExplorerHierarchies()
        {
            // locals
            IDictionary<string, IExplorerHierarchy> diceExplorerHierarchisNew = (IDictionary<string, IExplorerHierarchy>)s_propertyInfoHierarchies.GetValue(this.Owned, null);
            KeyValuePair<string, ExplorerHierarchyShadow>[] kvpsExplorerHierarchisStored = null;
            KeyValuePair<string, IExplorerHierarchy>[] kvpsExplorerHierarchisNew = null;
            string[] asHierarchyKeysNew = null;
            bool bEqual;
            int nIndex;
            IEnumerable<KeyValuePair<string, ExplorerHierarchyShadow>> kvpsExplorerHierarchisChanged;
            //
            //
            if (this._condicsExplorerHierarchies != null)
            {
                // Both sides are copied to arrays, the stored side under its lock, so the
                // comparison below works on fixed snapshots.
                kvpsExplorerHierarchisNew = diceExplorerHierarchisNew.ToArray();
                lock (_condicsExplorerHierarchies.SyncRoot)
                {
                    kvpsExplorerHierarchisStored = this._condicsExplorerHierarchies.Select(
                        (KeyValuePair<ExplorerHierarchyShadow, string> kvps) =>
                        {
                            return new KeyValuePair<string, ExplorerHierarchyShadow>(kvps.Value, kvps.Key);
                        }
                    ).ToArray();
                }
            }
            //
            //
            if ((this._condicsExplorerHierarchies == null) ||
                     (kvpsExplorerHierarchisStored.Length != kvpsExplorerHierarchisNew.Length) ||
                     (!kvpsExplorerHierarchisStored.All(
                         (KeyValuePair<string, ExplorerHierarchyShadow> explorerHierarchyshadowPar) =>
                         {
                             // The keys of the new set are extracted once, lazily, when the first
                             // stored entry is checked.
                             if (asHierarchyKeysNew == null)
                             {
                                 asHierarchyKeysNew = kvpsExplorerHierarchisNew.Select(
                                     (KeyValuePair<string, IExplorerHierarchy> kvpPar) =>
                                     {
                                         return kvpPar.Key;
                                     }
                                 ).ToArray();
                             }
                             //
                             bEqual = (0 <= (nIndex = Array.IndexOf(asHierarchyKeysNew, explorerHierarchyshadowPar.Key)));
                             // A stored entry matches only if the same key exists in the new set
                             // and its wrapper still points to an equal hierarchy; a wrapper whose
                             // target was collected gives null and fails. Example: stored {a,b}
                             // and new {a,c} have equal length, but b is not found, so the set is
                             // rebuilt.
                             if (bEqual) bEqual = object.Equals(explorerHierarchyshadowPar.Value.Owned, kvpsExplorerHierarchisNew[nIndex].Value);
                             return bEqual;
                         }
                     )))
            {
                // Select is lazy: new wrappers are created when the loop below enumerates it, one
                // per current hierarchy.
                kvpsExplorerHierarchisChanged = diceExplorerHierarchisNew.Select(
                    (KeyValuePair<string, IExplorerHierarchy> keyvpPar) =>
                    {
                        return new KeyValuePair<string, ExplorerHierarchyShadow>(keyvpPar.Key, new ExplorerHierarchyShadow(keyvpPar.Value));
                    }
                );
                //
                this._condicsExplorerHierarchies = new SynchronizedKeyedDictionarySimple<string, ExplorerHierarchyShadow>();
                // The new collection is assigned to the field before it is filled; code that locks
                // its SyncRoot waits until filling ends.
                lock (_condicsExplorerHierarchies.SyncRoot)
                {
                    foreach (KeyValuePair<string, ExplorerHierarchyShadow> kvp in kvpsExplorerHierarchisChanged)
                    {
                        // Each entry is stored with the wrapper as key and the name as value, the
                        // reverse of the source dictionary.
                        this._condicsExplorerHierarchies.Add(new KeyValuePair<ExplorerHierarchyShadow, string>(kvp.Value, kvp.Key));
                    }
                }
                //
                //
                if (kvpsExplorerHierarchisStored != null) ClearExplorerHierarchies(kvpsExplorerHierarchisStored.Select(
                    (KeyValuePair<string, ExplorerHierarchyShadow> explorerHierarchyShadowPar) =>
                    {
                        // Old wrappers are disposed only after the replacement is in place, and
                        // none is reused, even for unchanged entries.
                        return explorerHierarchyShadowPar.Value;
                    }
                ));
            }
            //
            //
            return this._condicsExplorerHierarchies;
        }

        private static void ClearExplorerHierarchies(IEnumerable<ExplorerHierarchyShadow> ieExplorerHierarchies)
        {
            foreach (ExplorerHierarchyShadow explorerHierarchyShadow in ieExplorerHierarchies)
            {
                // The empty using block disposes each wrapper; a null entry would be skipped.
                using (explorerHierarchyShadow) { }
            }
        }
        #endregion

        #region Methods - public interface IDisposable
        public bool IsDisposed
        {
            get { return _idisposingHelper.IsDisposing; }
        }

        public void Dispose()
        {
            // Passes to the helper, which was given the static Dispose callback in the
            // constructor.
            _idisposingHelper.Dispose(this, true);
        }
        #endregion

        #region Methods - intransparent methods called from Dispose
        // intransparent -----> intransparent -----> intransparent -----> intransparent -----> intransparent
        private static void Dispose(ObjectExplorerControlShadow objectExplorerControlShadow, bool bNotFromFinalizer)
        {
            objectExplorerControlShadow.Dispose(bNotFromFinalizer);
        }

        private void Dispose(bool disposing)
        {
            // Wrappers are disposed only when this is called with true; the false path does
            // nothing.
            if (disposing)
            {
                // The field is read once into a local, so the same collection is copied under its
                // lock and then disposed outside it.
                SynchronizedKeyedDictionarySimple<string, ExplorerHierarchyShadow> condicsExplorerHierarchies = _condicsExplorerHierarchies;

                if (condicsExplorerHierarchies != null)
                {
                    ExplorerHierarchyShadow[] aExplorerHierarchyShadowsStored = null;
                    lock (condicsExplorerHierarchies.SyncRoot)
                    {
                        aExplorerHierarchyShadowsStored = condicsExplorerHierarchies.Select(
                            (KeyValuePair<ExplorerHierarchyShadow, string> kvp) => { return kvp.Key; }
                        ).ToArray();
                    }
                    ObjectExplorerControlShadow.ClearExplorerHierarchies(aExplorerHierarchyShadowsStored);
                }
            }
        }
        #endregion
    }
}
