/*
 * Runs a series of checks on the machine's Active Directory setup and records labeled result
 * messages: whether the machine is a domain controller, whether it has a domain name, whether any
 * domain user can be found, and whether the keytab file's principals can authenticate through
 * Kerberos. The domain name is read once from the injected environment and passed to the last
 * three checks. The user and keytab checks catch their own exceptions, turning them into error
 * messages plus a logged warning, so their failures don't stop the test. The keytab check adds no
 * message at all when the domain is blank.
 */
namespace Elvotix.Environment.TestTool.Software
{
    using System;
    using System.DirectoryServices.AccountManagement;
    using System.DirectoryServices.ActiveDirectory;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Kerberos.NET.Client;
    using Kerberos.NET.Crypto;
    using Kerberos.NET.Credentials;
    using Elvotix.Environment.TestTool.Domain;
    using Elvotix.Environment.TestTool.Domain.Attributes;
    using Elvotix.Environment.TestTool.Platform.Hosting;
    using Microsoft.Extensions.Logging;

    /// <summary>
    ///     Represents a test checking if the computer is part of an Active Directory domain.
    /// </summary>
    [TestInfo("Active Directory")]
    public sealed class ActiveDirectoryTest : ParameterizedTestBase<ActiveDirectoryParameters>
    {
        private readonly ISystemEnvironment _environment;
        private readonly ILogger<ActiveDirectoryTest> _logger;
        /// <summary>
        /// Kept alongside the typed logger because each KerberosClient created in TestKeytabAsync
        /// is given the factory itself.
        /// </summary>
        private readonly ILoggerFactory _loggerFactory;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ActiveDirectoryTest" /> class.
        /// </summary>
        /// <param name="environment">An instance of the <see cref="ISystemEnvironment" /> interface.</param>
        /// <param name="loggerFactory">An instance of the <see cref="ILoggerFactory" /> interface.</param>
        public ActiveDirectoryTest(ISystemEnvironment environment, ILoggerFactory loggerFactory)
        {
            // Null arguments throw here at construction instead of failing later inside
            // ExecuteAsync.
            _environment = environment ?? throw new ArgumentNullException(nameof(environment));
            _loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
            _logger = loggerFactory.CreateLogger<ActiveDirectoryTest>();
        }

        /// <summary>
        ///     Perform the actual work of the test.
        /// </summary>
        protected override async Task ExecuteAsync(
            ActiveDirectoryParameters parameters,
            CancellationToken       cancellationToken = default)
        {
            // Read once, so TestDomain, TestDomainUser and TestKeytabAsync all see the same value.
            string domain = _environment.Domain;
            TestDomainController();
            TestDomain(domain);
            TestDomainUser(domain);
            // The three checks above run synchronously; an exception from TestDomainController or
            // TestDomain is not caught in this method and ends the test before the later checks
            // run.
            await TestKeytabAsync(domain, parameters);
        }

        private void TestDomainController()
        {
            DomainRole role = _environment.DomainRole;
            // Only the backup and primary controller roles count; any other DomainRole value gives
            // the success message "No".
            bool isController = role == DomainRole.BackupDomainController || role == DomainRole.PrimaryDomainController;

            if (isController)
            {
                // Being a controller is reported as a warning, and the early return keeps the
                // success message from also being added.
                AddWarningMessage("Yes", "Active Directory Domain Controller");

                return;
            }

            AddSuccessMessage("No", "Active Directory Domain Controller");
        }

        private void TestDomain(string domain)
        {
            // A whitespace-only domain counts as no domain, so a value of "  " produces the
            // warning.
            if (!String.IsNullOrWhiteSpace(domain))
            {
                AddSuccessMessage(domain, "Active Directory Domain");

                return;
            }

            AddWarningMessage("The computer does not belong to Active Directory domain.", "Active Directory Domain");
        }

        private void TestDomainUser(string domain)
        {
            try
            {
                using (PrincipalContext context = new PrincipalContext(ContextType.Domain, domain))
                using (PrincipalSearcher searcher = new PrincipalSearcher(new UserPrincipal(context)))
                {
                    // A UserPrincipal with no properties set acts as a query by example matching
                    // any user, so FindOne returns null only when no user object is visible
                    // through this context.
                    if (searcher.FindOne() != null)
                    {
                        AddSuccessMessage("Exists", "Active Directory User");
                    }
                    else
                    {
                        AddWarningMessage("Does not exist", "Active Directory User");
                    }
                }
            }
            catch (Exception exception)
            {
                const string error = "Failed to fetch the information about Active Directory users.";
                AddErrorMessage(error, "Active Directory User");
                // The exception itself goes only to the log; the result message shows just the
                // fixed text.
                _logger.LogWarning(exception, error);
            }
        }

        private async Task TestKeytabAsync(string domain, ActiveDirectoryParameters parameters)
        {
            // With no domain there is nothing to authenticate against, and TestDomain has already
            // warned, so this returns without adding a message.
            if (String.IsNullOrWhiteSpace(domain))
            {
                return;
            }

            try
            {
                using DomainController domainController = GetDomainController(domain);
                // Null when GetDomainController finds no global catalog, and that null is passed
                // to every KerberosClient below.
                string dcAddress = domainController?.IPAddress;

                // The validator checked that the file exists, but if it is gone or unreadable by
                // now, OpenRead throws and the catch reports the exception message as the keytab
                // error.
                await using (FileStream keyTableStream = File.OpenRead(parameters.KeyTabFile))
                {
                    KeyTable keyTable = new KeyTable(keyTableStream);
                    // A keytab holds one entry per key, so one principal can appear several times;
                    // Distinct makes each principal authenticate once. Example: three entries
                    // naming two distinct principals give two authentication attempts.
                    var principals = keyTable.Entries.Select(entry => entry.Principal.FullyQualifiedName).Distinct();

                    foreach (string principalName in principals)
                    {
                        // Each credential is built from the whole key table, with the domain
                        // passed as its realm.
                        KeytabCredential credential = new KeytabCredential(principalName, keyTable, domain);
                        using (KerberosClient client = new KerberosClient(dcAddress, _loggerFactory))
                        {
                            // A new client is created and disposed for each principal; any
                            // exception from Authenticate jumps to the catch, skipping the
                            // remaining principals and the success message.
                            await client.Authenticate(credential);
                        }
                    }

                    // Reached only when every distinct principal authenticated without an
                    // exception; a keytab with no entries also reaches here with no attempt made.
                    AddSuccessMessage("Valid", "Keytab file");
                }
            }
            catch (Exception exception)
            {
                string error = exception.Message;
                AddErrorMessage(error, "Keytab file");
                _logger.LogWarning(exception, "Failed");
            }
        }

        private static DomainController GetDomainController(string domain)
        {
            // Any exception while finding controllers propagates to TestKeytabAsync, whose catch
            // reports it as a keytab error.
            var directoryContext = new DirectoryContext(DirectoryContextType.Domain, domain);
            // FindAll returns an untyped collection, so Cast is needed before LINQ can be used.
            // FirstOrDefault returns null when no controller is a global catalog. The others are
            // disposed here, and the caller disposes the one returned.
            var domainControllers = DomainController.FindAll(directoryContext)
                                                    .Cast<DomainController>()
                                                    .ToArray();
            // FirstOrDefault stops at the first match, so IsGlobalCatalog is queried in FindAll's
            // order and the first global catalog wins.
            var globalCatalog = domainControllers.FirstOrDefault(controller => controller.IsGlobalCatalog());
            foreach (var other in domainControllers.Where(controller => controller != globalCatalog))
                other.Dispose();

            return globalCatalog;
        }
    }
}
