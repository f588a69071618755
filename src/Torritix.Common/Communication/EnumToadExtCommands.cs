using Torritix.Common.Attributes;

namespace Torritix.Common.Communication
{
    /// <summary>
    /// The commands that the add-in sends to Toad.
    /// </summary>
    public enum EnumToadExtCommands
    {
        None = 0,
        [StringEn("Launch Toad")]
        StartToad = 1,
        [StringEn("Schema Compare")]
        SchemaCompare = 2,
        [StringEn("Data Compare")]
        DataCompare = 3
    }
}
