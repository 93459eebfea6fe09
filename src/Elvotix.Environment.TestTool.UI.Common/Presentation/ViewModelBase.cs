/*
 * Abstract base for view models that adds nothing to BindableBase's change notification.
 */
using Elvotix.Environment.TestTool.Common;

namespace Elvotix.Environment.TestTool.UI.Common.Presentation
{
    public abstract class ViewModelBase
        : BindableBase
    {
        protected ViewModelBase()
        {
        }
    }
}
