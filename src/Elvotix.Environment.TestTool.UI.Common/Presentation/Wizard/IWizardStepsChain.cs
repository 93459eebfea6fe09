namespace Elvotix.Environment.TestTool.UI.Common.Presentation.Wizard
{
    /// <summary>
    /// Link of a wizard's step sequence: the next step takes this link's TInput and gives the
    /// link that the step after it continues from.
    /// </summary>
    public interface IWizardStepsChain<TInput>
        where TInput : class
    {
        IWizardStepsChain<TOutput> AddStep<TOutput>(IWizardStep<TInput, TOutput> step)
            where TOutput : class;
    }
}
