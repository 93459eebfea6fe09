namespace Elvotix.Environment.TestTool.UI.Common.Interactivity.Behaviors
{
    /// <summary>
    /// Case conversion applied by TextBoxBehavior to typed and pasted text.
    /// </summary>
    public enum TextInputModes
    {
        Default,
        UpperCase,
        LoweCase
    }
}
