// Stand-in for SSMS's DTE automation objects (SQL Server Management Studio is a host program, not rebuilt):
// hands out a small class of this host as whichever EnvDTE or CommandBars interface the add-in casts it to.
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Ssms
{
    /// <summary>
    /// Forwards each member that the add-in calls on an interop interface to the member of that name of a host object.
    /// </summary>
    public sealed class DteProxy : RealProxy, IRemotingTypeInfo
    {
        #region Fields
        private readonly object _oTarget;
        #endregion

        #region Constructor
        private DteProxy(object oTarget)
            : base(typeof(IRemotingTypeInfo))
        {
            _oTarget = oTarget;
        }

        /// <summary>
        /// Creates the interop face of a host object.
        /// </summary>
        /// <param name="oTarget">The host object.</param>
        /// <returns>An object that casts to any interface.</returns>
        public static object Create(object oTarget)
        {
            return new DteProxy(oTarget).GetTransparentProxy();
        }
        #endregion

        #region Methods - IRemotingTypeInfo
        /// <summary>
        /// Gets or sets the type name.
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// The add-in may cast the object to any interop interface.
        /// </summary>
        public bool CanCastTo(System.Type typeFrom, object oProxy)
        {
            // Every cast succeeds in this stub, whatever typeFrom names, unlike a COM object of
            // the real host, which throws InvalidCastException when cast to an interface it lacks.
            return true;
        }
        #endregion

        #region Methods - RealProxy
        /// <summary>
        /// Calls the host object's member of the same name and count of arguments.
        /// </summary>
        public override IMessage Invoke(IMessage imessage)
        {
            IMethodCallMessage imethodCallMessage = (IMethodCallMessage)imessage;
            object[] aoArgs = imethodCallMessage.Args
                .Select(oArgPar => RemotingServices.IsTransparentProxy(oArgPar) ? ((DteProxy)RemotingServices.GetRealProxy(oArgPar))._oTarget : oArgPar)
                .ToArray();
            MethodInfo methodInfo = _oTarget.GetType().GetMethods()
                .First(methodInfoPar => methodInfoPar.Name == imethodCallMessage.MethodName && methodInfoPar.GetParameters().Length == aoArgs.Length);

            try
            {
                object oResult = methodInfo.Invoke(_oTarget, aoArgs);
                if (oResult != null && oResult.GetType().Assembly == typeof(DteProxy).Assembly)
                {
                    oResult = Create(oResult);
                }

                return new ReturnMessage(oResult, aoArgs, aoArgs.Length, imethodCallMessage.LogicalCallContext, imethodCallMessage);
            }
            catch (TargetInvocationException targetInvocationException)
            {
                return new ReturnMessage(targetInvocationException.InnerException, imethodCallMessage);
            }
        }
        #endregion
    }
}
