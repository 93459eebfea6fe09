using System.ComponentModel;

namespace Elvotix.Environment.TestTool.Software
{
    /// <summary>
    /// Members run oldest to newest with implicit values 0 to 9, so later releases belong at the
    /// end; Description holds the displayed label.
    /// </summary>
    public enum NetFrameworkVersion
    {
        // Don't remove the enum items below. They are good to have for reference
        [Description("4.5")]
        Net45,

        [Description("4.5.1")]
        Net451,

        [Description("4.5.2")]
        Net452,

        [Description("4.6")]
        Net46,

        [Description("4.6.1")]
        Net461,

        [Description("4.6.2")]
        Net462,

        [Description("4.7")]
        Net47,

        [Description("4.7.1")]
        Net471,

        [Description("4.7.2")]
        Net472,

        [Description("4.8")]
        Net48
    }
}
