using System;
using System.ComponentModel;
using System.Globalization;

namespace Torritix.Common.TypeConverters
{
    /// <summary>
    /// Converts a short version such as "6.1" to a <see cref="Version"/> and back.
    /// </summary>
    public class ShortVersionTypeConverter : TypeConverter
    {
        #region Methods - TypeConverter
        /// <summary>
        /// Converts from a string.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Parses a short version.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object oValue)
        {
            string sValue = oValue as string;
            return sValue == null ? base.ConvertFrom(context, culture, oValue) : Version.Parse(sValue);
        }
        #endregion
    }
}
