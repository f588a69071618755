using System;

namespace Torritix.Common.Attributes
{
    /// <summary>
    /// Marks a member that is called from threads other than the main UI thread.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class UsableFromNonMainThreadAttribute : Attribute
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sRemark">Which threads call it.</param>
        public UsableFromNonMainThreadAttribute(string sRemark)
        {
            Remark = sRemark;
        }

        /// <summary>
        /// Gets the remark.
        /// </summary>
        public string Remark { get; private set; }
    }

    /// <summary>
    /// Marks a member that may be called from the main UI thread only.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class UsableFromMainThreadOnlyAttribute : Attribute
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sRemark">Why the main thread only.</param>
        public UsableFromMainThreadOnlyAttribute(string sRemark)
        {
            Remark = sRemark;
        }

        /// <summary>
        /// Gets the remark.
        /// </summary>
        public string Remark { get; private set; }
    }

    /// <summary>
    /// Marks a member that may be called from any thread at once.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class ThreadSafeAttribute : Attribute
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sRemark">How it stays safe.</param>
        public ThreadSafeAttribute(string sRemark)
        {
            Remark = sRemark;
        }

        /// <summary>
        /// Gets the remark.
        /// </summary>
        public string Remark { get; private set; }
    }
}
