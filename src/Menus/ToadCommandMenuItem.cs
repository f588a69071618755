/*
 * Defines an attached CommandId property so XAML menu items can carry a command value, which
 * defaults to None when unset.
 */
using System.Windows;
using System.Windows.Controls;
using Torritix.Common.Communication;

namespace Torritix.Toad.SSMSAddin.Menus
{
    public class ToadCommandMenuItem : MenuItem
    {
        #region Fields - dependency properties
        public static DependencyProperty CommandIdProperty = DependencyProperty.RegisterAttached(
            "CommandId",
            typeof(EnumToadExtCommands),
            typeof(ToadCommandMenuItem),
            new PropertyMetadata(EnumToadExtCommands.None));
        #endregion

        #region Methods - attached property accessors
        /// <summary>
        /// Takes object and casts it to DependencyObject, so anything else throws
        /// InvalidCastException; items without the property set return None.
        /// </summary>
        public static EnumToadExtCommands GetCommandId(object oDependencyObject)
        {
            return (EnumToadExtCommands)((DependencyObject)oDependencyObject).GetValue(CommandIdProperty);
        }

        public static void SetCommandId(object oDependencyObject, EnumToadExtCommands oValue)
        {
            ((DependencyObject)oDependencyObject).SetValue(CommandIdProperty, oValue);
        }
        #endregion
    }
}
