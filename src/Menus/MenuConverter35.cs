/*
 * Converts a XAML menu definition into a Windows Forms drop-down menu tree. Transform loads the
 * XAML from a private in-memory copy of the source stream and takes the loaded element's
 * ContextMenu items. It then walks those items recursively, turning separators into
 * ToolStripSeparators and every other entry into a ToolStripMenuItem with its enabled state, text
 * and nested items. The converter owns the source stream and disposes it in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using FEControl = System.Windows.Controls.Control;
using FrameworkElement = System.Windows.FrameworkElement;

namespace Torritix.Toad.SSMSAddin.Menus
{
    using WFToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
    using WFToolStripSeparator = System.Windows.Forms.ToolStripSeparator;
    using WFToolStripItem = System.Windows.Forms.ToolStripItem;

    internal class MenuConverter35 : IDisposable
    {
        #region Fields
        Stream _streamXaml;
        WFToolStripMenuItem _toolStrinpMenuItemRoot;
        /// <summary>
        /// Guards the shared stream's position while it is rewound and copied, so concurrent
        /// Transform calls don't interleave reads.
        /// </summary>
        object _ostreamXaml_SyncRoot = new object();
        Dictionary<System.Windows.FrameworkElement, WFToolStripItem> _dicfeToolStripItems = new Dictionary<System.Windows.FrameworkElement, WFToolStripItem>(8);
        #endregion

        #region Constructor
        public MenuConverter35(Stream streamXaml)
        {
            _streamXaml = streamXaml;
        }
        #endregion

        #region Methods - intransparent methods
        public WFToolStripMenuItem Transform()
        {
            FrameworkElement feMenuOwner;

            return Transform(out feMenuOwner);
        }

        internal WFToolStripMenuItem Transform(out FrameworkElement feMenuOwner)
        {
            _toolStrinpMenuItemRoot = null;
            _dicfeToolStripItems.Clear();

            Stream streamProtect = null;
            try
            {
                lock (_ostreamXaml_SyncRoot)
                {
                    // XamlReader reads a private copy of the data. Rewinding to 0 first lets the
                    // same source be transformed again and again.
                    streamProtect = new MemoryStream((int)_streamXaml.Length);
                    _streamXaml.Position = 0;
                    _streamXaml.CopyTo(streamProtect);
                    streamProtect.Position = 0;
                }
                // The XAML root must be a FrameworkElement with a ContextMenu; otherwise the cast
                // or the ContextMenu access below throws.
                feMenuOwner = (FrameworkElement)XamlReader.Load(streamProtect);
            }
            finally
            {
                if (streamProtect != null)
                {
                    streamProtect.Dispose();
                }
            }

            _toolStrinpMenuItemRoot = new WFToolStripMenuItem();
            // The returned root item only serves as a container; its drop-down holds the converted
            // top-level items.
            _toolStrinpMenuItemRoot.DropDownItems.AddRange(Transform(feMenuOwner.ContextMenu.Items));

            return _toolStrinpMenuItemRoot;
        }
        #endregion

        #region Methods - intransparent methods called from Transform
        // intransparent - intransparent - intransparent - intransparent - intransparent - intransparent - intransparent - intransparent
        WFToolStripItem[] Transform(ItemCollection itemCollection)
        {
            // Each input item yields one output item at the same index, so the array length equals
            // the collection count.
            WFToolStripItem[] tsiTransformed = new WFToolStripItem[itemCollection.Count];
            int nIndex = 0;

            foreach (FEControl feControl in itemCollection)
            {
                WFToolStripItem tsiConverted;

                if (feControl is Separator)
                {
                    tsiConverted = new WFToolStripSeparator();
                }
                else
                {
                    tsiConverted = new WFToolStripMenuItem();
                    tsiConverted.Enabled = feControl.IsEnabled;
                    // Items tagged with a command id take their text from that command value and
                    // keep the value in Tag; untagged items use their Header, which must be a
                    // string.
                    Torritix.Common.Communication.EnumToadExtCommands enumToadExtCommand = ToadCommandMenuItem.GetCommandId(feControl);
                    
                    if (enumToadExtCommand == Torritix.Common.Communication.EnumToadExtCommands.None)
                    {
                        tsiConverted.Text = (string)((System.Windows.Controls.MenuItem)feControl).Header;
                    }
                    else
                    {
                        tsiConverted.Text = Torritix.Common.Attributes.AttributeUtils.GetStringEn(enumToadExtCommand);
                        tsiConverted.Tag = enumToadExtCommand;
                    }

                    // Recurses into the item's own children; every non-separator entry must be an
                    // ItemsControl for this cast to succeed.
                    WFToolStripItem[] wfsaSubItems = Transform(((System.Windows.Controls.ItemsControl)feControl).Items);
                    ((WFToolStripMenuItem)tsiConverted).DropDownItems.AddRange(wfsaSubItems);
                }

                tsiTransformed[nIndex++] = tsiConverted;
            }

            return tsiTransformed;
        }
        #endregion

        #region Implementation of IDisposable
        public void Dispose()
        {
            // The using statement disposes the stream at block end while the field is set to null,
            // so a second Dispose finds null and using skips it.
            using (_streamXaml)
            {
                _streamXaml = null;
            }
        }
        #endregion
    }
}
