/*
 * Wraps events of FrameworkElement in weak event managers, one nested sealed class per event. Each
 * class passes itself as the first type argument of WeakEventManagerBase, so every event gets a
 * manager type of its own, and also names the source type and the event's argument type.
 * StartListening adds the inherited DeliverEvent to the element's event and StopListening removes
 * that same handler, so the element holds a reference to the manager rather than to the listeners.
 * Both methods of a pair must name the same event, or the handler stays attached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Elvotix.Environment.TestTool.UI.Common.WeakEventManagers
{
    public static class FrameworkElementWeakEventManagers
    {
        /// <summary>
        /// ContextMenuClosing and ContextMenuOpening share ContextMenuEventArgs, so the argument
        /// type alone does not tell them apart; the manager class does.
        /// </summary>
        public sealed class ContextMenuClosing : WeakEventManagerBase<ContextMenuClosing, FrameworkElement, ContextMenuEventArgs>
        {
            protected override void StartListening(FrameworkElement source)
            {
                source.ContextMenuClosing += DeliverEvent;
            }

            protected override void StopListening(FrameworkElement source)
            {
                source.ContextMenuClosing -= DeliverEvent;
            }
        }

        public sealed class ContextMenuOpening : WeakEventManagerBase<ContextMenuOpening, FrameworkElement, ContextMenuEventArgs>
        {
            protected override void StartListening(FrameworkElement source)
            {
                source.ContextMenuOpening += DeliverEvent;
            }

            protected override void StopListening(FrameworkElement source)
            {
                source.ContextMenuOpening -= DeliverEvent;
            }
        }

        /// <summary>
        /// Initialized is a plain CLR event, so its argument type is System.EventArgs rather than a
        /// routed argument type.
        /// </summary>
        public sealed class Initialized : WeakEventManagerBase<Initialized, FrameworkElement, System.EventArgs>
        {
            protected override void StartListening(FrameworkElement source)
            {
                source.Initialized += DeliverEvent;
            }

            protected override void StopListening(FrameworkElement source)
            {
                source.Initialized -= DeliverEvent;
            }
        }

        /// <summary>
        /// Loaded and Unloaded are routed events that deliver RoutedEventArgs, and an element can
        /// raise them more than once as it enters and leaves the tree.
        /// </summary>
        public sealed class Loaded : WeakEventManagerBase<Loaded, FrameworkElement, RoutedEventArgs>
        {
            protected override void StartListening(FrameworkElement source)
            {
                source.Loaded += DeliverEvent;
            }

            protected override void StopListening(FrameworkElement source)
            {
                source.Loaded -= DeliverEvent;
            }
        }

        /// <summary>
        /// As with the other managers here, only the event name and argument type change from one
        /// class to the next.
        /// </summary>
        public sealed class RequestBringIntoView : WeakEventManagerBase<RequestBringIntoView, FrameworkElement, RequestBringIntoViewEventArgs>
        {
            protected override void StartListening(FrameworkElement source)
            {
                source.RequestBringIntoView += DeliverEvent;
            }

            protected override void StopListening(FrameworkElement source)
            {
                source.RequestBringIntoView -= DeliverEvent;
            }
        }

        /// <summary>
        /// SizeChangedEventArgs carries the element's previous and new size.
        /// </summary>
        public sealed class SizeChanged : WeakEventManagerBase<SizeChanged, FrameworkElement, SizeChangedEventArgs>
        {
            protected override void StartListening(FrameworkElement source)
            {
                source.SizeChanged += DeliverEvent;
            }

            protected override void StopListening(FrameworkElement source)
            {
                source.SizeChanged -= DeliverEvent;
            }
        }

        /// <summary>
        /// SourceUpdated and TargetUpdated both carry DataTransferEventArgs, and WPF raises them
        /// only for bindings that set NotifyOnSourceUpdated or NotifyOnTargetUpdated.
        /// </summary>
        public sealed class SourceUpdated : WeakEventManagerBase<SourceUpdated, FrameworkElement, DataTransferEventArgs>
        {
            protected override void StartListening(FrameworkElement source)
            {
                source.SourceUpdated += DeliverEvent;
            }

            protected override void StopListening(FrameworkElement source)
            {
                source.SourceUpdated -= DeliverEvent;
            }
        }

        public sealed class TargetUpdated : WeakEventManagerBase<TargetUpdated, FrameworkElement, DataTransferEventArgs>
        {
            protected override void StartListening(FrameworkElement source)
            {
                source.TargetUpdated += DeliverEvent;
            }

            protected override void StopListening(FrameworkElement source)
            {
                source.TargetUpdated -= DeliverEvent;
            }
        }

        /// <summary>
        /// ToolTipClosing and ToolTipOpening share ToolTipEventArgs, like the context menu pair
        /// above.
        /// </summary>
        public sealed class ToolTipClosing : WeakEventManagerBase<ToolTipClosing, FrameworkElement, ToolTipEventArgs>
        {
            protected override void StartListening(FrameworkElement source)
            {
                source.ToolTipClosing += DeliverEvent;
            }

            protected override void StopListening(FrameworkElement source)
            {
                source.ToolTipClosing -= DeliverEvent;
            }
        }

        public sealed class ToolTipOpening : WeakEventManagerBase<ToolTipOpening, FrameworkElement, ToolTipEventArgs>
        {
            protected override void StartListening(FrameworkElement source)
            {
                source.ToolTipOpening += DeliverEvent;
            }

            protected override void StopListening(FrameworkElement source)
            {
                source.ToolTipOpening -= DeliverEvent;
            }
        }

        /// <summary>
        /// Unloaded mirrors Loaded with the same RoutedEventArgs type, but the two are separate
        /// managers, so listeners for one are not told of the other.
        /// </summary>
        public sealed class Unloaded : WeakEventManagerBase<Unloaded, FrameworkElement, RoutedEventArgs>
        {
            protected override void StartListening(FrameworkElement source)
            {
                source.Unloaded += DeliverEvent;
            }

            protected override void StopListening(FrameworkElement source)
            {
                source.Unloaded -= DeliverEvent;
            }
        }
    }
}
