/*
 * Parameters for the TCP connectivity test, together with their validator. There are two checks,
 * plain TCP and duplex, and each has its own on/off switch and port. The constructor turns both
 * checks on, with ports 8081 and 8082. Every setter goes through the base class's SetProperty. The
 * validator checks a port's range only while that port's check is enabled, and it requires at
 * least one of the two checks to be selected.
 */
using FluentValidation;
using Elvotix.Environment.TestTool.Domain.Validation;
using Elvotix.Environment.TestTool.Platform.Hosting;
using Elvotix.Environment.TestTool.TestUtilities;
using JetBrains.Annotations;

namespace Elvotix.Environment.TestTool.Connectivity
{
    public sealed class TcpConnectivityParameters : ConnectivityParameters
    {
        private bool _testTcp;
        private int _tcpPort;
        private bool _testTcpDuplex;
        private int _tcpDuplexPort;

        public TcpConnectivityParameters([NotNull] ISystemEnvironment environment) : base(environment)
        {
            TestTcp = true;
            TcpPort = 8081;
            TestTcpDuplex = true;
            TcpDuplexPort = 8082;
        }

        public bool TestTcp
        {
            get => _testTcp;
            set => SetProperty(ref _testTcp, value);
        }

        public int TcpPort
        {
            get => _tcpPort;
            set => SetProperty(ref _tcpPort, value);
        }

        public bool TestTcpDuplex
        {
            get => _testTcpDuplex;
            set => SetProperty(ref _testTcpDuplex, value);
        }

        public int TcpDuplexPort
        {
            get => _tcpDuplexPort;
            set => SetProperty(ref _tcpDuplexPort, value);
        }

        protected override ITestParametersValidator CreateValidator()
        {
            return new TestParametersValidatorFluentAdapter<TcpConnectivityParameters>(new TcpConnectivityParametersValidator());
        }
    }

    public sealed class TcpConnectivityParametersValidator : ConnectivityParametersValidator<TcpConnectivityParameters>
    {
        public TcpConnectivityParametersValidator()
        {
            // The When condition covers the whole chain before it, so with TestTcp off, TcpPort is
            // not checked at all and may hold a value outside 0..MaxPortValue.
            RuleFor(parameters => parameters.TcpPort)
                .NotNull()
                .InclusiveBetween(0, ConnectivityParameters.MaxPortValue)
                .When(parameters => parameters.TestTcp)
                .WithName("TCP Port");

            RuleFor(parameters => parameters.TcpDuplexPort)
                .NotNull()
                .InclusiveBetween(0, ConnectivityParameters.MaxPortValue)
                .When(parameters => parameters.TestTcpDuplex)
                .WithName("TCP (Duplex) Port");

            // The same either-or rule is attached to both flags. Turning both off therefore
            // produces the message twice, once for each property, while any other combination
            // passes.
            RuleFor(parameters => parameters.TestTcp)
                .Must((parameters, testTcp) => testTcp || parameters.TestTcpDuplex)
                .WithMessage("At least one protocol must be selected.");
            RuleFor(parameters => parameters.TestTcpDuplex)
                .Must((parameters, testTcpDuplex) => testTcpDuplex || parameters.TestTcp)
                .WithMessage("At least one protocol must be selected.");
        }
    }
}
