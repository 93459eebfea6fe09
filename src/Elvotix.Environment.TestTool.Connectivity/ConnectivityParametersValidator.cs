/*
 * Shared rules for all connectivity parameters; each protocol's validator inherits them, and its
 * own constructor adds rules after these.
 */
using FluentValidation;
using FluentValidation.Validators;
using Elvotix.Environment.TestTool.Domain.Validation;
using System;

namespace Elvotix.Environment.TestTool.Connectivity
{
    /// <summary>
    /// Implements <see cref="ConnectivityParameters"/> validation.
    /// </summary>
    public abstract class ConnectivityParametersValidator<TParameters> : AbstractValidator<TParameters>
        where TParameters : ConnectivityParameters
    {
        protected ConnectivityParametersValidator()
        {
            // A domain name is required only in Client mode, where the client tests build their
            // request URLs from it.
            RuleFor(parameters => parameters.DomainName)
                .NotEmpty()
                .When(parameters => parameters.Mode == ConnectivityMode.Client)
                .WithName("Domain name");
            // A null Timeout fails validation.
            RuleFor(parameters => parameters.Timeout)
                .NotNull();
        }
    }
}
