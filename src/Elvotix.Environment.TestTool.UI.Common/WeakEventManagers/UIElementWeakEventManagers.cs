/*
 * Hooks UIElement input, focus, drag-and-drop, manipulation and layout events into weak event
 * managers, with one sealed nested class per event, each derived from the generic
 * WeakEventManagerBase. Each class passes itself as the first type argument, so any static state
 * in the base is kept apart per event by C# generic rules. Each class also passes UIElement as the
 * source type and the event's own args type. Each class supplies only the two protected hooks:
 * StartListening attaches the inherited DeliverEvent to one element's event, and StopListening
 * detaches it. The element's event therefore holds a delegate to DeliverEvent, not to the
 * listeners' own handlers. Every pair must name the same event on both lines, or a source stays
 * attached after listening stops.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Elvotix.Environment.TestTool.UI.Common.WeakEventManagers
{
	// ReSharper disable once InconsistentNaming
	public static class UIElementWeakEventManagers
	{
		// DragEnter
		public sealed class DragEnter : WeakEventManagerBase<DragEnter, UIElement, DragEventArgs>
		{
			/// <summary>
			/// DeliverEvent is passed as a method group and attached to events of many delegate
			/// types: DragEventHandler here, plain EventHandler for LayoutUpdated, and others
			/// below. This compiles only because its parameters accept every one of those args
			/// types. C# delegate contravariance allows that when they are declared as a base type
			/// such as EventArgs.
			/// </summary>
			protected override void StartListening(UIElement source) => source.DragEnter += DeliverEvent;
			/// <summary>
			/// Detaching works because `-=` with the same method group on the same manager instance
			/// builds a delegate equal to the one added. Removing a handler that was never attached
			/// leaves the event unchanged and throws nothing.
			/// </summary>
			protected override void StopListening(UIElement source) => source.DragEnter -= DeliverEvent;
		}

		// DragLeave
		public sealed class DragLeave : WeakEventManagerBase<DragLeave, UIElement, DragEventArgs>
		{
			/// <summary>
			/// On UIElement's routed events, `+=` attaches without handledEventsToo. If an element
			/// earlier on the route marks the DragLeave args Handled, DeliverEvent is not called
			/// for this source at all.
			/// </summary>
			protected override void StartListening(UIElement source) => source.DragLeave += DeliverEvent;
			/// <summary>
			/// Each `-=` removes one attached copy. If StartListening ran twice for the same
			/// source, the event was attached twice, and two StopListening calls are needed before
			/// nothing is delivered.
			/// </summary>
			protected override void StopListening(UIElement source) => source.DragLeave -= DeliverEvent;
		}

		// DragOver
		public sealed class DragOver : WeakEventManagerBase<DragOver, UIElement, DragEventArgs>
		{
			/// <summary>
			/// DragOver is raised again and again while a drag moves over the element, so
			/// DeliverEvent and whatever it forwards to run once per raise for the whole time the
			/// drag stays here.
			/// </summary>
			protected override void StartListening(UIElement source) => source.DragOver += DeliverEvent;
			protected override void StopListening(UIElement source) => source.DragOver -= DeliverEvent;
		}

		// Drop
		public sealed class Drop : WeakEventManagerBase<Drop, UIElement, DragEventArgs>
		{
			/// <summary>
			/// The four drag managers and their four Preview counterparts share DragEventArgs. Only
			/// the manager class, not the args type, tells which stage of the drag a delivery came
			/// from.
			/// </summary>
			protected override void StartListening(UIElement source) => source.Drop += DeliverEvent;
			protected override void StopListening(UIElement source) => source.Drop -= DeliverEvent;
		}

		// GiveFeedback
		public sealed class GiveFeedback : WeakEventManagerBase<GiveFeedback, UIElement, GiveFeedbackEventArgs>
		{
			/// <summary>
			/// GiveFeedback is raised on the element where the drag began, not on the drop target.
			/// A source registered here only produces deliveries while it is itself the drag
			/// source.
			/// </summary>
			protected override void StartListening(UIElement source) => source.GiveFeedback += DeliverEvent;
			protected override void StopListening(UIElement source) => source.GiveFeedback -= DeliverEvent;
		}

		// GotFocus
		public sealed class GotFocus : WeakEventManagerBase<GotFocus, UIElement, RoutedEventArgs>
		{
			/// <summary>
			/// GotFocus carries plain RoutedEventArgs and follows logical focus. GotKeyboardFocus
			/// below follows keyboard focus. An element can gain logical focus inside an inactive
			/// focus scope without keyboard focus, so the two managers need not fire together.
			/// </summary>
			protected override void StartListening(UIElement source) => source.GotFocus += DeliverEvent;
			protected override void StopListening(UIElement source) => source.GotFocus -= DeliverEvent;
		}

		// GotKeyboardFocus
		public sealed class GotKeyboardFocus : WeakEventManagerBase<GotKeyboardFocus, UIElement, KeyboardFocusChangedEventArgs>
		{
			/// <summary>
			/// This event bubbles. A container registered as a source therefore also gets a
			/// delivery when any descendant gains keyboard focus, not only when the container
			/// itself does.
			/// </summary>
			protected override void StartListening(UIElement source) => source.GotKeyboardFocus += DeliverEvent;
			protected override void StopListening(UIElement source) => source.GotKeyboardFocus -= DeliverEvent;
		}

		// GotMouseCapture
		public sealed class GotMouseCapture : WeakEventManagerBase<GotMouseCapture, UIElement, MouseEventArgs>
		{
			/// <summary>
			/// Capture changes carry plain MouseEventArgs with no ChangedButton. Listeners that
			/// need button state must read it from the args' mouse device themselves.
			/// </summary>
			protected override void StartListening(UIElement source) => source.GotMouseCapture += DeliverEvent;
			protected override void StopListening(UIElement source) => source.GotMouseCapture -= DeliverEvent;
		}

		// GotStylusCapture
		public sealed class GotStylusCapture : WeakEventManagerBase<GotStylusCapture, UIElement, StylusEventArgs>
		{
			/// <summary>
			/// Capture is split into separate managers per device (mouse, stylus, touch) and per
			/// direction (got, lost). Observing every capture change on one element takes six
			/// registrations.
			/// </summary>
			protected override void StartListening(UIElement source) => source.GotStylusCapture += DeliverEvent;
			protected override void StopListening(UIElement source) => source.GotStylusCapture -= DeliverEvent;
		}

		// GotTouchCapture
		public sealed class GotTouchCapture : WeakEventManagerBase<GotTouchCapture, UIElement, TouchEventArgs>
		{
			/// <summary>
			/// TouchEventArgs identifies the touch device. With several fingers down, one element
			/// can get several GotTouchCapture deliveries, one per captured device.
			/// </summary>
			protected override void StartListening(UIElement source) => source.GotTouchCapture += DeliverEvent;
			protected override void StopListening(UIElement source) => source.GotTouchCapture -= DeliverEvent;
		}

		// KeyDown
		public sealed class KeyDown : WeakEventManagerBase<KeyDown, UIElement, KeyEventArgs>
		{
			/// <summary>
			/// Keys that an element on the route marks Handled never reach this manager. The
			/// PreviewKeyDown manager is attached to the tunneling counterpart, runs earlier on the
			/// route, and can still see them.
			/// </summary>
			protected override void StartListening(UIElement source) => source.KeyDown += DeliverEvent;
			protected override void StopListening(UIElement source) => source.KeyDown -= DeliverEvent;
		}

		// KeyUp
		public sealed class KeyUp : WeakEventManagerBase<KeyUp, UIElement, KeyEventArgs>
		{
			/// <summary>
			/// KeyUp shares KeyEventArgs with KeyDown and both Preview key managers, so nothing in
			/// the args alone says whether a delivery came from a press or a release.
			/// </summary>
			protected override void StartListening(UIElement source) => source.KeyUp += DeliverEvent;
			protected override void StopListening(UIElement source) => source.KeyUp -= DeliverEvent;
		}

		// LayoutUpdated
		public sealed class LayoutUpdated : WeakEventManagerBase<LayoutUpdated, UIElement, EventArgs>
		{
			/// <summary>
			/// LayoutUpdated is the only event here with plain EventArgs. It is a CLR event, not a
			/// routed one, so the Handled rule and routing order do not apply. WPF raises it after
			/// layout passes in general, not only when this source's own layout changed.
			/// </summary>
			protected override void StartListening(UIElement source) => source.LayoutUpdated += DeliverEvent;
			/// <summary>
			/// A leftover subscription here keeps DeliverEvent running after every layout pass of
			/// the application. Keep this line paired exactly with the one above.
			/// </summary>
			protected override void StopListening(UIElement source) => source.LayoutUpdated -= DeliverEvent;
		}

		// LostFocus
		public sealed class LostFocus : WeakEventManagerBase<LostFocus, UIElement, RoutedEventArgs>
		{
			/// <summary>
			/// LostFocus follows logical focus like GotFocus. Its RoutedEventArgs carry no hint of
			/// where focus went next.
			/// </summary>
			protected override void StartListening(UIElement source) => source.LostFocus += DeliverEvent;
			protected override void StopListening(UIElement source) => source.LostFocus -= DeliverEvent;
		}

		// LostKeyboardFocus
		public sealed class LostKeyboardFocus : WeakEventManagerBase<LostKeyboardFocus, UIElement, KeyboardFocusChangedEventArgs>
		{
			/// <summary>
			/// KeyboardFocusChangedEventArgs expose both OldFocus and NewFocus. A delivery from
			/// this manager alone tells where keyboard focus moved to.
			/// </summary>
			protected override void StartListening(UIElement source) => source.LostKeyboardFocus += DeliverEvent;
			protected override void StopListening(UIElement source) => source.LostKeyboardFocus -= DeliverEvent;
		}

		// LostMouseCapture
		public sealed class LostMouseCapture : WeakEventManagerBase<LostMouseCapture, UIElement, MouseEventArgs>
		{
			/// <summary>
			/// Mouse capture can be lost without a button release, for example when another element
			/// takes capture. Listeners tracking a drag gesture need this manager as well as the
			/// button-up managers.
			/// </summary>
			protected override void StartListening(UIElement source) => source.LostMouseCapture += DeliverEvent;
			protected override void StopListening(UIElement source) => source.LostMouseCapture -= DeliverEvent;
		}

		// LostStylusCapture
		public sealed class LostStylusCapture : WeakEventManagerBase<LostStylusCapture, UIElement, StylusEventArgs>
		{
			protected override void StartListening(UIElement source) => source.LostStylusCapture += DeliverEvent;
			protected override void StopListening(UIElement source) => source.LostStylusCapture -= DeliverEvent;
		}

		// LostTouchCapture
		public sealed class LostTouchCapture : WeakEventManagerBase<LostTouchCapture, UIElement, TouchEventArgs>
		{
			protected override void StartListening(UIElement source) => source.LostTouchCapture += DeliverEvent;
			protected override void StopListening(UIElement source) => source.LostTouchCapture -= DeliverEvent;
		}

		// ManipulationBoundaryFeedback
		public sealed class ManipulationBoundaryFeedback : WeakEventManagerBase<ManipulationBoundaryFeedback, UIElement, ManipulationBoundaryFeedbackEventArgs>
		{
			/// <summary>
			/// WPF raises manipulation events only on elements whose IsManipulationEnabled is true.
			/// Attaching here does not turn that on, so a source without it never produces
			/// deliveries.
			/// </summary>
			protected override void StartListening(UIElement source) => source.ManipulationBoundaryFeedback += DeliverEvent;
			protected override void StopListening(UIElement source) => source.ManipulationBoundaryFeedback -= DeliverEvent;
		}

		// ManipulationCompleted
		public sealed class ManipulationCompleted : WeakEventManagerBase<ManipulationCompleted, UIElement, ManipulationCompletedEventArgs>
		{
			/// <summary>
			/// A manipulation runs Starting, Started, Delta (repeated), InertiaStarting when the
			/// contact is released with velocity, then Completed. Each stage is its own manager and
			/// needs its own registration.
			/// </summary>
			protected override void StartListening(UIElement source) => source.ManipulationCompleted += DeliverEvent;
			protected override void StopListening(UIElement source) => source.ManipulationCompleted -= DeliverEvent;
		}

		// ManipulationDelta
		public sealed class ManipulationDelta : WeakEventManagerBase<ManipulationDelta, UIElement, ManipulationDeltaEventArgs>
		{
			/// <summary>
			/// ManipulationDelta is raised many times during one gesture, once per input update.
			/// Work triggered from DeliverEvent here runs at that rate.
			/// </summary>
			protected override void StartListening(UIElement source) => source.ManipulationDelta += DeliverEvent;
			protected override void StopListening(UIElement source) => source.ManipulationDelta -= DeliverEvent;
		}

		// ManipulationInertiaStarting
		public sealed class ManipulationInertiaStarting : WeakEventManagerBase<ManipulationInertiaStarting, UIElement, ManipulationInertiaStartingEventArgs>
		{
			/// <summary>
			/// InertiaStarting appears only when the gesture ends with movement. Delta deliveries
			/// may continue after it, until Completed arrives.
			/// </summary>
			protected override void StartListening(UIElement source) => source.ManipulationInertiaStarting += DeliverEvent;
			protected override void StopListening(UIElement source) => source.ManipulationInertiaStarting -= DeliverEvent;
		}

		// ManipulationStarted
		public sealed class ManipulationStarted : WeakEventManagerBase<ManipulationStarted, UIElement, ManipulationStartedEventArgs>
		{
			protected override void StartListening(UIElement source) => source.ManipulationStarted += DeliverEvent;
			protected override void StopListening(UIElement source) => source.ManipulationStarted -= DeliverEvent;
		}

		// ManipulationStarting
		public sealed class ManipulationStarting : WeakEventManagerBase<ManipulationStarting, UIElement, ManipulationStartingEventArgs>
		{
			/// <summary>
			/// ManipulationStarting is raised before Started. Its args are where the manipulation
			/// container and allowed modes are set, earlier than any other manager in this group
			/// sees the gesture.
			/// </summary>
			protected override void StartListening(UIElement source) => source.ManipulationStarting += DeliverEvent;
			protected override void StopListening(UIElement source) => source.ManipulationStarting -= DeliverEvent;
		}

		// MouseDown
		public sealed class MouseDown : WeakEventManagerBase<MouseDown, UIElement, MouseButtonEventArgs>
		{
			/// <summary>
			/// MouseButtonEventArgs carry ChangedButton. This one manager covers left, right,
			/// middle and extra buttons, unlike the button-specific managers further down.
			/// </summary>
			protected override void StartListening(UIElement source) => source.MouseDown += DeliverEvent;
			protected override void StopListening(UIElement source) => source.MouseDown -= DeliverEvent;
		}

		// MouseEnter
		public sealed class MouseEnter : WeakEventManagerBase<MouseEnter, UIElement, MouseEventArgs>
		{
			/// <summary>
			/// MouseEnter and MouseLeave are raised on each element the pointer enters or leaves
			/// rather than bubbling up. A container gets its own delivery only for crossing its own
			/// bounds.
			/// </summary>
			protected override void StartListening(UIElement source) => source.MouseEnter += DeliverEvent;
			protected override void StopListening(UIElement source) => source.MouseEnter -= DeliverEvent;
		}

		// MouseLeave
		public sealed class MouseLeave : WeakEventManagerBase<MouseLeave, UIElement, MouseEventArgs>
		{
			protected override void StartListening(UIElement source) => source.MouseLeave += DeliverEvent;
			protected override void StopListening(UIElement source) => source.MouseLeave -= DeliverEvent;
		}

		// MouseLeftButtonDown
		public sealed class MouseLeftButtonDown : WeakEventManagerBase<MouseLeftButtonDown, UIElement, MouseButtonEventArgs>
		{
			/// <summary>
			/// WPF raises MouseLeftButtonDown in response to MouseDown on the same element. One
			/// left click can reach both this manager and the MouseDown manager for the same
			/// source.
			/// </summary>
			protected override void StartListening(UIElement source) => source.MouseLeftButtonDown += DeliverEvent;
			protected override void StopListening(UIElement source) => source.MouseLeftButtonDown -= DeliverEvent;
		}

		// MouseLeftButtonUp
		public sealed class MouseLeftButtonUp : WeakEventManagerBase<MouseLeftButtonUp, UIElement, MouseButtonEventArgs>
		{
			protected override void StartListening(UIElement source) => source.MouseLeftButtonUp += DeliverEvent;
			protected override void StopListening(UIElement source) => source.MouseLeftButtonUp -= DeliverEvent;
		}

		// MouseMove
		public sealed class MouseMove : WeakEventManagerBase<MouseMove, UIElement, MouseEventArgs>
		{
			/// <summary>
			/// MouseMove fires for every pointer movement over the element, and also over its
			/// children because it bubbles. This is among the busiest managers in the file.
			/// </summary>
			protected override void StartListening(UIElement source) => source.MouseMove += DeliverEvent;
			protected override void StopListening(UIElement source) => source.MouseMove -= DeliverEvent;
		}

		// MouseRightButtonDown
		public sealed class MouseRightButtonDown : WeakEventManagerBase<MouseRightButtonDown, UIElement, MouseButtonEventArgs>
		{
			protected override void StartListening(UIElement source) => source.MouseRightButtonDown += DeliverEvent;
			protected override void StopListening(UIElement source) => source.MouseRightButtonDown -= DeliverEvent;
		}

		// MouseRightButtonUp
		public sealed class MouseRightButtonUp : WeakEventManagerBase<MouseRightButtonUp, UIElement, MouseButtonEventArgs>
		{
			protected override void StartListening(UIElement source) => source.MouseRightButtonUp += DeliverEvent;
			protected override void StopListening(UIElement source) => source.MouseRightButtonUp -= DeliverEvent;
		}

		// MouseUp
		public sealed class MouseUp : WeakEventManagerBase<MouseUp, UIElement, MouseButtonEventArgs>
		{
			protected override void StartListening(UIElement source) => source.MouseUp += DeliverEvent;
			protected override void StopListening(UIElement source) => source.MouseUp -= DeliverEvent;
		}

		// MouseWheel
		public sealed class MouseWheel : WeakEventManagerBase<MouseWheel, UIElement, MouseWheelEventArgs>
		{
			/// <summary>
			/// MouseWheelEventArgs carry a signed Delta. Its sign gives the scroll direction, and a
			/// single notch or a smooth-scrolling device may produce different magnitudes.
			/// </summary>
			protected override void StartListening(UIElement source) => source.MouseWheel += DeliverEvent;
			protected override void StopListening(UIElement source) => source.MouseWheel -= DeliverEvent;
		}

		// PreviewDragEnter
		public sealed class PreviewDragEnter : WeakEventManagerBase<PreviewDragEnter, UIElement, DragEventArgs>
		{
			/// <summary>
			/// Preview events tunnel from the root down and finish their route before the bubbling
			/// event starts. For one drag entry, this manager delivers before the DragEnter manager
			/// does on the same element.
			/// </summary>
			protected override void StartListening(UIElement source) => source.PreviewDragEnter += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewDragEnter -= DeliverEvent;
		}

		// PreviewDragLeave
		public sealed class PreviewDragLeave : WeakEventManagerBase<PreviewDragLeave, UIElement, DragEventArgs>
		{
			protected override void StartListening(UIElement source) => source.PreviewDragLeave += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewDragLeave -= DeliverEvent;
		}

		// PreviewDragOver
		public sealed class PreviewDragOver : WeakEventManagerBase<PreviewDragOver, UIElement, DragEventArgs>
		{
			protected override void StartListening(UIElement source) => source.PreviewDragOver += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewDragOver -= DeliverEvent;
		}

		// PreviewDrop
		public sealed class PreviewDrop : WeakEventManagerBase<PreviewDrop, UIElement, DragEventArgs>
		{
			protected override void StartListening(UIElement source) => source.PreviewDrop += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewDrop -= DeliverEvent;
		}

		// PreviewGiveFeedback
		public sealed class PreviewGiveFeedback : WeakEventManagerBase<PreviewGiveFeedback, UIElement, GiveFeedbackEventArgs>
		{
			/// <summary>
			/// PreviewGiveFeedback is raised on the drag source, like GiveFeedback, but earlier. A
			/// handler on the route that marks it Handled keeps the bubbling GiveFeedback manager
			/// from delivering.
			/// </summary>
			protected override void StartListening(UIElement source) => source.PreviewGiveFeedback += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewGiveFeedback -= DeliverEvent;
		}

		// PreviewGotKeyboardFocus
		public sealed class PreviewGotKeyboardFocus : WeakEventManagerBase<PreviewGotKeyboardFocus, UIElement, KeyboardFocusChangedEventArgs>
		{
			/// <summary>
			/// Marking PreviewGotKeyboardFocus Handled anywhere on its route cancels the focus
			/// change. When that happens, the GotKeyboardFocus manager for the same element gets no
			/// delivery.
			/// </summary>
			protected override void StartListening(UIElement source) => source.PreviewGotKeyboardFocus += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewGotKeyboardFocus -= DeliverEvent;
		}

		// PreviewKeyDown
		public sealed class PreviewKeyDown : WeakEventManagerBase<PreviewKeyDown, UIElement, KeyEventArgs>
		{
			/// <summary>
			/// This tunneling key event reaches elements from the root inward. A container
			/// registered here sees a key before the focused child does.
			/// </summary>
			protected override void StartListening(UIElement source) => source.PreviewKeyDown += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewKeyDown -= DeliverEvent;
		}

		// PreviewKeyUp
		public sealed class PreviewKeyUp : WeakEventManagerBase<PreviewKeyUp, UIElement, KeyEventArgs>
		{
			protected override void StartListening(UIElement source) => source.PreviewKeyUp += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewKeyUp -= DeliverEvent;
		}

		// PreviewLostKeyboardFocus
		public sealed class PreviewLostKeyboardFocus : WeakEventManagerBase<PreviewLostKeyboardFocus, UIElement, KeyboardFocusChangedEventArgs>
		{
			/// <summary>
			/// As with the got-focus preview, a Handled mark on this event cancels the focus move,
			/// so the element keeps keyboard focus.
			/// </summary>
			protected override void StartListening(UIElement source) => source.PreviewLostKeyboardFocus += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewLostKeyboardFocus -= DeliverEvent;
		}

		// PreviewMouseDown
		public sealed class PreviewMouseDown : WeakEventManagerBase<PreviewMouseDown, UIElement, MouseButtonEventArgs>
		{
			protected override void StartListening(UIElement source) => source.PreviewMouseDown += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewMouseDown -= DeliverEvent;
		}

		// PreviewMouseLeftButtonDown
		public sealed class PreviewMouseLeftButtonDown : WeakEventManagerBase<PreviewMouseLeftButtonDown, UIElement, MouseButtonEventArgs>
		{
			protected override void StartListening(UIElement source) => source.PreviewMouseLeftButtonDown += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewMouseLeftButtonDown -= DeliverEvent;
		}

		// PreviewMouseLeftButtonUp
		public sealed class PreviewMouseLeftButtonUp : WeakEventManagerBase<PreviewMouseLeftButtonUp, UIElement, MouseButtonEventArgs>
		{
			protected override void StartListening(UIElement source) => source.PreviewMouseLeftButtonUp += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewMouseLeftButtonUp -= DeliverEvent;
		}

		// PreviewMouseMove
		public sealed class PreviewMouseMove : WeakEventManagerBase<PreviewMouseMove, UIElement, MouseEventArgs>
		{
			/// <summary>
			/// PreviewMouseMove tunnels and runs before MouseMove on every movement. Attaching both
			/// doubles the deliveries per movement.
			/// </summary>
			protected override void StartListening(UIElement source) => source.PreviewMouseMove += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewMouseMove -= DeliverEvent;
		}

		// PreviewMouseRightButtonDown
		public sealed class PreviewMouseRightButtonDown : WeakEventManagerBase<PreviewMouseRightButtonDown, UIElement, MouseButtonEventArgs>
		{
			protected override void StartListening(UIElement source) => source.PreviewMouseRightButtonDown += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewMouseRightButtonDown -= DeliverEvent;
		}

		// PreviewMouseRightButtonUp
		public sealed class PreviewMouseRightButtonUp : WeakEventManagerBase<PreviewMouseRightButtonUp, UIElement, MouseButtonEventArgs>
		{
			protected override void StartListening(UIElement source) => source.PreviewMouseRightButtonUp += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewMouseRightButtonUp -= DeliverEvent;
		}

		// PreviewMouseUp
		public sealed class PreviewMouseUp : WeakEventManagerBase<PreviewMouseUp, UIElement, MouseButtonEventArgs>
		{
			protected override void StartListening(UIElement source) => source.PreviewMouseUp += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewMouseUp -= DeliverEvent;
		}

		// PreviewMouseWheel
		public sealed class PreviewMouseWheel : WeakEventManagerBase<PreviewMouseWheel, UIElement, MouseWheelEventArgs>
		{
			protected override void StartListening(UIElement source) => source.PreviewMouseWheel += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewMouseWheel -= DeliverEvent;
		}

		// PreviewQueryContinueDrag
		public sealed class PreviewQueryContinueDrag : WeakEventManagerBase<PreviewQueryContinueDrag, UIElement, QueryContinueDragEventArgs>
		{
			/// <summary>
			/// QueryContinueDrag and its preview are raised on the drag source while the drag runs.
			/// Their args' Action decides whether the drag continues, drops or cancels.
			/// </summary>
			protected override void StartListening(UIElement source) => source.PreviewQueryContinueDrag += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewQueryContinueDrag -= DeliverEvent;
		}

		// PreviewStylusButtonDown
		public sealed class PreviewStylusButtonDown : WeakEventManagerBase<PreviewStylusButtonDown, UIElement, StylusButtonEventArgs>
		{
			/// <summary>
			/// StylusButtonEventArgs name the pressed stylus button. These are separate from the
			/// tip contact events, such as StylusDown.
			/// </summary>
			protected override void StartListening(UIElement source) => source.PreviewStylusButtonDown += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewStylusButtonDown -= DeliverEvent;
		}

		// PreviewStylusButtonUp
		public sealed class PreviewStylusButtonUp : WeakEventManagerBase<PreviewStylusButtonUp, UIElement, StylusButtonEventArgs>
		{
			protected override void StartListening(UIElement source) => source.PreviewStylusButtonUp += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewStylusButtonUp -= DeliverEvent;
		}

		// PreviewStylusDown
		public sealed class PreviewStylusDown : WeakEventManagerBase<PreviewStylusDown, UIElement, StylusDownEventArgs>
		{
			/// <summary>
			/// StylusDownEventArgs derive from StylusEventArgs and add TapCount. This is why the
			/// down events use their own args type while StylusUp uses the base one.
			/// </summary>
			protected override void StartListening(UIElement source) => source.PreviewStylusDown += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewStylusDown -= DeliverEvent;
		}

		// PreviewStylusInAirMove
		public sealed class PreviewStylusInAirMove : WeakEventManagerBase<PreviewStylusInAirMove, UIElement, StylusEventArgs>
		{
			/// <summary>
			/// In-air move is raised while the stylus hovers within detection range without
			/// touching. Ordinary StylusMove covers movement in contact.
			/// </summary>
			protected override void StartListening(UIElement source) => source.PreviewStylusInAirMove += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewStylusInAirMove -= DeliverEvent;
		}

		// PreviewStylusInRange
		public sealed class PreviewStylusInRange : WeakEventManagerBase<PreviewStylusInRange, UIElement, StylusEventArgs>
		{
			protected override void StartListening(UIElement source) => source.PreviewStylusInRange += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewStylusInRange -= DeliverEvent;
		}

		// PreviewStylusMove
		public sealed class PreviewStylusMove : WeakEventManagerBase<PreviewStylusMove, UIElement, StylusEventArgs>
		{
			protected override void StartListening(UIElement source) => source.PreviewStylusMove += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewStylusMove -= DeliverEvent;
		}

		// PreviewStylusOutOfRange
		public sealed class PreviewStylusOutOfRange : WeakEventManagerBase<PreviewStylusOutOfRange, UIElement, StylusEventArgs>
		{
			protected override void StartListening(UIElement source) => source.PreviewStylusOutOfRange += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewStylusOutOfRange -= DeliverEvent;
		}

		// PreviewStylusSystemGesture
		public sealed class PreviewStylusSystemGesture : WeakEventManagerBase<PreviewStylusSystemGesture, UIElement, StylusSystemGestureEventArgs>
		{
			/// <summary>
			/// StylusSystemGestureEventArgs carry the recognised SystemGesture, such as a tap or a
			/// drag. One contact can produce several gesture deliveries.
			/// </summary>
			protected override void StartListening(UIElement source) => source.PreviewStylusSystemGesture += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewStylusSystemGesture -= DeliverEvent;
		}

		// PreviewStylusUp
		public sealed class PreviewStylusUp : WeakEventManagerBase<PreviewStylusUp, UIElement, StylusEventArgs>
		{
			protected override void StartListening(UIElement source) => source.PreviewStylusUp += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewStylusUp -= DeliverEvent;
		}

		// PreviewTextInput
		public sealed class PreviewTextInput : WeakEventManagerBase<PreviewTextInput, UIElement, TextCompositionEventArgs>
		{
			/// <summary>
			/// TextCompositionEventArgs carry composed text, not keys. One key press can yield no
			/// text or several characters, so text and key managers do not map one to one.
			/// </summary>
			protected override void StartListening(UIElement source) => source.PreviewTextInput += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewTextInput -= DeliverEvent;
		}

		// PreviewTouchDown
		public sealed class PreviewTouchDown : WeakEventManagerBase<PreviewTouchDown, UIElement, TouchEventArgs>
		{
			protected override void StartListening(UIElement source) => source.PreviewTouchDown += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewTouchDown -= DeliverEvent;
		}

		// PreviewTouchMove
		public sealed class PreviewTouchMove : WeakEventManagerBase<PreviewTouchMove, UIElement, TouchEventArgs>
		{
			protected override void StartListening(UIElement source) => source.PreviewTouchMove += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewTouchMove -= DeliverEvent;
		}

		// PreviewTouchUp
		public sealed class PreviewTouchUp : WeakEventManagerBase<PreviewTouchUp, UIElement, TouchEventArgs>
		{
			protected override void StartListening(UIElement source) => source.PreviewTouchUp += DeliverEvent;
			protected override void StopListening(UIElement source) => source.PreviewTouchUp -= DeliverEvent;
		}

		// QueryContinueDrag
		public sealed class QueryContinueDrag : WeakEventManagerBase<QueryContinueDrag, UIElement, QueryContinueDragEventArgs>
		{
			protected override void StartListening(UIElement source) => source.QueryContinueDrag += DeliverEvent;
			protected override void StopListening(UIElement source) => source.QueryContinueDrag -= DeliverEvent;
		}

		// QueryCursor
		public sealed class QueryCursor : WeakEventManagerBase<QueryCursor, UIElement, QueryCursorEventArgs>
		{
			/// <summary>
			/// QueryCursor is raised to ask which cursor to show. Its args' Cursor property takes
			/// the answer, and it fires often as the mouse moves.
			/// </summary>
			protected override void StartListening(UIElement source) => source.QueryCursor += DeliverEvent;
			protected override void StopListening(UIElement source) => source.QueryCursor -= DeliverEvent;
		}

		// StylusButtonDown
		public sealed class StylusButtonDown : WeakEventManagerBase<StylusButtonDown, UIElement, StylusButtonEventArgs>
		{
			/// <summary>
			/// The stylus button pair mirrors the preview pair above. Bubbling deliveries come
			/// after the preview ones and are skipped once either is marked Handled.
			/// </summary>
			protected override void StartListening(UIElement source) => source.StylusButtonDown += DeliverEvent;
			protected override void StopListening(UIElement source) => source.StylusButtonDown -= DeliverEvent;
		}

		// StylusButtonUp
		public sealed class StylusButtonUp : WeakEventManagerBase<StylusButtonUp, UIElement, StylusButtonEventArgs>
		{
			protected override void StartListening(UIElement source) => source.StylusButtonUp += DeliverEvent;
			protected override void StopListening(UIElement source) => source.StylusButtonUp -= DeliverEvent;
		}

		// StylusDown
		public sealed class StylusDown : WeakEventManagerBase<StylusDown, UIElement, StylusDownEventArgs>
		{
			protected override void StartListening(UIElement source) => source.StylusDown += DeliverEvent;
			protected override void StopListening(UIElement source) => source.StylusDown -= DeliverEvent;
		}

		// StylusEnter
		public sealed class StylusEnter : WeakEventManagerBase<StylusEnter, UIElement, StylusEventArgs>
		{
			/// <summary>
			/// StylusEnter and StylusLeave are raised on each element the stylus crosses, like the
			/// mouse enter and leave events. A container does not get them for its children's
			/// bounds.
			/// </summary>
			protected override void StartListening(UIElement source) => source.StylusEnter += DeliverEvent;
			protected override void StopListening(UIElement source) => source.StylusEnter -= DeliverEvent;
		}

		// StylusInAirMove
		public sealed class StylusInAirMove : WeakEventManagerBase<StylusInAirMove, UIElement, StylusEventArgs>
		{
			protected override void StartListening(UIElement source) => source.StylusInAirMove += DeliverEvent;
			protected override void StopListening(UIElement source) => source.StylusInAirMove -= DeliverEvent;
		}

		// StylusInRange
		public sealed class StylusInRange : WeakEventManagerBase<StylusInRange, UIElement, StylusEventArgs>
		{
			protected override void StartListening(UIElement source) => source.StylusInRange += DeliverEvent;
			protected override void StopListening(UIElement source) => source.StylusInRange -= DeliverEvent;
		}

		// StylusLeave
		public sealed class StylusLeave : WeakEventManagerBase<StylusLeave, UIElement, StylusEventArgs>
		{
			protected override void StartListening(UIElement source) => source.StylusLeave += DeliverEvent;
			protected override void StopListening(UIElement source) => source.StylusLeave -= DeliverEvent;
		}

		// StylusMove
		public sealed class StylusMove : WeakEventManagerBase<StylusMove, UIElement, StylusEventArgs>
		{
			protected override void StartListening(UIElement source) => source.StylusMove += DeliverEvent;
			protected override void StopListening(UIElement source) => source.StylusMove -= DeliverEvent;
		}

		// StylusOutOfRange
		public sealed class StylusOutOfRange : WeakEventManagerBase<StylusOutOfRange, UIElement, StylusEventArgs>
		{
			protected override void StartListening(UIElement source) => source.StylusOutOfRange += DeliverEvent;
			protected override void StopListening(UIElement source) => source.StylusOutOfRange -= DeliverEvent;
		}

		// StylusSystemGesture
		public sealed class StylusSystemGesture : WeakEventManagerBase<StylusSystemGesture, UIElement, StylusSystemGestureEventArgs>
		{
			protected override void StartListening(UIElement source) => source.StylusSystemGesture += DeliverEvent;
			protected override void StopListening(UIElement source) => source.StylusSystemGesture -= DeliverEvent;
		}

		// StylusUp
		public sealed class StylusUp : WeakEventManagerBase<StylusUp, UIElement, StylusEventArgs>
		{
			protected override void StartListening(UIElement source) => source.StylusUp += DeliverEvent;
			protected override void StopListening(UIElement source) => source.StylusUp -= DeliverEvent;
		}

		// TextInput
		public sealed class TextInput : WeakEventManagerBase<TextInput, UIElement, TextCompositionEventArgs>
		{
			/// <summary>
			/// When an element on the route marks TextInput Handled, this manager gets nothing.
			/// PreviewTextInput above still delivers, because it runs first.
			/// </summary>
			protected override void StartListening(UIElement source) => source.TextInput += DeliverEvent;
			protected override void StopListening(UIElement source) => source.TextInput -= DeliverEvent;
		}

		// TouchDown
		public sealed class TouchDown : WeakEventManagerBase<TouchDown, UIElement, TouchEventArgs>
		{
			/// <summary>
			/// Touch input not handled by touch handlers can be promoted to mouse events by WPF. A
			/// listener on both TouchDown and MouseDown may then see one contact twice.
			/// </summary>
			protected override void StartListening(UIElement source) => source.TouchDown += DeliverEvent;
			protected override void StopListening(UIElement source) => source.TouchDown -= DeliverEvent;
		}

		// TouchEnter
		public sealed class TouchEnter : WeakEventManagerBase<TouchEnter, UIElement, TouchEventArgs>
		{
			/// <summary>
			/// TouchEnter and TouchLeave are raised per touch device. With several fingers, each
			/// finger crossing the boundary gives its own delivery.
			/// </summary>
			protected override void StartListening(UIElement source) => source.TouchEnter += DeliverEvent;
			protected override void StopListening(UIElement source) => source.TouchEnter -= DeliverEvent;
		}

		// TouchLeave
		public sealed class TouchLeave : WeakEventManagerBase<TouchLeave, UIElement, TouchEventArgs>
		{
			protected override void StartListening(UIElement source) => source.TouchLeave += DeliverEvent;
			protected override void StopListening(UIElement source) => source.TouchLeave -= DeliverEvent;
		}

		// TouchMove
		public sealed class TouchMove : WeakEventManagerBase<TouchMove, UIElement, TouchEventArgs>
		{
			/// <summary>
			/// TouchMove is raised for each movement of each active contact. Deliveries multiply
			/// with the number of fingers down.
			/// </summary>
			protected override void StartListening(UIElement source) => source.TouchMove += DeliverEvent;
			protected override void StopListening(UIElement source) => source.TouchMove -= DeliverEvent;
		}

		// TouchUp
		public sealed class TouchUp : WeakEventManagerBase<TouchUp, UIElement, TouchEventArgs>
		{
			/// <summary>
			/// TouchUp ends one contact. Other fingers may still be down, so a listener cannot
			/// assume touch has ended for the element.
			/// </summary>
			protected override void StartListening(UIElement source) => source.TouchUp += DeliverEvent;
			protected override void StopListening(UIElement source) => source.TouchUp -= DeliverEvent;
		}
	}
}
