/*
 * Base for typed view filters: a derived class implements the typed Match and calls OnRefresh when
 * its criteria change, raising Refresh so the bound view filters again. The object overload casts
 * each item to TItem, so an item of another type throws InvalidCastException.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Elvotix.Environment.TestTool.Common;
using Elvotix.Environment.TestTool.Common.Primitives;

namespace Elvotix.Environment.TestTool.UI.Common.Interactivity.Behaviors
{
    [ExcludeFromCodeCoverage]
    public abstract class CollectionViewSourceFilterBase<TItem>
        : BindableBase,
          ICollectionViewSourceFilter,
          IItemFilter<object?>
    {
        public event EventHandler? Refresh;

        protected virtual void OnRefresh()
        {
            Refresh?.Invoke(this, EventArgs.Empty);
        }

        public bool Match(object? item) => Match((TItem) item!);

        protected abstract bool Match(TItem item);
    }
}
