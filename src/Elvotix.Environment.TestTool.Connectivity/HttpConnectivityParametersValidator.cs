/*
 * Adds HTTP-specific checks to the shared domain-name and timeout rules. Each enabled protocol
 * needs a port from 0 to 65535, and at least one protocol must be on. When HTTPS uses a user
 * certificate file, that file must load with its password.
 */
using FluentValidation;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.IO;

namespace Elvotix.Environment.TestTool.Connectivity
{
    /// <summary>
    /// Implements <see cref="HttpConnectivityParameters"/> validation.
    /// </summary>
    public sealed class HttpConnectivityParametersValidator : ConnectivityParametersValidator<HttpConnectivityParameters>
    {
        public HttpConnectivityParametersValidator()
        {
            RuleFor(parameters => parameters.HttpPort)
                .NotNull()
                .InclusiveBetween(0, ConnectivityParameters.MaxPortValue)
                .When(parameters => parameters.TestHttp)
                .WithName("HTTP Port");
            // Each port is checked only when its protocol is enabled, so a disabled protocol's
            // port may hold any value.
            RuleFor(parameters => parameters.HttpsPort)
                .NotNull()
                .InclusiveBetween(0, ConnectivityParameters.MaxPortValue)
                .When(parameters => parameters.TestHttps)
                .WithName("HTTPS Port");
            // The file path rule and the password rule both run the same load check with the same
            // message, so a bad file or a wrong password is reported on both fields.
            RuleFor(parameters => parameters.CertificateFilePath)
				.NotEmpty()
				.Must((parameters, path) => IsCertificateValid(path, parameters.CertificatePassword))
				.When(parameters => parameters.TestHttps && !parameters.UseEmbeddedCertificate )
				.WithName("SSL certificate file")
				.WithMessage("The SSL certificate is corrupted or password is incorrect.");
			RuleFor(parameters => parameters.CertificatePassword)
				.NotEmpty()
                .Must((parameters, password) => IsCertificateValid(parameters.CertificateFilePath, password))
				.When(parameters => parameters.TestHttps && !parameters.UseEmbeddedCertificate )
				.WithName("Password")
				.WithMessage("The SSL certificate is corrupted or password is incorrect.");
			// These two mirrored rules fail together when both flags are false, which puts the
			// message on both fields.
			RuleFor(parameters => parameters.TestHttp)
                .Must((parameters, testHttp) => testHttp || parameters.TestHttps)
                .WithMessage("At least one protocol must be selected.");
            RuleFor(parameters => parameters.TestHttps)
                .Must((parameters, testHttps) => testHttps || parameters.TestHttp)
                .WithMessage("At least one protocol must be selected.");
        }
		
        /// <summary>
        /// Returns true only if the file exists and its bytes load as a certificate with the given
        /// password. Any exception, such as one from a wrong password, gives false, and the loaded
        /// object is discarded.
        /// </summary>
        private static bool IsCertificateValid( string certificateFilePath, string certificatePassword )
        {
            try
            {
                if ( !File.Exists( certificateFilePath ) )
                    return false;

                byte[] certificateBytes = File.ReadAllBytes( certificateFilePath );
                NetworkCredential credentials = new NetworkCredential( string.Empty, certificatePassword );
                new X509Certificate2( certificateBytes,  credentials.SecurePassword );
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
