/*
 * Records the environment a session ran in, filling time zone id, machine, domain and user from
 * the current process at construction; CustomerName stays null until set.
 */
using System;

namespace Elvotix.Environment.TestTool.Domain.Execution.Models
{
    public class TestSessionDetails
    {
        public TestSessionDetails()
        {
            TimeZone = TimeZoneInfo.Local.Id;
            MachineName = System.Environment.MachineName;
            DomainName = System.Environment.UserDomainName;
            UserName = System.Environment.UserName;
        }

        public string TimeZone { get; set; }
        public string MachineName { get; set; }
        public string DomainName { get; set; }
        public string UserName { get; set; }
        public string CustomerName { get; set; }
    }
}
