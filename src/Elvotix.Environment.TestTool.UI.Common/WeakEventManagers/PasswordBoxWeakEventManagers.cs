/*
 * Wraps PasswordBox.PasswordChanged in a weak event manager, attaching and detaching the inherited
 * DeliverEvent so the box references the manager instead of each listener.
 */
using System.Windows;
using System.Windows.Controls;

namespace Elvotix.Environment.TestTool.UI.Common.WeakEventManagers
{
    public static class PasswordBoxWeakEventManagers
    {
        /// <summary>
        /// The source type is PasswordBox, so only password boxes can be passed as source.
        /// </summary>
        public sealed class PasswordChanged : WeakEventManagerBase<PasswordChanged, PasswordBox, RoutedEventArgs>
        {
            protected override void StartListening(PasswordBox source)
            {
                source.PasswordChanged += DeliverEvent;
            }

            protected override void StopListening(PasswordBox source)
            {
                source.PasswordChanged -= DeliverEvent;
            }
        }
    }
}
