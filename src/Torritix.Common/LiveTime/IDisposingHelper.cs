namespace Torritix.Common.LiveTime
{
    /// <summary>
    /// Runs the disposing of its owner once.
    /// </summary>
    /// <typeparam name="T">The type of the owner.</typeparam>
    public interface IDisposingHelper<T>
    {
        /// <summary>
        /// Gets whether Dispose has been called.
        /// </summary>
        bool IsDisposing { get; }

        /// <summary>
        /// Disposes the owner; calls after the first do nothing.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="bNotFromFinalizer">False when called from the owner's finalizer.</param>
        void Dispose(T owner, bool bNotFromFinalizer);
    }
}
