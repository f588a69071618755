using System;
using System.Threading;

namespace Torritix.Common.LiveTime
{
    /// <summary>
    /// Runs the disposing action of its owner on the first Dispose only.
    /// </summary>
    /// <typeparam name="T">The type of the owner.</typeparam>
    public sealed class DisposingHelper<T> : IDisposingHelper<T>
    {
        #region Fields
        private readonly bool _bIsDisposable;
        private readonly Action<T, bool> _actionDisposing;
        private int _nDisposing;
        #endregion

        #region Constructor
        private DisposingHelper(bool bIsDisposable, Action<T, bool> actionDisposing)
        {
            _bIsDisposable = bIsDisposable;
            _actionDisposing = actionDisposing;
        }

        /// <summary>
        /// Creates a helper.
        /// </summary>
        /// <param name="bIsDisposable">Whether the owner has anything to dispose.</param>
        /// <param name="disposingAction">The disposing of the owner.</param>
        /// <returns>The helper.</returns>
        public static IDisposingHelper<T> CreateInstance(bool bIsDisposable, Action<T, bool> disposingAction)
        {
            return new DisposingHelper<T>(bIsDisposable, disposingAction);
        }
        #endregion

        #region Methods - IDisposingHelper
        /// <summary>
        /// Gets whether Dispose has been called.
        /// </summary>
        public bool IsDisposing
        {
            get { return _nDisposing != 0; }
        }

        /// <summary>
        /// Runs the disposing action on the first call.
        /// </summary>
        public void Dispose(T owner, bool bNotFromFinalizer)
        {
            if (Interlocked.Exchange(ref _nDisposing, 1) == 0 && _bIsDisposable)
            {
                _actionDisposing(owner, bNotFromFinalizer);
            }
        }
        #endregion
    }
}
