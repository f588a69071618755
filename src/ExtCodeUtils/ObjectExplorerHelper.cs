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
            // the name of the assembly being inspected
            AssemblyName assemblyNameObjectExplorer = null;
            return AppDomain.CurrentDomain.GetAssemblies().First(
                // lambda expression
                (Assembly assemblyPar) => // lambda parameter
                {
                    return (assemblyNameObjectExplorer = assemblyPar.GetName()).Name == AssemblyName_ObjectExplorer;
                });
        }
    }
}
