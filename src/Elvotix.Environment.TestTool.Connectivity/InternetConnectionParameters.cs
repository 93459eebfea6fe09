/*
 * Holds the list of websites for an internet connection test as one string split on semicolons,
 * and returns a FluentValidation validator wrapped in an adapter from CreateValidator. GetWebsites
 * and the validator share the same split. The validator requires the raw string to be non-empty
 * and every entry to be a well-formed absolute URI.
 */
using System;
using System.Linq;
using FluentValidation;
using Elvotix.Environment.TestTool.Domain;
using Elvotix.Environment.TestTool.Domain.Validation;
using Elvotix.Environment.TestTool.TestUtilities;
using JetBrains.Annotations;

namespace Elvotix.Environment.TestTool.Connectivity
{
    public class InternetConnectionParameters : TestParameters
    {
        public const string Separator = ";";
        private string? _websites;

        public string? Websites
        {
            get => _websites;
            set => SetProperty(ref _websites, value);
        }

        [NotNull]
        internal string[] GetWebsites()
        {
            return string.IsNullOrWhiteSpace(Websites)
                ? Array.Empty<string>()
                : Websites
                    .Split(new[] {Separator}, StringSplitOptions.RemoveEmptyEntries)
                    .Distinct()
                    .ToArray();
        }

        protected override ITestParametersValidator CreateValidator()
        {
            return new TestParametersValidatorFluentAdapter<InternetConnectionParameters>(
                new InternetConnectionParametersValidator());
        }
    }

    public sealed class InternetConnectionParametersValidator : AbstractValidator<InternetConnectionParameters>
    {
        public InternetConnectionParametersValidator()
        {
            RuleFor(parameters => parameters.Websites)
                .NotEmpty()
                .Must(BeValidWebsite)
                .WithName("Website(s)");
        }

        /// <summary>
        /// The property value passed in is ignored; the check reads GetWebsites instead, so it sees
        /// the same de-duplicated entries the test uses.
        /// </summary>
        private static bool BeValidWebsite(InternetConnectionParameters parameters, string? websitesString)
        {
            return parameters.GetWebsites()
                .All(url => Uri.IsWellFormedUriString(url, UriKind.Absolute));
        }
    }
}
