using System;
using System.IO;
using System.Reflection;

namespace Torritix.Common.LiveTime
{
    /// <summary>
    /// Resolves the assemblies that lie beside a loader's own assembly.
    /// </summary>
    public abstract class BaseAssemblyLoader
    {
        #region Properties
        /// <summary>
        /// Gets the assembly beside which the others lie.
        /// </summary>
        public abstract Assembly LoaderAssembly { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Answers the current AppDomain's AssemblyResolve with the assembly of that simple name from the loader's folder.
        /// </summary>
        /// <param name="baseAssemblyLoader">The loader.</param>
        protected static void AttachToDomain_AssemblyResolve(BaseAssemblyLoader baseAssemblyLoader)
        {
            AppDomain.CurrentDomain.AssemblyResolve += (oSenderPar, resolveEventArgsPar) =>
            {
                string sAssemblyFilePath = Path.Combine(
                    Path.GetDirectoryName(baseAssemblyLoader.LoaderAssembly.Location),
                    new AssemblyName(resolveEventArgsPar.Name).Name + ".dll");

                return File.Exists(sAssemblyFilePath) ? Assembly.LoadFrom(sAssemblyFilePath) : null;
            };
        }
        #endregion
    }
}
