using System;

namespace Torritix.Common.Attributes
{
    /// <summary>
    /// The English text of an enum member, as menus show it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class StringEnAttribute : Attribute
    {
        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sStringEn">The English text.</param>
        public StringEnAttribute(string sStringEn)
        {
            StringEn = sStringEn;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the English text.
        /// </summary>
        public string StringEn { get; private set; }
        #endregion
    }
}
