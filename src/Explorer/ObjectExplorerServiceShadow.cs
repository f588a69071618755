/*
 * Wraps an IObjectExplorerService and exposes its non-public Tree property, read by reflection, as
 * a cached ObjectExplorerControlShadow around the TreeView. The static constructor resolves the
 * property once for all instances, and the getter reads it from the wrapped service on first use.
 */
using System.Windows.Forms;
using System.Security.Principal;
using System.Reflection;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using Microsoft.SqlServer.Management.SqlStudio.Explorer;
using Torritix.Common.Threading;
using Torritix.Toad.SSMSAddin.ObjectExplorer;
using Torritix.Toad.SSMSAddin.ExtCodeUtils;

namespace Torritix.Toad.SSMSAddin.Explorer
{
  internal sealed class ObjectExplorerServiceShadow : BaseShadow<IObjectExplorerService>
  {
    /// <summary>
    /// GetProperty returns null if no such non-public instance property exists, in which case the
    /// first ObjectExplorerControl access throws.
    /// </summary>
    static ObjectExplorerServiceShadow()
    {
      s_propertyInfoTree
        = typeof(ObjectExplorerService)
          .GetProperty(PropertyName_Tree, BindingFlags.NonPublic | BindingFlags.Instance);
    }

    public ObjectExplorerServiceShadow(IObjectExplorerService iobjectExplorerService)
      : base(iobjectExplorerService)
    {
    }

    public ObjectExplorerControlShadow ObjectExplorerControl
    {
      get
      {
        // Created on first access and reused afterwards; the wrapped service must be an
        // ObjectExplorerService for the reflected getter to apply.
        if (_objectExplorerControlShadow == null)
        {
          _objectExplorerControlShadow
            = new ObjectExplorerControlShadow(
              (TreeView)s_propertyInfoTree.GetValue(Owned, null)
            );
        }

        return _objectExplorerControlShadow;
      }
    }

    private const string PropertyName_Tree = "Tree";
    private static PropertyInfo s_propertyInfoTree;

    private ObjectExplorerControlShadow _objectExplorerControlShadow;
  }
}
