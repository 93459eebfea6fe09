/*
 * Makes a TextBlock show its full text as a tooltip only when the text is cut off, all through
 * bindings set up in the AutoTooltip change callback. Turning the flag on binds ToolTip to the
 * block's own Text, unless ToolTip is already data bound. It also binds ToolTipService.IsEnabled
 * through a multi-binding whose converter judges trimming from the TextBlock. Turning it off
 * clears the IsEnabled binding and the ToolTip binding, but only when that ToolTip binding points
 * at the block itself. The getter and setter only check for null and pass the value through.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Elvotix.Environment.TestTool.UI.Common.Converters;

namespace Elvotix.Environment.TestTool.UI.Common.Interactivity.Assists
{
    /// <summary>
    /// Shows the full text as a tooltip only while the TextBlock is trimmed.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class TextBlockAssist
    {
        #region Dependency properties

        /// <summary>
        /// The default is false, so the callback first runs when a block is set to true; setting
        /// the same value again does not run it.
        /// </summary>
        public static readonly DependencyProperty AutoTooltipProperty = DependencyProperty.RegisterAttached("AutoTooltip", typeof(bool), typeof(TextBlockAssist), new PropertyMetadata(BooleanBoxes.FalseBoxedValue, OnAutoTooltipPropertyChanged));

        [AttachedPropertyBrowsableForType(typeof(TextBlock))]

        public static bool GetAutoTooltip(DependencyObject dependencyObject)
        {
            if(dependencyObject == null)
                throw new ArgumentNullException(nameof(dependencyObject));

            return (bool)dependencyObject.GetValue(AutoTooltipProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(TextBlock))]
        public static void SetAutoTooltip(DependencyObject dependencyObject, bool value)
        {
            if(dependencyObject == null)
                throw new ArgumentNullException(nameof(dependencyObject));

            dependencyObject.SetValue(AutoTooltipProperty, BooleanBoxes.Box(value));
        }

        #endregion

        #region Private methods

        private static void OnAutoTooltipPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Elements that are not a TextBlock are ignored rather than rejected, so setting the
            // property on them has no effect.
            if(!(dependencyObject is TextBlock textBlock))
                return;

            if(((bool)e.NewValue))
            {
                // A tooltip the caller already bound is kept; only its enabled state is driven.
                if(!BindingOperations.IsDataBound(textBlock, FrameworkElement.ToolTipProperty))
                {
                    // Its Source is the TextBlock itself, which is the mark the false branch uses
                    // to find this binding later.
                    var bindingToolTip = new Binding
                    {
                        Source = textBlock,
                        Path = new PropertyPath(TextBlock.TextProperty)
                    };

                    BindingOperations.SetBinding(textBlock, FrameworkElement.ToolTipProperty, bindingToolTip);
                }

                // Text, ActualWidth and ActualHeight are bound only so the converter runs again
                // when any of them changes. The first binding passes the TextBlock itself to the
                // converter.
                var bindingToolTipEnabled = new MultiBinding
                {
                    Converter = TextBlockIsTrimmedConverter.Default
                };

                // With no Path, this binding yields the TextBlock object. The order of the four
                // Adds sets the index each value has in the converter's values array.
                bindingToolTipEnabled.Bindings.Add(new Binding
                {
                    Source = textBlock
                });

                bindingToolTipEnabled.Bindings.Add(new Binding
                {
                    Source = textBlock,
                    Path = new PropertyPath(TextBlock.TextProperty)
                });

                bindingToolTipEnabled.Bindings.Add(new Binding
                {
                    Source = textBlock,
                    Path = new PropertyPath(TextBlock.ActualWidthProperty)
                });

                bindingToolTipEnabled.Bindings.Add(new Binding
                {
                    Source = textBlock,
                    Path = new PropertyPath(TextBlock.ActualHeightProperty)
                });

                // Any earlier local value or binding on IsEnabled is replaced.
                BindingOperations.SetBinding(textBlock, ToolTipService.IsEnabledProperty, bindingToolTipEnabled);
            }
            else
            {
                // Only the tooltip binding set above, to the TextBlock itself, is cleared; one the
                // caller set is kept.
                if (BindingOperations.GetBinding(textBlock, FrameworkElement.ToolTipProperty)?.Source == textBlock)
                {
                    BindingOperations.ClearBinding(textBlock, FrameworkElement.ToolTipProperty);
                }

                // With the binding cleared, IsEnabled falls back to its default, so a kept caller
                // tooltip shows whether the text is trimmed or not.
                BindingOperations.ClearBinding(textBlock, ToolTipService.IsEnabledProperty);
            }
        }

        #endregion
    }
}
