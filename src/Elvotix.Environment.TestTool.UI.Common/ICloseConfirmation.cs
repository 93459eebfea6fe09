using System.Threading.Tasks;

namespace Elvotix.Environment.TestTool.UI.Common
{
    /// <summary>
    /// Implemented by views or view models that may refuse to close, e.g. after asking the user.
    /// </summary>
    public interface ICloseConfirmation
    {
        Task<bool> CanCloseAsync();
    }
}
