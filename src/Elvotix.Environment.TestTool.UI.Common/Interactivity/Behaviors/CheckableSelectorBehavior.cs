/*
 * Lets a Selector show checkable wrappers in place of the raw items and keeps an attached
 * SelectedItems list in step with the check states. On attach, a ListSynchronizer copies
 * ItemsSource into a private collection and converts each item into a CheckableItem whose initial
 * state comes from SelectedItems. The Selector's ItemsSource is then bound to that collection.
 * Checking or unchecking a wrapper adds or removes its underlying item in SelectedItems, and Space
 * on a focused ListBoxItem toggles its wrapper.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Elvotix.Environment.TestTool.UI.Common.Utilities;
using static Elvotix.Environment.TestTool.UI.Common.WeakEventManagers.UIElementWeakEventManagers;
using Microsoft.Xaml.Behaviors;

namespace Elvotix.Environment.TestTool.UI.Common.Interactivity.Behaviors
{
    [ExcludeFromCodeCoverage]
    public sealed class CheckableSelectorBehavior : Behavior<Selector>
    {
        /// <summary>
        /// Registered on the behavior, not attached, and read only once in OnAttached; a null value
        /// at that point makes the ListSynchronizer constructor throw ArgumentNullException.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource",
                                        typeof(IList),
                                        typeof(CheckableSelectorBehavior));

        /// <summary>
        /// Attached to the Selector itself; every conversion and check change reads it afresh from
        /// AssociatedObject instead of caching it.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.RegisterAttached("SelectedItems",
                                                typeof(IList),
                                                typeof(CheckableSelectorBehavior));

        /// <summary>
        /// Target list of the synchronizer and the collection the Selector actually displays; it
        /// holds only CheckableItem wrappers.
        /// </summary>
        private readonly ObservableCollection<CheckableItem> _items;
        private ListSynchronizer? _itemsSynchronizer;

        public CheckableSelectorBehavior()
        {
            _items = new ObservableCollection<CheckableItem>();
        }

        public IList? ItemsSource
        {
            get => (IList) GetValue(ItemsSourceProperty)!;
            set => SetValue(ItemsSourceProperty, value);
        }

        [AttachedPropertyBrowsableForType(typeof(Selector))]
        public static IList GetSelectedItems(DependencyObject dependencyObject)
        {
            if (dependencyObject is null)
                throw new ArgumentNullException(nameof(dependencyObject));

            return (IList) dependencyObject.GetValue(SelectedItemsProperty)!;
        }

        [AttachedPropertyBrowsableForType(typeof(Selector))]
        public static void SetSelectedItems(DependencyObject dependencyObject, IList value)
        {
            if (dependencyObject is null)
                throw new ArgumentNullException(nameof(dependencyObject));

            dependencyObject.SetValue(SelectedItemsProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Replacing ItemsSource after this point does not rebuild the wrapped list, since
            // there is no change callback.
            _itemsSynchronizer = new ListSynchronizer(ItemsSource!, _items, CheckableItemConverter);
            _itemsSynchronizer.StartSynchronizing();

            // The Selector's own ItemsSource is replaced by the wrappers, so each ListBoxItem gets
            // a CheckableItem as DataContext, which the Space handler depends on.
            AssociatedObject.SetBinding(ItemsControl.ItemsSourceProperty, new Binding
            {
                Source = _items
            });

            PreviewKeyDown.AddHandler(AssociatedObject, OnSelectorPreviewKeyDown);
        }

        protected override void OnDetaching()
        {
            PreviewKeyDown.RemoveHandler(AssociatedObject, OnSelectorPreviewKeyDown);
            _itemsSynchronizer?.StopSynchronizing();
            base.OnDetaching();
        }

        private object CheckableItemConverter(object item)
        {
            var selectedItems = GetSelectedItems(AssociatedObject);
            var converted = new CheckableItem(item)
            {
                IsChecked = selectedItems is not null && selectedItems.Contains(item)
            };

            // Subscribed only after IsChecked is initialised, so the initial state is not echoed
            // back into SelectedItems; the weak subscription does not keep the behavior alive.
            PropertyChangedEventManager.AddHandler(converted, OnCheckableItemPropertyChanged, nameof(CheckableItem.IsChecked));

            return converted;
        }

        private void OnCheckableItemPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // With no SelectedItems attached, a check change affects only the wrapper.
            var selectedItems = GetSelectedItems(AssociatedObject);
            if (selectedItems is null)
                return;

            if (e.PropertyName == nameof(CheckableItem.IsChecked))
            {
                var item = (CheckableItem) sender!;

                if (item.IsChecked)
                {
                    selectedItems.Add(item.Item);
                }
                else
                {
                    selectedItems.Remove(item.Item);
                }
            }
        }

        private void OnSelectorPreviewKeyDown(object? sender, KeyEventArgs e)
        {
            if (e.Key != Key.Space)
                return;

            // Only counts when the ListBoxItem itself is the original source; Space pressed inside
            // a child control such as a text box is ignored.
            if (e.OriginalSource is not ListBoxItem listBoxItem
                || listBoxItem.DataContext is not CheckableItem model)
            {
                return;
            }

            model.IsChecked = !model.IsChecked;
            // Marking the preview event handled stops the Selector's own Space handling from also
            // running.
            e.Handled = true;
        }
    }
}
