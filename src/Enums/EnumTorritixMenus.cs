/*
 * Context menu kinds; each StringEn text becomes the submenu caption.
 */
using Torritix.Common.Attributes;

namespace Torritix.Toad.SSMSAddin.Enums
{
    public enum EnumTorritixMenus
    {
        [StringEn("Database")]
        Database = 1,
        [StringEn("Server")]
        Server   = 2
    }
}
