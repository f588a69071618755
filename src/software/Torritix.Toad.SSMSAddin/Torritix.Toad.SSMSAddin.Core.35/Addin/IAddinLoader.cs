using System;
using Torritix.Common.DependencyInjection;
using Torritix.Common.MefExtension;
using Torritix.Toad.SSMSAddin.Enums;
using Torritix.Toad.SSMSAddin.Menus;
using EnvDTE;
using EnvDTE80;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using DTEAccessHelper = Torritix.Toad.SSMSAddin.Utils.DTEAccessHelper;

namespace Torritix.Toad.SSMSAddin.Addin
{
    public interface IAddinLoader
    {
        void InitSessionUI(DTE dte, global::EnvDTE.AddIn addInInstance, Object oApplicationParam = null);

        void LoadSessionUI();

        void UnloadSessionUI();
    }
}
