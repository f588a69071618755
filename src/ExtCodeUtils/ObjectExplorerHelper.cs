/*
 * Finds the loaded assembly whose simple name is ObjectExplorer; First throws
 * InvalidOperationException if no such assembly is loaded in the current domain.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Torritix.Toad.SSMSAddin.ExtCodeUtils
{
    public static class ObjectExplorerHelper
    {
        private const string AssemblyName_ObjectExplorer = "ObjectExplorer";
        public static Assembly GetAssembly_ObjectExplorer()
        {
            return AppDomain.CurrentDomain.GetAssemblies().First(
                (Assembly assemblyPar) =>
                {
                    return assemblyPar.GetName().Name == AssemblyName_ObjectExplorer;
                });
        }
    }
}
