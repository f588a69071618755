/*
 * Adds a named launch command to the host's Tools command bar through EnvDTE automation, and
 * removes its control again later. InitSessionUI must run first, because it stores the DTE and
 * add-in instance that LoadSessionUI reads. LoadSessionUI reuses an existing command of the same
 * name or creates one, then inserts a control at a computed position. UnloadSessionUI deletes only
 * that control and leaves the command registered.
 */
using System;
using Torritix.Toad.SSMSAddin.Addin;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;

namespace Torritix.Toad.SSMSAddin
{
    public class AddinLoader35 : IAddinLoader
    {
        public const string CommandName_LaunchToad = "LaunchToad35";

        EnvDTE.DTE _dte;
        EnvDTE.AddIn _addInInstance;
        CommandBarControl _commandBarControl;

        public void InitSessionUI(EnvDTE.DTE dte, EnvDTE.AddIn addInInstance, object oApplicationParamUnused = null)
        {
            _dte = dte;
            _addInInstance = addInInstance;

            EnvDTE80.DTE2 dte2 = (EnvDTE80.DTE2)_addInInstance.DTE;
            EnvDTE80.Commands2 commands = (EnvDTE80.Commands2)dte2.Commands;
        }                    
 
        public void LoadSessionUI()
        {
            Command command = null;
            // Named commands are looked up by the add-in ProgID joined to the short name with a
            // dot.
            string commandName = _addInInstance.ProgID + "." + AddinLoader35.CommandName_LaunchToad;

            try
            {
                // Item throws when no such command exists; the catch leaves command null, so it is
                // created below.
                command = _dte.Commands.Item(commandName, -1);
            }
            catch (Exception)
            {
                // ignore exception, create command
            }

            if (command == null)
            {
                // The status flags mark the new command as supported and enabled from the start.
                object[] contextGUIDS = new object[]     { };

                // Command.AddNamedCommand adds a command to the Commands collection.
                command = _dte.Commands.AddNamedCommand(_addInInstance, AddinLoader35.CommandName_LaunchToad, "Launch Toad", "Launch Toad process", true, 0, ref contextGUIDS,
                        (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled);
            }

            string commandBarName = "Tools";
            CommandBars commandBars = (CommandBars)_dte.CommandBars;
            CommandBar commnadBar = commandBars[commandBarName];
            _commandBarControl = (CommandBarControl)command.AddControl(commnadBar, FindIndexToEmbedCommand(commnadBar.Controls));
            _commandBarControl.Caption = "Launch Toad";
        }
        
        /// <summary>
        /// Returns a 1-based position for AddControl: one past the first control whose caption
        /// contains the searched text, or Count + 1 (append) when none matches. For example, a
        /// match at 3 of 10 controls gives 4, and no match gives 11.
        /// </summary>
        int FindIndexToEmbedCommand(CommandBarControls commandBarControls)
        {
            for (int nIndex = 1; nIndex <= commandBarControls.Count; ++nIndex)
            {
                CommandBarControl commandBarControl = commandBarControls[nIndex];

                if (commandBarControl.Caption.Contains("Database Engine Tuning Advisor"))
                {
                    return nIndex + 1;
                }
            }
            
            // otherwise put it at the end of the list
            return commandBarControls.Count + 1;
        }

        public void UnloadSessionUI()
        {
            if (_commandBarControl != null)
            {
                _commandBarControl.Delete();
                // Clearing the field makes a second unload call skip the delete.
                _commandBarControl = null;
            }			
        }
    }
}
