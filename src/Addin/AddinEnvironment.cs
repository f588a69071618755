/*
 * Holds add-in settings in static fields shared by the whole process: the main assembly name and
 * the install directory, from which the menus directory is derived. Setting AddinInstallPath is
 * the only way AddinMenusPath gets a value, so the install path must be set before menus are
 * looked up.
 */
using System.Diagnostics;
using System.IO;

namespace Torritix.Toad.SSMSAddin.Addin
{
    public static class AddinEnvironment
    {
        #region Fields - install root directory path
        static string _sAddinMenusPath;
        static string _sAddinInstallPath;
        #endregion

        #region Fields - files
        static string _sAddinMainAssemblyName;
        #endregion

        #region Properties - files
        /// <summary>
        /// The name of the main add-in assembly.
        /// </summary>
        public static string AddinMainAssemblyName
        {
            [DebuggerStepThrough]
            get
            {
                return _sAddinMainAssemblyName;
            }
            [DebuggerStepThrough]
            set
            {
                _sAddinMainAssemblyName = value;
            }
        }
        #endregion

        #region Properties - install root directory path
        public static string AddinInstallPath
        {
            [DebuggerStepThrough]
            get
            {
                return _sAddinInstallPath;
            }

            // Recomputes the menus path on every set. For example, an install path of C:\Addin
            // gives C:\Addin\Menus.
            set
            {
                _sAddinInstallPath = value;
                _sAddinMenusPath = Path.Combine(_sAddinInstallPath, "Menus");
            }
        }

        /// <summary>
        /// Read-only; this returns null until AddinInstallPath has been set.
        /// </summary>
        public static string AddinMenusPath
        {
            [DebuggerStepThrough]
            get
            {
                return _sAddinMenusPath;
            }
        }
        #endregion
    }
}
