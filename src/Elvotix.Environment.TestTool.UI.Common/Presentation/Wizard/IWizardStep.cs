namespace Elvotix.Environment.TestTool.UI.Common.Presentation.Wizard
{
    /// <summary>
    /// A step that receives TInput from the step before it and hands TOutput to the one after.
    /// </summary>
    public interface IWizardStep<TInput, TOutput>
        : INextStep<TInput>,
          IPreviousStep<TOutput>
        where TInput : class
        where TOutput : class
    {
    }
}
