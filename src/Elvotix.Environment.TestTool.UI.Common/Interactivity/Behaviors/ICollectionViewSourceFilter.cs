using System;

namespace Elvotix.Environment.TestTool.UI.Common.Interactivity.Behaviors
{
    /// <summary>
    /// Filter applied by CollectionViewSourceFilterBehavior; Refresh asks the view to filter again.
    /// </summary>
    public interface ICollectionViewSourceFilter
    {
        event EventHandler? Refresh;

        bool Match(object? item);
    }
}
