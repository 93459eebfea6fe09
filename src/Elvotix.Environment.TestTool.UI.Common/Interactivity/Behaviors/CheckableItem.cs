/*
 * Wraps any item with a checked flag whose changes raise property-changed notifications through
 * SetProperty, so views and listeners can track the check state.
 */
using Elvotix.Environment.TestTool.Common;

namespace Elvotix.Environment.TestTool.UI.Common.Interactivity.Behaviors
{
    public sealed class CheckableItem
        : BindableBase
    {
        private bool _isChecked;

        public CheckableItem(object? item)
        {
            Item = item;
        }

        public object? Item { get; }

        public bool IsChecked
        {
            get => _isChecked;
            set => this.SetProperty(ref _isChecked, value);
        }
    }
}
