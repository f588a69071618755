/*
 * Builds a Torritix submenu in the SSMS tools menu from a XAML context menu definition and wires
 * up its commands. The constructor keeps a private copy of the XAML stream. GetMenuItems converts
 * that copy into WinForms items through MenuConverter35 and attaches click handlers according to
 * each item's Tag. Clicks either start Toad or send a database command to it over the command
 * channel on a pool thread. Errors at each stage are shown through ExceptionNotifier on the main
 * thread instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Threading;
using Torritix.Common.Attributes;
using Torritix.Common.Communication;
using Torritix.Common.Threading;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using ExtCommandChannelManager = Torritix.Toad.Communication.ToadExtCommandChannelManager;
using Torritix.Toad.SSMSAddin.Enums;
using Torritix.Toad.SSMSAddin.Communication;
using Torritix.Toad.SSMSAddin.Notification;

namespace Torritix.Toad.SSMSAddin.Menus
{
    public class TorritixSubmenuItem : ToolsMenuItemBase, IWinformsMenuHandler
    {

        private readonly EnumTorritixMenus _enumTorritixMenus;
        private Stream _streamXamlContextMenu;

        private MenuConverter35 _menuConverter;

        public TorritixSubmenuItem(EnumTorritixMenus enumTorritixMenus, Stream streamXamlContextMenu)
        {
            _enumTorritixMenus = enumTorritixMenus;

            // Copies the whole source stream into an owned MemoryStream and rewinds both, so the
            // item does not depend on the caller's stream position or lifetime; the source must be
            // seekable and its Length must fit in an int.
            _streamXamlContextMenu = new MemoryStream((int)streamXamlContextMenu.Length);
            streamXamlContextMenu.Position = 0;
            streamXamlContextMenu.CopyTo(_streamXamlContextMenu);
            _streamXamlContextMenu.Position = 0;

            Text = _enumTorritixMenus.GetStringEn();
        }

        /// <summary>
        /// Channels the xaml file into Stream.
        /// </summary>
        /// <returns></returns>
        public static Stream PrepareXaml(EnumTorritixMenus enumTorritixMenus, string sMenusPath)
        {
            // Database selects DBContextMenu35.xaml; any other value, Server included, selects
            // ServerContextMenu35.xaml. The caller owns the open FileStream, and a missing file
            // throws.
            string sXamlFilePath = Path.Combine(sMenusPath, enumTorritixMenus == EnumTorritixMenus.Database ? "DBContextMenu35.xaml" : "ServerContextMenu35.xaml");
            FileStream fstrmXamlFile = File.Open(sXamlFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);

            return fstrmXamlFile;
        }

        protected override void Invoke()
        {
            
        }

        public override object Clone()
        {
            // The clone's constructor copies this item's MemoryStream again, so each clone gets
            // its own buffer and position.
            TorritixSubmenuItem torritixSubmenuItemClone = new TorritixSubmenuItem(_enumTorritixMenus, _streamXamlContextMenu);

            return torritixSubmenuItemClone;
        }

        public ToolStripItem[] GetMenuItems()
        {
            ToolStripItem[] toolstripitemsRes = null;

            try
            {
                // A new converter is built over the stored stream on every call.
                _menuConverter = new MenuConverter35(_streamXamlContextMenu);

                ToolStripMenuItem toolstripmenuitem = _menuConverter.Transform();

                // Declared as null first so the lambda can call itself and walk nested drop-down
                // items recursively.
                Action<ToolStripItem> actToolItemAddHanlder = null;
                actToolItemAddHanlder = toolStripItemPar =>
                    {
                        if (toolStripItemPar.Tag is EnumToadExtCommands)
                        {
                            EnumToadExtCommands enumToadExtCommands = (EnumToadExtCommands) toolStripItemPar.Tag;

                            switch (enumToadExtCommands)
                            {
                                // Items tagged None get no handler; untagged items are only
                                // recursed into.
                                case EnumToadExtCommands.None:
                                    break;
                                case EnumToadExtCommands.StartToad:
                                    toolStripItemPar.Click += delegate(object sender, EventArgs e) { ToadStarter.StartToad(); };
                                    break;
                                default:
                                    // Every other command is bound with its own enum value
                                    // captured and passed on to OnClickToadCompareCommand.
                                    toolStripItemPar.Click += delegate(object sender, EventArgs e) { OnClickToadCompareCommand(sender, enumToadExtCommands); };
                                    break;
                            }
                        }

                        ToolStripMenuItem toolStripMenuItem = toolStripItemPar as ToolStripMenuItem;
                        if (null != toolStripMenuItem)
                        {
                            foreach (ToolStripItem item in toolStripMenuItem.DropDownItems)
                            {
                                actToolItemAddHanlder(item);
                            }
                        }
                    };
                actToolItemAddHanlder(toolstripmenuitem);

                // Only the children of the root item are returned, so the root itself does not
                // appear in the host menu.
                toolstripitemsRes = toolstripmenuitem.DropDownItems.Cast<ToolStripItem>().ToArray();
            }
            catch (Exception x)
            {
                MainThreadHelper.BeginInvoke<Exception>(new Action<Exception>(ExceptionNotifier.ShowMessage), DispatcherPriority.Normal, x);
            }


            // Null is never returned: on any failure the error is shown and an empty array is
            // returned.
            if (null != toolstripitemsRes)
            {
                return toolstripitemsRes;
            }
            else
            {
                return new ToolStripItem[0];
            }
        }

        private bool StartToadCommand(EnumToadExtCommands enumToadExtCommands, String sConnectionString, String sDbName = null)
        {
            // Returns whatever RunOperation reports for the Toad instance identified by ToadAppId;
            // the operation sends StartDBCommand and yields true.
            bool bToadStarted = ExtCommandChannelManager.RunOperation(
                itoadExtCommandContractPar =>
                {
                    itoadExtCommandContractPar.StartDBCommand(enumToadExtCommands, sConnectionString, sDbName);
                    return true;
                },
                ToadStarter.ToadAppId);

            return bToadStarted;
        }

        private void OnClickToadCompareCommand(Object sender, EnumToadExtCommands enumToadExtCommand)
        {
            try
            {
                // Example: the context Server[@Name='S1']/Database[@Name='Sales'] gives the
                // Database group Sales; the Server part may not contain a closing bracket.
                Regex rexDatabaseContext = new Regex(@"^Server\[[^\]]*\]/Database\[@Name='(?<Database>[^']*)'\]$");

                // Parent must implement INodeContext; otherwise the cast throws and the outer
                // catch shows the error.
                Match matchDatabaseContext = rexDatabaseContext.Match(((INodeContext)Parent).Context);
                if (null != matchDatabaseContext)
                {
                    string sDBName = matchDatabaseContext.Groups["Database"].Value;
                    string sConnectionString = ((INodeContext)Parent).Connection.ConnectionString;

                    // The command runs on a pool thread so the UI thread is not held up, and its
                    // failures are sent back to the main thread for display.
                    ThreadPool.QueueUserWorkItem(
                         oStatePar =>
                         {
                             try
                             {
                                 StartToadCommand(enumToadExtCommand, sConnectionString, sDBName);
                             }
                             catch (Exception x)
                             {
                                 MainThreadHelper.BeginInvoke<Exception>(new Action<Exception>(ExceptionNotifier.ShowMessage), DispatcherPriority.Normal, x);
                             }
                         }
                    );
                }
            }
            catch (Exception x)
            {
                MainThreadHelper.BeginInvoke<Exception>(new Action<Exception>(ExceptionNotifier.ShowMessage), DispatcherPriority.Normal, x);
            }
        }
    }
}
