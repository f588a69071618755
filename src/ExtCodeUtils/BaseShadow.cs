using System;

namespace Torritix.Toad.SSMSAddin.ExtCodeUtils
{
    /// <summary>
    /// Maintains a <see cref ="System.WeakReference">WeakReference</see> instance
    /// on the instance in question <typeparamref name="TOwned">TOwned</typeparamref>.
    /// </summary>
    /// <typeparam name="TOwned">The owned type.</typeparam>
    public class BaseShadow<TOwned>
    {
        /// <summary>
        /// A weak reference lets the owned object be collected while this shadow still exists.
        /// </summary>
        private WeakReference wrOwned;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="townedObject">The object being owned.</param>
        public BaseShadow(TOwned townedObject)
        {
            wrOwned = new WeakReference(townedObject);
        }

        /// <summary>
        /// Gets the owned object.
        /// </summary>
        /// <returns>The <typeparamref name="TOwned">Owned instance</typeparamref>.</returns>
        /// <remarks>
        /// Null if the instance has been finalized.
        /// </remarks>
        public TOwned Owned
        {
            // The target may be collected between calls, so callers must check each result for
            // null before using it.
            get { return (TOwned)wrOwned.Target; }
        }
    }
}
