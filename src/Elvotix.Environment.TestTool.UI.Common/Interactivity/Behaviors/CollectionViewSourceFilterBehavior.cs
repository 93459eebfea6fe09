/*
 * Plugs an ICollectionViewSourceFilter into a CollectionViewSource. The source's Filter event asks
 * the filter to Match each item, and the filter's Refresh event makes the view filter again.
 * OnAttached and OnDetaching hook the filter present at those times, and the property callback
 * moves the Refresh handler when the filter is swapped.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using Microsoft.Xaml.Behaviors;

namespace Elvotix.Environment.TestTool.UI.Common.Interactivity.Behaviors
{
    [ExcludeFromCodeCoverage]
    public class CollectionViewSourceFilterBehavior
        : Behavior<CollectionViewSource>
    {
        /// <summary>
        /// The metadata callback forwards to the virtual instance overload, so derived behaviors
        /// can react to filter changes.
        /// </summary>
        public static readonly DependencyProperty FilterProperty =
            DependencyProperty.Register("Filter",
                                        typeof(ICollectionViewSourceFilter),
                                        typeof(CollectionViewSourceFilterBehavior),
                                        new PropertyMetadata(OnFilterPropertyChanged));

        public ICollectionViewSourceFilter? Filter
        {
            get => (ICollectionViewSourceFilter) GetValue(FilterProperty)!;
            set => SetValue(FilterProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Filter += OnCollectionViewSourceFilter;

            if (Filter is not null)
            {
                Filter.Refresh += OnFilterRefresh;
            }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Filter -= OnCollectionViewSourceFilter;

            // A detached behavior is no longer kept alive or refreshed by its filter.
            if (Filter is not null)
            {
                Filter.Refresh -= OnFilterRefresh;
            }

            base.OnDetaching();
        }

        /// <summary>
        /// Handlers move from the old filter to the new one so a replaced filter can no longer
        /// refresh this view; before attaching, OnAttached subscribes instead.
        /// </summary>
        protected virtual void OnFilterPropertyChanged(ICollectionViewSourceFilter? oldFilter,
                                                       ICollectionViewSourceFilter? newFilter)
        {
            if (oldFilter is not null)
            {
                oldFilter.Refresh -= OnFilterRefresh;
            }

            // Before attaching, AssociatedObject is null; subscribing here as well would give the
            // filter two handlers once OnAttached subscribes.
            if (newFilter is not null && AssociatedObject is not null)
            {
                newFilter.Refresh += OnFilterRefresh;
            }

            // Also runs when Filter is set before attaching, when there is no view to refresh yet.
            Refresh();
        }

        private void Refresh() => AssociatedObject?.View?.Refresh();

        private void OnFilterRefresh(object? sender, EventArgs e) => Refresh();

        private void OnCollectionViewSourceFilter(object sender, FilterEventArgs e)
        {
            // With no filter, Accepted keeps its default of true, so every item stays visible.
            if (Filter is null)
                return;

            e.Accepted = Filter.Match(e.Item);
        }

        /// <summary>
        /// Static callback required by PropertyMetadata; the cast holds because the property is
        /// registered on this type.
        /// </summary>
        private static void OnFilterPropertyChanged(DependencyObject dependencyObject,
                                                    DependencyPropertyChangedEventArgs e)
        {
            ((CollectionViewSourceFilterBehavior) dependencyObject).OnFilterPropertyChanged((ICollectionViewSourceFilter?)e.OldValue!,
                                                                                            (ICollectionViewSourceFilter?)e.NewValue!);
        }
    }
}
