using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using EnvDTE;
using Extensibility;
using Torritix.Common.Map;
using Torritix.Common.Threading;
using Torritix.Toad.SSMSAddin.Addin;
using Torritix.Toad.SSMSAddin.Communication;
using Torritix.Toad.SSMSAddin.Config;
using Torritix.Toad.SSMSAddin.Enums;
using Torritix.Toad.SSMSAddin.LiveTime;
using Torritix.Toad.SSMSAddin.Menus;
using Torritix.Toad.SSMSAddin.Notification;

namespace Torritix.Toad.SSMSAddin
{
    /// <summary>
    /// The add-in as SSMS loads it: sets the Tools menu command and the Object Explorer submenus going.
    /// </summary>
    public class Connect : IDTExtensibility2, IDTCommandTarget
    {
        #region Fields
        private AddinLoader35 _addinLoader35;
        private string _sCommandNameLaunchToad;
        #endregion

        #region Constructor
        /// <summary>
        /// A static constructor runs once, before the first instance is made, so the resolver is
        /// attached before OnConnection; a second attach would throw.
        /// </summary>
        static Connect()
        {
            SSMSAddinCoreAssemblyLoader.AttachToDomain_AssemblyResolve();
        }
        #endregion

        #region Methods - IDTExtensibility2
        /// <summary>
        /// Called by SSMS on its UI thread when it loads the add-in.
        /// </summary>
        /// <param name="oApplication">The host's DTE.</param>
        /// <param name="connectMode">How the add-in is loaded.</param>
        /// <param name="oAddInInst">The host's AddIn object of this add-in.</param>
        /// <param name="arrCustom">Unused.</param>
        public void OnConnection(object oApplication, ext_ConnectMode connectMode, object oAddInInst, ref Array arrCustom)
        {
            try
            {
                // Must run first, on the UI thread, because later handlers post their errors to
                // the main thread.
                MainThreadHelper.InitializeInMainThread();

                string sAddinAssemblyPath = Assembly.GetExecutingAssembly().Location;
                AddinEnvironment.AddinInstallPath = Path.GetDirectoryName(sAddinAssemblyPath);
                // Reads the .config beside the add-in assembly; if the section is missing, the
                // next line throws and the catch reports it.
                SSMSAddinConfigurationSection ssmsAddinConfigurationSection = SSMSAddinConfigurationSection.Load(sAddinAssemblyPath);
                ToadStarter.ToadAppId = new ToadAppId(ssmsAddinConfigurationSection.ToadEdition, ssmsAddinConfigurationSection.ToadShortVersion);

                DTE dte = (DTE)oApplication;
                AddIn addIn = (AddIn)oAddInInst;
                // QueryStatus and Exec compare incoming command names against this
                // ProgID-qualified name.
                _sCommandNameLaunchToad = addIn.ProgID + "." + AddinLoader35.CommandName_LaunchToad;
                _addinLoader35 = new AddinLoader35();
                _addinLoader35.InitSessionUI(dte, addIn);
                _addinLoader35.LoadSessionUI();

                // A DTE version starting with "11." selects SSMS2012; any other version selects
                // SSMS2008.
                EnumSSMSAddinEdition enumSSMSAddinEdition
                    = dte.Version.StartsWith("11.") ? EnumSSMSAddinEdition.SSMS2012 : EnumSSMSAddinEdition.SSMS2008;
                // The instance is not stored; it stays reachable through the event handlers it
                // registers on the shadow.
                new AddinObjectExplorer35(enumSSMSAddinEdition).Initialize(new Dictionary<EnumTorritixMenus, Stream>
                {
                    { EnumTorritixMenus.Server, TorritixSubmenuItem.PrepareXaml(EnumTorritixMenus.Server, AddinEnvironment.AddinMenusPath) },
                    { EnumTorritixMenus.Database, TorritixSubmenuItem.PrepareXaml(EnumTorritixMenus.Database, AddinEnvironment.AddinMenusPath) }
                });
            }
            catch (Exception exception)
            {
                // This already runs on the UI thread, so the message is shown directly.
                ExceptionNotifier.ShowMessage(exception);
            }
        }

        /// <summary>
        /// Called by SSMS when it unloads the add-in: removes the Tools menu command.
        /// </summary>
        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array arrCustom)
        {
            _addinLoader35.UnloadSessionUI();
        }

        /// <summary>
        /// Not used.
        /// </summary>
        public void OnAddInsUpdate(ref Array arrCustom)
        {
        }

        /// <summary>
        /// Not used.
        /// </summary>
        public void OnStartupComplete(ref Array arrCustom)
        {
        }

        /// <summary>
        /// Not used.
        /// </summary>
        public void OnBeginShutdown(ref Array arrCustom)
        {
        }
        #endregion

        #region Methods - IDTCommandTarget
        /// <summary>
        /// Tells SSMS that the Launch Toad command is supported and enabled.
        /// </summary>
        public void QueryStatus(string sCmdName, vsCommandStatusTextWanted neededText, ref vsCommandStatus statusOption, ref object oCommandText)
        {
            if (sCmdName == _sCommandNameLaunchToad)
            {
                statusOption = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
            }
        }

        /// <summary>
        /// Runs the Launch Toad command: starts Toad.
        /// </summary>
        public void Exec(string sCmdName, vsCommandExecOption executeOption, ref object oVariantIn, ref object oVariantOut, ref bool bHandled)
        {
            // Stays false for other commands, so SSMS handles them itself.
            bHandled = false;
            if (sCmdName == _sCommandNameLaunchToad)
            {
                ToadStarter.StartToad();
                bHandled = true;
            }
        }
        #endregion
    }
}
