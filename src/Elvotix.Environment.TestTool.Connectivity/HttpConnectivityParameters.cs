using Elvotix.Environment.TestTool.Domain.Validation;
using Elvotix.Environment.TestTool.Platform.Hosting;
using Elvotix.Environment.TestTool.TestUtilities;

namespace Elvotix.Environment.TestTool.Connectivity
{
    /// <summary>
    /// Configuration parameters for HTTP connectivity tests.
    /// </summary>
    public sealed class HttpConnectivityParameters : ConnectivityParameters
    {
        private bool _testHttp;
        private int _httpPort;
        private bool _testHttps;
        private int _httpsPort;
        private bool _useEmbeddedCertificate;
        private string _certificateFilePath;
        private string _certificatePassword;

        
        /// <summary>
        /// Defaults are both protocols on the standard ports, 80 and 443, using the built-in
        /// certificate, so no file or password is needed.
        /// </summary>
        public HttpConnectivityParameters(ISystemEnvironment environment) : base(environment)
        {
            TestHttp = true;
            HttpPort = 80;
            TestHttps = true;
            HttpsPort = 443;
            UseEmbeddedCertificate = true;
        }

        /// <summary>
        /// Gets or sets a test HTTP.
        /// </summary>
        public bool TestHttp
        {
            get => _testHttp;
            set => SetProperty(ref _testHttp, value);
        }

        /// <summary>
        /// Gets or sets an HTTP port.
        /// </summary>
        public int HttpPort
        {
            get => _httpPort;
            set => SetProperty(ref _httpPort, value);
        }

        /// <summary>
        /// Gets or sets a test HTTPS.
        /// </summary>
        public bool TestHttps
        {
            get => _testHttps;
            set => SetProperty(ref _testHttps, value);
        }

        /// <summary>
        /// Gets or sets an HTTPS port.
        /// </summary>
        public int HttpsPort
        {
            get => _httpsPort;
            set => SetProperty(ref _httpsPort, value);
        }

        /// <summary>
        /// Gets or sets a flag indicating to use embedded certificate.
        /// </summary>
        public bool UseEmbeddedCertificate
        {
            get => _useEmbeddedCertificate;
            set => SetProperty(ref _useEmbeddedCertificate, value);
        }
        /// <summary>
        /// Gets or sets a certificate file path.
        /// </summary>
        public string CertificateFilePath
        {
            get => _certificateFilePath;
            set => SetProperty(ref _certificateFilePath, value);
        }

        /// <summary>
        /// Gets or sets a certificate password
        /// </summary>
        public string CertificatePassword
        {
            get => _certificatePassword;
            set => SetProperty(ref _certificatePassword, value);
        }

        /// <summary>
        /// Validation goes through the FluentValidation rules, adapted to the tool's own validator
        /// interface.
        /// </summary>
        protected override ITestParametersValidator CreateValidator() =>
            new TestParametersValidatorFluentAdapter<HttpConnectivityParameters>(new HttpConnectivityParametersValidator());
    }
}
