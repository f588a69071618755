// Stand-in for SSMS's DTE automation objects (SQL Server Management Studio is a host program, not rebuilt):
// only the members that the add-in calls, handed out through DteProxy as EnvDTE's and CommandBars' interfaces.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ssms
{
    /// <summary>
    /// SSMS's AddIn object of the add-in it loads.
    /// </summary>
    public class SsmsAddIn
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ssmsDte">The host's DTE.</param>
        public SsmsAddIn(SsmsDte ssmsDte)
        {
            DTE = ssmsDte;
        }

        /// <summary>
        /// Gets the add-in's ProgID, the prefix of its commands' names.
        /// </summary>
        public string ProgID
        {
            get { return "Torritix.Toad.SSMSAddin.Connect"; }
        }

        /// <summary>
        /// Gets the host's DTE.
        /// </summary>
        public SsmsDte DTE { get; private set; }
    }

    /// <summary>
    /// SSMS's DTE: its commands and command bars.
    /// </summary>
    public class SsmsDte
    {
        /// <summary>
        /// Gets the named commands.
        /// </summary>
        public SsmsCommands Commands { get; } = new SsmsCommands();

        /// <summary>
        /// Gets the command bars.
        /// </summary>
        public SsmsCommandBars CommandBars { get; } = new SsmsCommandBars();

        /// <summary>
        /// Gets the host's version: SSMS 2012.
        /// </summary>
        public string Version
        {
            get { return "11.0"; }
        }
    }

    /// <summary>
    /// The named commands.
    /// </summary>
    public class SsmsCommands
    {
        private readonly List<SsmsCommand> _lstCommands = new List<SsmsCommand>();

        /// <summary>
        /// Gets a command by its full name.
        /// </summary>
        /// <exception cref="ArgumentException">There is no such command.</exception>
        public SsmsCommand Item(object oIndex, int nId)
        {
            SsmsCommand ssmsCommand = _lstCommands.FirstOrDefault(ssmsCommandPar => ssmsCommandPar.Name == (string)oIndex);
            if (ssmsCommand == null)
            {
                throw new ArgumentException("There is no command " + oIndex);
            }

            return ssmsCommand;
        }

        /// <summary>
        /// Creates the command ProgID.Name of an add-in.
        /// </summary>
        public SsmsCommand AddNamedCommand(SsmsAddIn ssmsAddIn, string sName, string sButtonText, string sTooltip,
            bool bMSOButton, int nBitmap, ref object[] aoContextUIGUIDs, int nDisabledFlags)
        {
            SsmsCommand ssmsCommand = new SsmsCommand(ssmsAddIn.ProgID + "." + sName);
            _lstCommands.Add(ssmsCommand);

            return ssmsCommand;
        }
    }

    /// <summary>
    /// A named command.
    /// </summary>
    public class SsmsCommand
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sName">The command's full name.</param>
        public SsmsCommand(string sName)
        {
            Name = sName;
        }

        /// <summary>
        /// Gets the command's full name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Puts a control of the command on a command bar.
        /// </summary>
        /// <param name="ssmsCommandBar">The command bar.</param>
        /// <param name="nPosition">The 1-based position of the control.</param>
        /// <returns>The control.</returns>
        public SsmsCommandBarControl AddControl(SsmsCommandBar ssmsCommandBar, int nPosition)
        {
            SsmsCommandBarControl ssmsCommandBarControl = new SsmsCommandBarControl(ssmsCommandBar.Controls, Name, this);
            ssmsCommandBar.Controls.Items.Insert(nPosition - 1, ssmsCommandBarControl);

            return ssmsCommandBarControl;
        }
    }

    /// <summary>
    /// The command bars: SSMS's Tools menu among them.
    /// </summary>
    public class SsmsCommandBars
    {
        /// <summary>
        /// Gets the Tools menu, with some of SSMS's own entries.
        /// </summary>
        public SsmsCommandBar Tools { get; } = new SsmsCommandBar(
            "SQL Server Profiler", "Database Engine Tuning Advisor", "Code Snippets Manager...", "External Tools...", "Options...");

        /// <summary>
        /// Gets a command bar by its name.
        /// </summary>
        public SsmsCommandBar this[object oName]
        {
            get { return (string)oName == "Tools" ? Tools : throw new ArgumentException("There is no command bar " + oName); }
        }
    }

    /// <summary>
    /// A command bar.
    /// </summary>
    public class SsmsCommandBar
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="asCaptions">The captions of the host's own controls.</param>
        public SsmsCommandBar(params string[] asCaptions)
        {
            Controls = new SsmsCommandBarControls();
            Controls.Items.AddRange(asCaptions.Select(sCaptionPar => new SsmsCommandBarControl(Controls, sCaptionPar, null)));
        }

        /// <summary>
        /// Gets the controls.
        /// </summary>
        public SsmsCommandBarControls Controls { get; private set; }
    }

    /// <summary>
    /// The controls of a command bar.
    /// </summary>
    public class SsmsCommandBarControls
    {
        /// <summary>
        /// Gets the controls in their order.
        /// </summary>
        public List<SsmsCommandBarControl> Items { get; } = new List<SsmsCommandBarControl>();

        /// <summary>
        /// Gets the count of controls.
        /// </summary>
        public int Count
        {
            get { return Items.Count; }
        }

        /// <summary>
        /// Gets a control by its 1-based position.
        /// </summary>
        public SsmsCommandBarControl this[object oIndex]
        {
            get { return Items[(int)oIndex - 1]; }
        }
    }

    /// <summary>
    /// A control of a command bar.
    /// </summary>
    public class SsmsCommandBarControl
    {
        private readonly SsmsCommandBarControls _ssmsCommandBarControls;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ssmsCommandBarControls">The controls of its bar.</param>
        /// <param name="sCaption">The caption.</param>
        /// <param name="ssmsCommand">The command it runs; null for the host's own.</param>
        public SsmsCommandBarControl(SsmsCommandBarControls ssmsCommandBarControls, string sCaption, SsmsCommand ssmsCommand)
        {
            _ssmsCommandBarControls = ssmsCommandBarControls;
            Caption = sCaption;
            Command = ssmsCommand;
        }

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Gets the command it runs; null for the host's own.
        /// </summary>
        public SsmsCommand Command { get; private set; }

        /// <summary>
        /// Removes the control from its bar.
        /// </summary>
        public void Delete(object oTemporary = null)
        {
            _ssmsCommandBarControls.Items.Remove(this);
        }
    }
}
