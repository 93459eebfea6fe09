namespace Elvotix.Environment.TestTool.UI.Common.Presentation.Wizard
{
    /// <summary>
    /// The side of a step the wizard reads when leaving it. T is covariant so that every step can
    /// be held as IPreviousStep&lt;object&gt;.
    /// </summary>
    public interface IPreviousStep<out T>
    {
        bool IsTransient { get; }

        bool CanProceed { get; }

        T GetResult();
    }
}
