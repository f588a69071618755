/*
 * Contract for Object Explorer integration, initialized with a map from each Torritix menu kind to
 * a stream holding its XAML context menu.
 */
using System.Collections.Generic;
using System.IO;
using Torritix.Common.Exceptions;
using Torritix.Toad.SSMSAddin.Enums;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;

namespace Torritix.Toad.SSMSAddin.Addin
{
    public interface IAddinObjectExplorer
    {
        void Initialize(IDictionary<EnumTorritixMenus, Stream> idicenumXamlContextMenus);
    }


}
