/*
 * Abstract base for wizards exposing navigation, with Advance passing the current step's result
 * into another step through reflection.
 */
using Elvotix.Environment.TestTool.Common;
using Elvotix.Environment.TestTool.Common.Extensions;

namespace Elvotix.Environment.TestTool.UI.Common.Presentation.Wizard
{
    public abstract class Wizard
        : BindableBase,
          IWizardStepsChain<object>
    {
        public abstract IWizardStepsChain<TOutput> AddStep<TOutput>(IWizardStep<object, TOutput> step)
            where TOutput : class;
        
        public abstract IPreviousStep<object> CurrentStep { get; }
        
        public abstract bool CanGoBack { get; }

        public abstract bool CanGoNext { get; }

        public abstract void GoBack();
        
        public abstract void GoNext();

        protected bool Advance(object nextStep)
        {
            var result = CurrentStep.GetResult();
            var assign = nextStep.GetType()
                                 .ExtractGenericType(typeof(INextStep<>))
                                 .GetMethod(nameof(INextStep<object>.Assign));

            var canAdvance = assign?.Invoke(nextStep, new object[] { result });

            // A bool returned by Assign is used as is; any other non-null return counts as
            // accepted, while null, as from a void Assign or a missing method, blocks advancing.
            return canAdvance as bool? ?? canAdvance is not null;
        }
    }
}
