namespace Elvotix.Environment.TestTool.UI.Common.Presentation.Wizard
{
    /// <summary>
    /// The side of a step the wizard feeds when entering it; Assign returns whether the input was
    /// accepted.
    /// </summary>
    public interface INextStep<in T>
    {
        bool Assign(T input);
    }
}
