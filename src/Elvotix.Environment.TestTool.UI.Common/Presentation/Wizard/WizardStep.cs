/*
 * Base for wizard steps that keeps their owning wizard, which must not be null. Its defaults are
 * non-transient, always able to proceed and not last; derived steps supply Assign, which takes the
 * input and reports acceptance, and GetResult.
 */
using System;
using Elvotix.Environment.TestTool.Common;

namespace Elvotix.Environment.TestTool.UI.Common.Presentation.Wizard
{
    public abstract class WizardStep<TWizard, TInput, TOutput>
        : BindableBase,
          IWizardStep<TInput, TOutput>
        where TWizard : Wizard
        where TInput : class
        where TOutput : class
    {
        protected WizardStep(TWizard wizard)
        {
            Wizard = wizard ?? throw new ArgumentNullException(nameof(wizard));
        }

        public TWizard Wizard { get; }

        public virtual bool IsTransient => false;

        public virtual bool CanProceed => true;

        public virtual bool IsLastStep => false;

        public abstract bool Assign(TInput input);

        public abstract TOutput GetResult();
    }
}
