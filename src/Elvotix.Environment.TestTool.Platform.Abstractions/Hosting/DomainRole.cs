/*
 * Lists the roles a computer can hold in a domain, each tagged with a readable Description label.
 */
using System;
using System.ComponentModel;

namespace Elvotix.Environment.TestTool.Platform.Hosting
{
    public enum DomainRole
    {
        /// <summary>
        /// Members take the default values zero through five in declared order, so reordering them
        /// changes their numeric values.
        /// </summary>
        [Description("Standalone Workstation")]
        StandaloneWorkstation,

        [Description("Member Workstation")]
        MemberWorkstation,

        [Description("Standalone Server")]
        StandaloneServer,

        [Description("Member Server")]
        MemberServer,

        [Description("Backup Domain Controller")]
        BackupDomainController,

        [Description("Primary Domain Controller")]
        PrimaryDomainController
    }
}
