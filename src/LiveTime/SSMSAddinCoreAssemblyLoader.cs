/*
 * Assembly resolver tied to the executing add-in assembly, which is hooked to the app domain's
 * AssemblyResolve through the base class at most once.
 */
using System;
using System.Reflection;
using System.Security.Policy;
using Torritix.Common.Exceptions;
using Torritix.Common.LiveTime;
using Torritix.Common;


namespace Torritix.Toad.SSMSAddin.LiveTime
{
    public class SSMSAddinCoreAssemblyLoader : BaseAssemblyLoader
    {
        public override Assembly LoaderAssembly
        {
            get { return Assembly.GetExecutingAssembly(); }
        }

        /// <summary>
        /// Static guard that makes attaching one-time per app domain; it is set before attaching,
        /// so even a failed first attempt makes later calls throw.
        /// </summary>
        private static Boolean _bAttached;
        public static SSMSAddinCoreAssemblyLoader AttachToDomain_AssemblyResolve()
        {
            if (_bAttached)
            {
                throw new InvalidOperationException("The second call of AttachToDomain_AssemblyResolve() isn't supported");
            }

            _bAttached = true;

            SSMSAddinCoreAssemblyLoader assemblyLoader = new SSMSAddinCoreAssemblyLoader();
            AttachToDomain_AssemblyResolve(assemblyLoader);

            return assemblyLoader;
        }
    }
}
