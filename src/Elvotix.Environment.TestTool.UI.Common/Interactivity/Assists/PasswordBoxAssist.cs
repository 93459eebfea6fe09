/*
 * Attached properties that let a PasswordBox's Password, which is not a dependency property, be
 * data-bound, plus an option to select all text on focus. Setting BindPassword to true subscribes
 * a weak PasswordChanged handler. User edits flow from Password into BoundPassword, and new
 * BoundPassword values from the binding flow back into Password. The private UpdatingPassword
 * flag, stored on each box, marks writes that come from the box itself, so OnBoundPasswordChanged
 * does not echo them back. SelectAllOnGotFocus subscribes weak focus and mouse handlers that
 * select the whole password when focus arrives from outside the box.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Elvotix.Environment.TestTool.UI.Common.Utilities;
using Elvotix.Environment.TestTool.UI.Common.WeakEventManagers;
using static Elvotix.Environment.TestTool.UI.Common.WeakEventManagers.PasswordBoxWeakEventManagers;
using static Elvotix.Environment.TestTool.UI.Common.WeakEventManagers.UIElementWeakEventManagers;

namespace Elvotix.Environment.TestTool.UI.Common.Interactivity.Assists
{
    [ExcludeFromCodeCoverage]
    public static class PasswordBoxAssist
    {
        #region Dependency properties

        /// <summary>
        /// Must be true for BoundPassword changes to reach the box; defaults to false.
        /// </summary>
        public static readonly DependencyProperty BindPassword = DependencyProperty.RegisterAttached("BindPassword", typeof(bool), typeof(PasswordBoxAssist), new PropertyMetadata(BooleanBoxes.FalseBoxedValue, OnBindPasswordChanged));

        /// <summary>
        /// Defaults to an empty string; registered with plain PropertyMetadata, so a binding that
        /// should receive user edits has to ask for TwoWay mode itself.
        /// </summary>
        public static readonly DependencyProperty BoundPassword = DependencyProperty.RegisterAttached("BoundPassword", typeof(string), typeof(PasswordBoxAssist), new PropertyMetadata(string.Empty, OnBoundPasswordChanged));

        public static readonly DependencyProperty SelectAllOnGotFocusProperty = DependencyProperty.RegisterAttached("SelectAllOnGotFocus", typeof(bool), typeof(PasswordBoxAssist), new PropertyMetadata(BooleanBoxes.FalseBoxedValue, OnSelectAllOnGotFocusPropertyChanged));

        /// <summary>
        /// Re-entrancy guard that is true only while HandlePasswordChanged copies the box's
        /// password into BoundPassword.
        /// </summary>
        private static readonly DependencyProperty UpdatingPassword = DependencyProperty.RegisterAttached("UpdatingPassword", typeof(bool), typeof(PasswordBoxAssist), new PropertyMetadata(BooleanBoxes.FalseBoxedValue));

        [AttachedPropertyBrowsableForType(typeof(PasswordBox))]
        public static void SetBindPassword(DependencyObject dependencyObject, bool value)
        {
            if(dependencyObject == null)
                throw new ArgumentNullException(nameof(dependencyObject));

            dependencyObject.SetValue(BindPassword, BooleanBoxes.Box(value));
        }

        [AttachedPropertyBrowsableForType(typeof(PasswordBox))]
        public static bool GetBindPassword(DependencyObject dependencyObject)
        {
            if(dependencyObject == null)
                throw new ArgumentNullException(nameof(dependencyObject));

            return (bool)dependencyObject.GetValue(BindPassword);
        }

        [AttachedPropertyBrowsableForType(typeof(PasswordBox))]
        public static string GetBoundPassword(DependencyObject dependencyObject)
        {
            if(dependencyObject == null)
                throw new ArgumentNullException(nameof(dependencyObject));

            return (string)dependencyObject.GetValue(BoundPassword);
        }

        [AttachedPropertyBrowsableForType(typeof(PasswordBox))]
        public static void SetBoundPassword(DependencyObject dependencyObject, string value)
        {
            if(dependencyObject == null)
                throw new ArgumentNullException(nameof(dependencyObject));

            dependencyObject.SetValue(BoundPassword, value);
        }

        [AttachedPropertyBrowsableForType(typeof(PasswordBox))]
        public static bool GetSelectAllOnGotFocus(DependencyObject dependencyObject)
        {
            if(dependencyObject == null)
                throw new ArgumentNullException(nameof(dependencyObject));

            return (bool)dependencyObject.GetValue(SelectAllOnGotFocusProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(PasswordBox))]
        public static void SetSelectAllOnGotFocus(DependencyObject dependencyObject, bool value)
        {
            if(dependencyObject == null)
                throw new ArgumentNullException(nameof(dependencyObject));

            dependencyObject.SetValue(SelectAllOnGotFocusProperty, BooleanBoxes.Box(value));
        }

        #endregion Dependency properties

        #region Private methods

        private static void OnBoundPasswordChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // The cast is unchecked, so these properties may only be set on a PasswordBox;
            // anything else throws InvalidCastException.
            var passwordBox = (PasswordBox)dependencyObject;

            // A BoundPassword value that arrives while BindPassword is still false is dropped and
            // is not replayed when BindPassword later becomes true, so the order of setting
            // matters.
            if(!GetBindPassword(passwordBox) || GetUpdatingPassword(passwordBox))
                return;

            // The handler is detached while Password is assigned, so the PasswordChanged raised by
            // that assignment does not write BoundPassword back; it is reattached afterwards.
            PasswordChanged.RemoveHandler(passwordBox, HandlePasswordChanged);

            var newValue = (string)e.NewValue;

            passwordBox.Password = newValue;

            PasswordChanged.AddHandler(passwordBox, HandlePasswordChanged);
        }

        private static void OnBindPasswordChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = (PasswordBox)dependencyObject;

            // Removing before a possible add keeps at most one subscription per box, and setting
            // false leaves none.
            PasswordChanged.RemoveHandler(passwordBox, HandlePasswordChanged);

            if(((bool)e.NewValue))
            {
                PasswordChanged.AddHandler(passwordBox, HandlePasswordChanged);
            }
        }

        private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = (PasswordBox)sender;

            // The flag brackets the write because SetBoundPassword runs OnBoundPasswordChanged
            // synchronously; with the flag set, that callback returns early instead of assigning
            // the same text back into the box.
            SetUpdatingPassword(passwordBox, true);

            SetBoundPassword(passwordBox, passwordBox.Password);
           
            SetUpdatingPassword(passwordBox, false);
        }

        private static bool GetUpdatingPassword(DependencyObject dp)
        {
            return (bool)dp.GetValue(UpdatingPassword);
        }

        private static void SetUpdatingPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(UpdatingPassword, BooleanBoxes.Box(value));
        }

        private static void OnSelectAllOnGotFocusPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = (PasswordBox)dependencyObject;

            // Change callbacks run only when the value actually changes, so true does not
            // subscribe the same box twice from here.
            if(((bool)e.NewValue))
            {
                PreviewGotKeyboardFocus.AddHandler(passwordBox, OnPreviewGotKeyboardFocus);

                PreviewMouseLeftButtonDown.AddHandler(passwordBox, OnPreviewMouseLeftButtonDown);
            }
            else
            {
                PreviewGotKeyboardFocus.RemoveHandler(passwordBox, OnPreviewGotKeyboardFocus);

                PreviewMouseLeftButtonDown.RemoveHandler(passwordBox, OnPreviewMouseLeftButtonDown);
            }
        }

        private static void OnPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var passwordBox = (PasswordBox)sender;

            // Focus that was already inside the box, as decided by TreeHelper.IsDescendantOf,
            // leaves the selection untouched; focus coming from elsewhere selects all.
            if(TreeHelper.IsDescendantOf(e.OldFocus as DependencyObject, passwordBox))
                return;

            passwordBox.SelectAll();
        }

        private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var passwordBox = (PasswordBox)sender;

            // Once the box has focus, clicks pass through normally so the caret can be placed.
            if(passwordBox.IsKeyboardFocusWithin)
                return;

            // On the first click the box is focused explicitly and the click is swallowed, so the
            // mouse does not replace the select-all made by the focus handler with a caret
            // placement.
            passwordBox.Focus();

            e.Handled = true;
        }

        #endregion
    }
}
