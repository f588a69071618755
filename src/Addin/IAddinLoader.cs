/*
 * Contract for add-in UI setup: InitSessionUI receives the DTE automation object and the add-in
 * instance, then LoadSessionUI and UnloadSessionUI bring the session UI up and down.
 */
using System;
using Torritix.Toad.SSMSAddin.Enums;
using Torritix.Toad.SSMSAddin.Menus;
using EnvDTE;
using EnvDTE80;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;

namespace Torritix.Toad.SSMSAddin.Addin
{
    public interface IAddinLoader
    {
        void InitSessionUI(DTE dte, global::EnvDTE.AddIn addInInstance, Object oApplicationParam = null);

        void LoadSessionUI();

        void UnloadSessionUI();
    }
}
