/*
 * Holds shared text constants: a blank character, the same blank as a string, and an application
 * display name.
 */
using System;
using System.Globalization;

namespace Torritix.Toad.SSMSAddin.Utils
{
    public class Constants
    {
        public const char BLANK_CHAR = ' ';
        public static readonly string TextDelimiter_Blank = Constants.BLANK_CHAR.ToString(CultureInfo.CurrentCulture);
        public static readonly string AppName_ToadEdition = "Toad for SQL Server";
    }
}
