/*
 * Adds Torritix submenu items to the context menus of SSMS Object Explorer server and database
 * nodes. Initialize stores the menu XAML streams. It then finds the ContextService among the
 * Object Explorer service's container components and wraps that service's navigation context
 * provider in a shadow, whose two events drive everything else. Selecting a node whose context is
 * exactly Server[...] adds a Server submenu to that node's menu handler. Node updates raised on a
 * background thread add a Database submenu, either to a database node directly or to the databases
 * found under a databases folder. Synchronized collections record which handlers already have an
 * item, so none gets a second one, and exceptions are posted to the main thread for display.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torritix.Toad.SSMSAddin.Menus;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using Microsoft.SqlServer.Management.SqlStudio.Explorer;
using Torritix.Toad.SSMSAddin.Enums;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Torritix.Toad.SSMSAddin.Notification;
using Torritix.Common.Threading;
using Torritix.Toad.SSMSAddin.Explorer;
using Torritix.Common.Attributes;

namespace Torritix.Toad.SSMSAddin
{
  public class AddinObjectExplorer35 : Addin.IAddinObjectExplorer
  {
    private const string NavigatableURN_Server_Database = "Server/Database";
    /// <summary>
    /// Each value is an index into _anavigatableURNs_DB, so the numbers here and the order of that
    /// array must stay in step.
    /// </summary>
    private enum URNIndex_DB : int
    {
      Server_DatabasesFolder = 0,
      Server_SystemDatabasesFolder = 1,
      Server_SystemDatabases8090Folder = 2,
      Server_DatabaseSnapshotsFolder = 3
    }

    /// <summary>
    /// Folder URN paths whose children are database nodes, indexed by casting a URNIndex_DB value
    /// to int.
    /// </summary>
    private readonly string[] _anavigatableURNs_DB = new string[] {
      "Server/DatabasesFolder",
      "Server/SystemDatabasesFolder",
      "Server/SystemDatabases8090Folder",
      "Server/DatabaseSnapshotsFolder",
      };

    /// <summary>
    /// Set by Initialize and read by both event paths through the Server and Database keys; a
    /// missing key throws KeyNotFoundException, which the handlers catch and show.
    /// </summary>
    private IDictionary<EnumTorritixMenus, Stream> _idicenumContextMenus;
    private EnumSSMSAddinEdition _enumSSMSAddinEdition;

    private static readonly Regex _regexServerContext = new Regex(@"^Server\[[^\]]*\]$");
    private HierarchyObject _hierObjServerMenu;
    /// <summary>
    /// Strong references to every server menu handler that already received the Server submenu;
    /// entries are never removed, and Contains on this list is what prevents a duplicate item.
    /// </summary>
    private readonly SynchronizedCollection<HierarchyObject> _lstHierarchyObjectServerMenus;
    /// <summary>
    /// Weak references, so tracking a database menu handler does not keep it alive; dead entries
    /// are pruned each time a new handler is added.
    /// </summary>
    private readonly SynchronizedCollection<WeakReference> _lstHierarchyObjectDBMenus;
    private NavigationContextProviderShadow _navigationContextProviderShadow;

    public AddinObjectExplorer35(EnumSSMSAddinEdition enumSSMSAddinEdition)
    {
      _enumSSMSAddinEdition = enumSSMSAddinEdition;

      _lstHierarchyObjectServerMenus
        = new SynchronizedCollection<Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer.HierarchyObject>();
      _lstHierarchyObjectDBMenus = new SynchronizedCollection<WeakReference>();
    }

    /// <summary>
    /// Must run before the shadow's events can fire; the cast assumes the registered service is an
    /// ObjectExplorerService, and First throws InvalidOperationException if no ContextService
    /// component exists.
    /// </summary>
    public void Initialize(IDictionary<EnumTorritixMenus, Stream> idicenumXamlContextMenus)
    {
      _idicenumContextMenus = idicenumXamlContextMenus;

      ObjectExplorerService objectExplorerService
        = (ObjectExplorerService)ServiceCache.ServiceProvider.GetService(typeof(IObjectExplorerService));
      ContextService contextService
        = (ContextService)objectExplorerService.Container.Components.Cast<System.ComponentModel.Component>()
          .First(componentPar => componentPar is ContextService);

      INavigationContextProvider iNavigationContextProvider = contextService.ObjectExplorerContext;

      _navigationContextProviderShadow
        = new NavigationContextProviderShadow(iNavigationContextProvider);
      _navigationContextProviderShadow.CurrentContextChanged += OnNavigationContextProvider_CurrentContextChanged;
      _navigationContextProviderShadow.NodesUpdate += OnNavigationContextProviderShadow_NodesUpdate;
    }

    /// <summary>
    /// Runs on the Object Explorer's background thread, which is why the shared list is touched
    /// only under its SyncRoot and errors are posted to the main thread rather than shown here.
    /// </summary>
    [Torritix.Common.Attributes.UsableFromNonMainThread("Called by background thread of SSMS Object Exporer")]
    private void OnNavigationContextProviderShadow_NodesUpdate(
      IExplorerHierarchy iexplorerHierarchy, IEnumerable<IExplorerHierarchyNode> ieExplorerHierarchyNodesUpdate)
    {
      try
      {
        if (ieExplorerHierarchyNodesUpdate != null)
        {
          // adds the Database submenu once per database node
          Func<INodeInformation, string, bool> funcCheckAndAddDbMenuIfNeed
            = (inodeInformationPar, sURNDatabasePar) =>
            {
              // Returns true only when a menu was actually added, which lets the callers' Any
              // calls stop at the first addition; non-database URNs and handlers already tracked
              // return false.
              if (inodeInformationPar.UrnPath != sURNDatabasePar)
              {
                return false;
              }

              HierarchyObject hierarchyObjectDBMenu
                = (HierarchyObject)inodeInformationPar.GetService(typeof(IMenuHandler));

              // Compares each entry's Target with the handler, so a collected entry, whose Target
              // is null, does not match a live handler.
              Func<WeakReference, bool> funcIsSameMenu
                = wrHierarchyObjectPar => object.Equals(wrHierarchyObjectPar.Target, hierarchyObjectDBMenu);

              // The check and the add share one lock, so two concurrent updates for the same node
              // cannot both attach the submenu.
              lock (_lstHierarchyObjectDBMenus.SyncRoot)
              {
                if (_lstHierarchyObjectDBMenus.Any(funcIsSameMenu))
                {
                  return false;
                }

                var torritixSubmenuDBItem
                  = new TorritixSubmenuItem(EnumTorritixMenus.Database, _idicenumContextMenus[EnumTorritixMenus.Database]);

                hierarchyObjectDBMenu.AddChild(string.Empty, torritixSubmenuDBItem);
                _lstHierarchyObjectDBMenus.Add(new WeakReference(hierarchyObjectDBMenu));

                // drop menus of nodes which are already collected
                foreach (WeakReference wrHierachyObjectFree
                  in _lstHierarchyObjectDBMenus.Where(wrPar => !wrPar.IsAlive).ToArray())
                {
                  // ToArray snapshots the dead entries before removal, so the list is not modified
                  // while it is being enumerated.
                  _lstHierarchyObjectDBMenus.Remove(wrHierachyObjectFree);
                }

                debug_message("OnCurrentContextChanged::DB menu is added");
                return true;
              }
            };

          // looks into a DB folder and adds the Database submenu to its databases
          Func<INodeInformation, IServiceProvider, string, bool> funcCheckDBsAndAddDBMenuIfNeed
            = (inodeInformationPar, iserviceProviderPar, sURNDatabasesPar) =>
            {
              if (inodeInformationPar.UrnPath != sURNDatabasesPar)
              {
                return false;
              }

              // The folder node's INavigableItem supplies its children, and each child's Context
              // is checked against Server/Database.
              INavigableItem inavigableItemDBsFolder
                = (INavigableItem)iserviceProviderPar.GetService(typeof(INavigableItem));

              // Any returns true on the first child that receives the Database submenu, and later
              // children are not visited in that call.
              return inavigableItemDBsFolder.GetChildren(default(ItemScope))
                .ToArray()
                .Any(
                  inavigatableItemDBPar
                    => funcCheckAndAddDbMenuIfNeed(inavigatableItemDBPar.Context, NavigatableURN_Server_Database)
                );
            };

          // Each updated node is cast to IServiceProvider and its INodeInformation is fetched
          // once; ToArray lets the database pass and every folder pass reuse the same pairs.
          var aExplorerHierarchyNodesUpdate
            = ieExplorerHierarchyNodesUpdate
              .Select(
                iexplorerHierarchyNodePar
                  => new
                  {
                    ServiceProvider = (IServiceProvider)iexplorerHierarchyNodePar,
                    NodeInformation = (INodeInformation)((IServiceProvider)iexplorerHierarchyNodePar)
                      .GetService(typeof(INodeInformation))
                  }
              )
              .ToArray();

          // try to find database
          bool bMenuAdded
            = aExplorerHierarchyNodesUpdate.Any(
              vIExplorerHierarchyNodePar
                => funcCheckAndAddDbMenuIfNeed(vIExplorerHierarchyNodePar.NodeInformation, NavigatableURN_Server_Database)
            );

          // try to find DB folders
          // URN's are presented as:
          // Server/DatabasesFolder
          // Server/SystemDatabasesFolder
          // Server/SystemDatabases8090Folder
          // Server/DatabaseSnapshotsFolder
          URNIndex_DB[] aURNIndexesDBsFolder = new URNIndex_DB[] {
            URNIndex_DB.Server_DatabasesFolder,
            URNIndex_DB.Server_DatabaseSnapshotsFolder,
            URNIndex_DB.Server_SystemDatabasesFolder,
            URNIndex_DB.Server_SystemDatabases8090Folder
            };

          // Folders are tried in the order Databases, Snapshots, System, System8090, and the loop
          // stops once any pass adds a menu; for example, if a Server/Database node in this batch
          // got the submenu, no folder is inspected.
          foreach (URNIndex_DB urnIndex in aURNIndexesDBsFolder)
          {
            if (bMenuAdded)
            {
              break;
            }

            // The enum value is the array index, for example Server_DatabaseSnapshotsFolder = 3
            // maps to "Server/DatabaseSnapshotsFolder".
            string sURNDatabases = _anavigatableURNs_DB[(int)urnIndex];
            bMenuAdded
              = aExplorerHierarchyNodesUpdate.Any(
                vIExplorerHierarchyNodePar
                  => funcCheckDBsAndAddDBMenuIfNeed(
                    vIExplorerHierarchyNodePar.NodeInformation, vIExplorerHierarchyNodePar.ServiceProvider, sURNDatabases)
              );
          }
        }
      }
      catch (Exception exception)
      {
        // The exception is not rethrown, so the background thread continues, and the message box
        // is raised on the main thread at Normal priority.
        MainThreadHelper.BeginInvoke<Exception>(
          new Action<Exception>(ExceptionNotifier.ShowMessage), DispatcherPriority.Normal, exception);
      }
    }

    private void OnNavigationContextProvider_CurrentContextChanged(
      object sender, NodesChangedEventArgs args
    )
    {
      this.debug_message(String.Format("OnNavigationContextProvider_CurrentContextChanged::"));
      try
      {
        // Relies on the event sender being the navigation context provider; a null current context
        // is ignored.
        INavigationContextProvider iNavigationContextProvider = (INavigationContextProvider)sender;

        INavigationContext iNavigationContext = iNavigationContextProvider.CurrentContext;
        if (iNavigationContext != null)
        {
          string sNavigationContext = iNavigationContext.Context;

          this.debug_message(String.Format("OnNavigationContextProvider_CurrentContextChanged::Selected Node {0}", sNavigationContext));

          INodeInformation inodeInformation
            = (INodeInformation)iNavigationContext.GetService(typeof(INodeInformation));

          this.debug_message(String.Format("OnNavigationContextProvider_CurrentContextChanged::INodeInformation '{0}'", inodeInformation));

          OnCurrentContextChanged(inodeInformation, sNavigationContext);
        }
      }
      catch (Exception exception)
      {
        MainThreadHelper.BeginInvoke<Exception>(
          new Action<Exception>(ExceptionNotifier.ShowMessage), DispatcherPriority.Normal, exception);
      }
    }

    /// <summary>
    /// Acts only on server contexts; any other selected node passes through without effect.
    /// </summary>
    private void OnCurrentContextChanged(INodeInformation inodeInformation, string sNavigationContext
    )
    {
      this.debug_message(String.Format("OnCurrentContextChanged::Selected Node {0}", sNavigationContext));

      try
      {
        string sContext = inodeInformation.Context;

        if (_regexServerContext.IsMatch(sContext))
        {
          // The field is overwritten with the handler of the latest selected server node before
          // the duplicate check.
          _hierObjServerMenu = (HierarchyObject)inodeInformation
            .GetService(typeof(IMenuHandler));

          // only one object is stored because _lstHierarchyObjectServerMenus.Contains(_hierObjServerMenu) must help
          if (!_lstHierarchyObjectServerMenus.Contains(_hierObjServerMenu))
          {
            // The unlocked Contains is a fast path; it is repeated under the lock because another
            // thread may add the same handler between the check and the lock.
            lock (_lstHierarchyObjectServerMenus.SyncRoot)
            {
              if (!_lstHierarchyObjectServerMenus.Contains(_hierObjServerMenu))
              {
                // for each server context we need a separate instance fo TorritixSubmenuItem
                var torritixSubmenuServerItem
                    = new TorritixSubmenuItem(EnumTorritixMenus.Server, _idicenumContextMenus[EnumTorritixMenus.Server]);

                _hierObjServerMenu.AddChild(string.Empty, torritixSubmenuServerItem);
                _lstHierarchyObjectServerMenus.Add(_hierObjServerMenu);

                this.debug_message("OnCurrentContextChanged::Server menu is added");
              }
            }
          }

          return;
        }
      }
      catch (Exception exception)
      {
        MainThreadHelper.BeginInvoke<Exception>(
          new Action<Exception>(ExceptionNotifier.ShowMessage), DispatcherPriority.Normal, exception);
      }
    }

    /// <summary>
    /// The body is empty, so every debug call above has no effect, though the String.Format
    /// arguments are still evaluated.
    /// </summary>
    private void debug_message(string debug_string)
    {
    }
  }
}
