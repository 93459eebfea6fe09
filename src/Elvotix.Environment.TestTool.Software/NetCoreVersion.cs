using System.ComponentModel;

namespace Elvotix.Environment.TestTool.Software
{
    /// <summary>
    /// Members run oldest to newest, so later releases belong at the end; Description holds the
    /// displayed label, which is also the major.minor prefix of the runtime's version.
    /// </summary>
    public enum NetCoreVersion
    {
        [Description("2.1")]
        NetCore21,

        [Description("3.1")]
        NetCore31,

        [Description("5.0")]
        Net50,

        [Description("6.0")]
        Net60,

        [Description("7.0")]
        Net70,

        [Description("8.0")]
        Net80,

        [Description("9.0")]
        Net90,

        [Description("10.0")]
        Net100
    }
}
