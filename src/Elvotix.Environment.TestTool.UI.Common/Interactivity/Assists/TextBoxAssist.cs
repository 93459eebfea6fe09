/*
 * Attached property that makes a TextBox select all its text when it gains keyboard focus from
 * outside itself, whether by keyboard or by the first mouse click. Turning it on subscribes weak
 * PreviewGotKeyboardFocus and PreviewMouseLeftButtonDown handlers, and turning it off removes
 * them. The mouse handler focuses the box itself and marks the click handled, so the selection
 * made by the focus handler survives instead of being replaced by a caret placement.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Elvotix.Environment.TestTool.UI.Common.Utilities;
using Elvotix.Environment.TestTool.UI.Common.WeakEventManagers;
using static Elvotix.Environment.TestTool.UI.Common.WeakEventManagers.UIElementWeakEventManagers;

namespace Elvotix.Environment.TestTool.UI.Common.Interactivity.Assists
{
    public static class TextBoxAssist
    {
        #region Dependency properties

        /// <summary>
        /// Defaults to false; the callback runs only on an actual value change, so each box is
        /// subscribed at most once.
        /// </summary>
        public static readonly DependencyProperty SelectAllOnGotFocusProperty = DependencyProperty.RegisterAttached("SelectAllOnGotFocus", typeof(bool), typeof(TextBoxAssist), new PropertyMetadata(BooleanBoxes.FalseBoxedValue, OnSelectAllOnGotFocusPropertyChanged));

        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        public static bool GetSelectAllOnGotFocus(DependencyObject dependencyObject)
        {
            if(dependencyObject == null)
                throw new ArgumentNullException(nameof(dependencyObject));

            return (bool)dependencyObject.GetValue(SelectAllOnGotFocusProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        public static void SetSelectAllOnGotFocus(DependencyObject dependencyObject, bool value)
        {
            if(dependencyObject == null)
                throw new ArgumentNullException(nameof(dependencyObject));

            dependencyObject.SetValue(SelectAllOnGotFocusProperty, BooleanBoxes.Box(value));
        }

        #endregion Dependency properties

        #region Private methods

        private static void OnSelectAllOnGotFocusPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // The cast is unchecked: setting the property on anything other than a TextBox throws
            // InvalidCastException.
            var textBox = (TextBox)dependencyObject;

            if(((bool)e.NewValue))
            {
                PreviewGotKeyboardFocus.AddHandler(textBox, OnPreviewGotKeyboardFocus);

                PreviewMouseLeftButtonDown.AddHandler(textBox, OnPreviewMouseLeftButtonDown);
            }
            else
            {
                PreviewGotKeyboardFocus.RemoveHandler(textBox, OnPreviewGotKeyboardFocus);

                PreviewMouseLeftButtonDown.RemoveHandler(textBox, OnPreviewMouseLeftButtonDown);
            }
        }

        private static void OnPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textBox = (TextBox)sender;

            // Focus moving within the box, as decided by TreeHelper.IsDescendantOf, does not
            // reselect the text.
            if(TreeHelper.IsDescendantOf(e.OldFocus as DependencyObject, textBox))
                return;

            textBox.SelectAll();
        }

        private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var textBox = (TextBox)sender;

            // Once the box is focused, clicks pass through untouched, so the user can position the
            // caret or drag-select.
            if(textBox.IsKeyboardFocusWithin)
                return;

            textBox.Focus();

            e.Handled = true;
        }

        #endregion
    }
}
