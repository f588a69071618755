using System;
using System.Reflection;

namespace Torritix.Common.Attributes
{
    /// <summary>
    /// Reads the attributes of enum members.
    /// </summary>
    public static class AttributeUtils
    {
        #region Methods
        /// <summary>
        /// Gets the <see cref="StringEnAttribute">English text</see> of an enum member.
        /// </summary>
        /// <param name="enumValue">The enum member.</param>
        /// <returns>The text of its StringEn attribute; the member's name where it has none.</returns>
        public static string GetStringEn(this Enum enumValue)
        {
            string sName = enumValue.ToString();
            FieldInfo fieldInfo = enumValue.GetType().GetField(sName);
            StringEnAttribute stringEnAttribute
                = fieldInfo == null ? null : (StringEnAttribute)Attribute.GetCustomAttribute(fieldInfo, typeof(StringEnAttribute));

            return stringEnAttribute == null ? sName : stringEnAttribute.StringEn;
        }
        #endregion
    }
}
