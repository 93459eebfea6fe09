/*
 * Behavior that filters and case-converts text typed or pasted into a TextBox. Each character must
 * match the ValidCharsMask regular expression on its own, and TextInputMode can force upper or
 * lower case. OnAttached hooks preview text input, preview key down and pasting handlers on the
 * associated TextBox, and OnDetaching removes the same three. Space is checked in the key handler
 * as well as in text input.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Elvotix.Environment.TestTool.UI.Common.Interactivity.Behaviors
{
    [ExcludeFromCodeCoverage]
    public sealed class TextBoxBehavior : Behavior<TextBox>
    {
        #region Dependency properties
        public static readonly DependencyProperty TextInputModeProperty =
            DependencyProperty.Register("TextInputMode", typeof(TextInputModes), typeof(TextBoxBehavior),
                new PropertyMetadata(TextInputModes.Default));

        public TextInputModes TextInputMode
        {
            get => (TextInputModes)GetValue(TextInputModeProperty);
            set => SetValue(TextInputModeProperty, value);
        }

        /// <summary>
        /// The regex is tested against one character at a time, so it should describe a single
        /// allowed character; e.g. [0-9A-F] lets '7' through and rejects 'g'. Null or empty
        /// disables filtering.
        /// </summary>
        public static readonly DependencyProperty ValidCharsMaskProperty =
            DependencyProperty.Register("ValidCharsMask", typeof(string), typeof(TextBoxBehavior), new PropertyMetadata(null));

        public string ValidCharsMask
        {
            get => (string)GetValue(ValidCharsMaskProperty);
            set => SetValue(ValidCharsMaskProperty, value);
        }

        #endregion

        #region Constructors

        public TextBoxBehavior()
        { }

        #endregion

        #region Private methods

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key;

            // With Alt held, the real key is reported in SystemKey, so it is unwrapped before the
            // test for Space.
            if(key == Key.System)
            {
                key = e.SystemKey;
            }

            if(key == Key.Space && !string.IsNullOrEmpty(ValidCharsMask))
            {
                // A space is blocked by marking the key handled when the mask does not match a
                // single space.
                if(!Regex.IsMatch(" ", ValidCharsMask, RegexOptions.Compiled))
                {
                    e.Handled = true;

                    return;
                }
            }
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if(!(sender is TextBox textBox))
                return;

            // Each character of the composed text is tested separately, and one failing character
            // rejects the whole input.
            if(!string.IsNullOrEmpty(ValidCharsMask) && e.Text.Any(c => !Regex.IsMatch(c.ToString(), ValidCharsMask, RegexOptions.Compiled)))
            {
                e.Handled = true;

                return;
            }

            string newText;

            switch(TextInputMode)
            {
                case TextInputModes.UpperCase:
                    newText = e.Text.ToUpperInvariant();
                    break;
                case TextInputModes.LoweCase:
                    newText = e.Text.ToLowerInvariant();
                    break;
                default:
                    newText = e.Text;
                    break;
            }

            // When case conversion changed the text, the original input is cancelled and a new
            // composition with the converted text is started on the box, e.g. 'a' in UpperCase
            // mode becomes 'A'. That composition passes through this handler again, but its text
            // is already converted, so it is accepted as is rather than re-issued.
            if(newText != e.Text)
            {
                e.Handled = true;

                TextCompositionManager.StartComposition(new TextComposition(InputManager.Current, textBox, newText));
            }
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            // Both the system clipboard and the pasted data object must carry text; otherwise the
            // paste goes ahead unfiltered.
            if(!Clipboard.ContainsText() || !e.DataObject.GetDataPresent(DataFormats.UnicodeText))
                return;

            var origText = (string)e.DataObject.GetData(DataFormats.UnicodeText);

            if(origText == null)
                return;

            // One invalid character cancels the whole paste rather than being stripped, e.g. mask
            // [0-9] rejects pasting "12a".
            if(!string.IsNullOrEmpty(ValidCharsMask) && origText.Any(c => !Regex.IsMatch(c.ToString(), ValidCharsMask, RegexOptions.Compiled)))
            {
                e.CancelCommand();

                return;
            }

            // A converted paste replaces the data object, which then carries only UnicodeText;
            // Default mode leaves the paste unchanged.
            switch(TextInputMode)
            {
                case TextInputModes.UpperCase:
                    e.DataObject = new DataObject(DataFormats.UnicodeText, origText.ToUpperInvariant());
                    break;
                case TextInputModes.LoweCase:
                    e.DataObject = new DataObject(DataFormats.UnicodeText, origText.ToLowerInvariant());
                    break;
            }
        }

        #endregion

        #region Base overrides
        protected override void OnAttached()
        {
            base.OnAttached();

            // The handlers are attached through the static helper classes, and OnDetaching must
            // remove the same three.
            TextCompositionManager.AddPreviewTextInputHandler(AssociatedObject, OnPreviewTextInput);

            Keyboard.AddPreviewKeyDownHandler(AssociatedObject, OnPreviewKeyDown);

            DataObject.AddPastingHandler(AssociatedObject, OnPasting);
        }

        protected override void OnDetaching()
        {
            TextCompositionManager.RemovePreviewTextInputHandler(AssociatedObject, OnPreviewTextInput);

            Keyboard.RemovePreviewKeyDownHandler(AssociatedObject, OnPreviewKeyDown);

            DataObject.RemovePastingHandler(AssociatedObject, OnPasting);

            base.OnDetaching();
        }

        /// <summary>
        /// Freezable requires CreateInstanceCore to return a new instance of the concrete type; it
        /// is used when the behavior is cloned.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new TextBoxBehavior();
        }

        #endregion
    }
}
