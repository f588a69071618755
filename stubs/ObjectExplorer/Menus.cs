// Stand-in for SSMS's Object Explorer menus (SQL Server Management Studio is a host program, not rebuilt):
// each node type of a server has one menu handler, whose children the host shows on a right click.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer
{
    /// <summary>
    /// The menu of a node type.
    /// </summary>
    public interface IMenuHandler
    {
    }

    /// <summary>
    /// A menu handler that add-ins add their items to.
    /// </summary>
    public class HierarchyObject : IMenuHandler
    {
        private readonly List<object> _lstChildren = new List<object>();

        /// <summary>
        /// Adds an item to the menu.
        /// </summary>
        /// <param name="sName">The item's name.</param>
        /// <param name="oChild">The item, a ToolsMenuItemBase.</param>
        public void AddChild(string sName, object oChild)
        {
            lock (_lstChildren)
            {
                _lstChildren.Add(oChild);
            }
        }

        /// <summary>
        /// Gets the items added so far.
        /// </summary>
        public object[] Children
        {
            get
            {
                lock (_lstChildren)
                {
                    return _lstChildren.ToArray();
                }
            }
        }
    }

    /// <summary>
    /// An item of a node's menu.
    /// </summary>
    public abstract class ToolsMenuItemBase
    {
        /// <summary>
        /// Gets or sets the item's text.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the node that the menu is shown for.
        /// </summary>
        public INodeInformation Parent { get; set; }

        /// <summary>
        /// Runs the item.
        /// </summary>
        protected abstract void Invoke();

        /// <summary>
        /// Copies the item.
        /// </summary>
        public abstract object Clone();
    }

    /// <summary>
    /// An item that gives its submenu as WinForms items.
    /// </summary>
    public interface IWinformsMenuHandler
    {
        /// <summary>
        /// Gets the submenu's items.
        /// </summary>
        ToolStripItem[] GetMenuItems();
    }
}
