/*
 * Holds a semicolon-separated port list as a change-notifying property, turns it into distinct
 * integers for PortsTest, and attaches PortsParametersValidator as the fluent validator that
 * checks the same string.
 */
using Elvotix.Environment.TestTool.Common;
using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Validation;
using Elvotix.Environment.TestTool.TestUtilities;
using System;
using System.Linq;

namespace Elvotix.Environment.TestTool.Connectivity
{
    public class PortsParameters : TestParameters
    {
        public const int MaxPortValue = 65535;
        public const string Separator = ";";

        private string _ports;
        public string Ports
        {
            get => _ports;
            set => SetProperty(ref _ports, value);
        }

        /// <summary>
        /// Blank input yields an empty array, so the test reports nothing. For example,
        /// "80;443;;80" splits into "80", "443" and "80", then becomes [80, 443].
        /// </summary>
        internal int[] GetPorts()
        {
            if (string.IsNullOrWhiteSpace(Ports))
            {
                return new int[0];
            }

            // A non-numeric entry makes int.Parse throw; BeValidPorts rejects such strings.
            return Ports.Split(Separator, StringSplitOptions.RemoveEmptyEntries)
                        .Select(int.Parse)
                        .Distinct()
                        .ToArray();
        }

        protected override ITestParametersValidator CreateValidator()
        {
            return new TestParametersValidatorFluentAdapter<PortsParameters>(new PortsParametersValidator());
        }
    }
}
