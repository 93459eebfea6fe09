/*
 * Validates PortsParameters.Ports. It requires a non-empty value in which every
 * semicolon-separated entry parses as an integer from 0 to MaxPortValue.
 */
using FluentValidation;
using System;
using System.Linq;

namespace Elvotix.Environment.TestTool.Connectivity
{
    public sealed class PortsParametersValidator : AbstractValidator<PortsParameters>
    {
        public PortsParametersValidator()
        {
            // WithMessage follows Must, so the range message is attached to the port check rather
            // than to NotEmpty.
            RuleFor(parameters => parameters.Ports)
                .NotEmpty()
                .Must(BeValidPorts)
                    .WithName("Port(s)")
                    .WithMessage($"Port must be between 0 and {PortsParameters.MaxPortValue}.");
        }

        /// <summary>
        /// Empty entries are skipped, so "80;;443" passes. "80;70000" fails because 70000 is above
        /// 65535, and "80;abc" fails because "abc" cannot be parsed.
        /// </summary>
        private static bool BeValidPorts(PortsParameters parameters, string portsString)
        {
            if (string.IsNullOrWhiteSpace(portsString))
            {
                return false;
            }

            return portsString.Split(PortsParameters.Separator, StringSplitOptions.RemoveEmptyEntries)
                              .All(p => int.TryParse(p, out int portValue) &&
                                    portValue >= 0 &&
                                    portValue <= PortsParameters.MaxPortValue);
        }
    }
}
