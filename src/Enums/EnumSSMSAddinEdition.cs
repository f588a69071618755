/*
 * Flag values for SSMS editions; because they are powers of two they can be combined, so 3 means
 * both.
 */
using System;
using Torritix.Common.Attributes;

namespace Torritix.Toad.SSMSAddin.Enums
{
    [Flags]
    public enum EnumSSMSAddinEdition
    {
        None    = 0,
        SSMS2012     = 1 <<  0,
        SSMS2008     = 1 <<  1
    }
}
