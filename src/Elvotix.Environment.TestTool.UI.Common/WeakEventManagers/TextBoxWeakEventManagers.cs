/*
 * Wraps two TextBox events in weak event managers, each adding the inherited DeliverEvent in
 * StartListening and removing it in StopListening, so the text box keeps no reference to
 * listeners.
 */
using System.Windows;
using System.Windows.Controls;

namespace Elvotix.Environment.TestTool.UI.Common.WeakEventManagers
{
    public static class TextBoxWeakEventManagers
    {
        /// <summary>
        /// SelectionChanged fires with plain RoutedEventArgs, which says only that the selection
        /// moved.
        /// </summary>
        public sealed class SelectionChanged : WeakEventManagerBase<SelectionChanged, TextBox, RoutedEventArgs>
        {
            protected override void StartListening(TextBox source)
            {
                source.SelectionChanged += DeliverEvent;
            }

            protected override void StopListening(TextBox source)
            {
                source.SelectionChanged -= DeliverEvent;
            }
        }

        /// <summary>
        /// TextChangedEventArgs describes the changes made to the text.
        /// </summary>
        public sealed class TextChanged : WeakEventManagerBase<TextChanged, TextBox, TextChangedEventArgs>
        {
            protected override void StartListening(TextBox source)
            {
                source.TextChanged += DeliverEvent;
            }

            protected override void StopListening(TextBox source)
            {
                source.TextChanged -= DeliverEvent;
            }
        }
    }
}
