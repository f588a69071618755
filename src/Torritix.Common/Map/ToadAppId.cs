using System;

namespace Torritix.Common.Map
{
    /// <summary>
    /// Which Toad the add-in starts and talks to; null stands for unset.
    /// </summary>
    public sealed class ToadAppId
    {
        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sEdition">The Toad edition.</param>
        /// <param name="versionShort">The Toad short version, such as 6.1.</param>
        public ToadAppId(string sEdition, Version versionShort)
        {
            Edition = sEdition;
            ShortVersion = versionShort;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the Toad edition.
        /// </summary>
        public string Edition { get; private set; }

        /// <summary>
        /// Gets the Toad short version.
        /// </summary>
        public Version ShortVersion { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Gets the edition and the version, joined by an underscore.
        /// </summary>
        public override string ToString()
        {
            return Edition + "_" + ShortVersion;
        }
        #endregion
    }
}
