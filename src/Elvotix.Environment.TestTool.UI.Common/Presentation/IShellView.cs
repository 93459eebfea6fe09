namespace Elvotix.Environment.TestTool.UI.Common.Presentation
{
    /// <summary>
    /// The main window, shown once the host has started.
    /// </summary>
    public interface IShellView
    {
        void Show();
    }
}
