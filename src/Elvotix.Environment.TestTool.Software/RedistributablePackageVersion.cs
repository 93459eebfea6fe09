/*
 * Enumerates redistributable package versions, each carrying a Description attribute with its year
 * text.
 */
using System.ComponentModel;

namespace Elvotix.Environment.TestTool.Software
{
    public enum RedistributablePackageVersion
    {
        [Description("2012")]
        VC2012,

        [Description("2013")]
        VC2013,

        [Description("2015")]
        VC2015,

        [Description("2017")]
        VC2017,

        /// <summary>
        /// Unlike the other members, this description gives a year range rather than one year.
        /// </summary>
        [Description("2015-2019")]
        VC2019
    }
}
