/*
 * Draws a pie or ring chart from SliceDefinitions, using one Canvas as the element's only visual
 * child. Each arrange pass with a positive actual size discards all PieSlice children and builds
 * new ones: each wedge is sized by its value's share of the total, and the wedges are laid end to
 * end from angle 0. The nested collection subscribes to each definition's Changed event and calls
 * InvalidatePlot on every item or collection change. A mouse-up on a slice toggles
 * SelectedSliceDefinition, and a change to that property animates the old slice's push-out back to
 * 0 and the new slice's push-out to PushOut over 250 ms.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Elvotix.Environment.TestTool.UI.Common.Controls.PieChart
{
    /// <summary>Pie plotter.</summary>
    [ExcludeFromCodeCoverage]
    public partial class PiePlotter : FrameworkElement
    {
        /// <summary>The hole size property.</summary>
        public static readonly DependencyProperty HoleSizeProperty = DependencyProperty.Register(
            nameof(HoleSize),
            typeof(double),
            typeof(PiePlotter),
            new PropertyMetadata(0.3, null, null),
            OnHoleSizePropertyValidate);

        /// <summary>The push out property.</summary>
        public static readonly DependencyProperty PushOutProperty = DependencyProperty.Register(
            nameof(PushOut),
            typeof(double),
            typeof(PiePlotter),
            new PropertyMetadata(10d, null, null),
            OnPushOutPropertyValidate);

        /// <summary>The selected slice definition property.</summary>
        public static readonly DependencyProperty SelectedSliceDefinitionProperty = DependencyProperty.Register(
            nameof(SelectedSliceDefinition),
            typeof(PieSliceDefinition),
            typeof(PiePlotter),
            new PropertyMetadata(new PropertyChangedCallback(OnSelectedSliceDefinitionPropertyChanged)),
            null);

        /// <summary>
        /// Set back from 1 to 0 by ArrangeOverride, with an atomic compare-exchange, once the
        /// slices have been rebuilt.
        /// </summary>
        private int _isPlotInvalidated;

        /// <summary>Initializes a new instance of the <see cref="PiePlotter" /> class.</summary>
        public PiePlotter()
        {
            // The canvas is the sole visual child, so VisualChildrenCount is fixed at 1 and
            // GetVisualChild returns it.
            Canvas = new Canvas();

            AddVisualChild(Canvas);

            // The collection is given this plotter so that adding, replacing, removing or clearing
            // definitions, or any Changed event from one of them, calls InvalidatePlot here.
            SliceDefinitions = new PieSliceDefinitionCollection(this);
        }

        /// <summary>Gets or sets the size of the hole.</summary>
        /// <value>The size of the hole.</value>
        public double HoleSize
        {
            get => (double)GetValue(HoleSizeProperty);
            set => SetValue(HoleSizeProperty, value);
        }

        /// <summary>Gets or sets the push out.</summary>
        /// <value>The push out.</value>
        public double PushOut
        {
            get => (double)GetValue(PushOutProperty);
            set => SetValue(PushOutProperty, value);
        }

        /// <summary>Gets or sets the selected slice definition.</summary>
        /// <value>The selected slice definition.</value>
        public PieSliceDefinition SelectedSliceDefinition
        {
            get => (PieSliceDefinition)GetValue(SelectedSliceDefinitionProperty);
            set => SetValue(SelectedSliceDefinitionProperty, value);
        }

        /// <summary>Gets the slice definitions.</summary>
        /// <value>The slice definitions.</value>
        public ObservableCollection<PieSliceDefinition> SliceDefinitions { get; }

        /// <summary>Gets the canvas.</summary>
        /// <value>The canvas.</value>
        protected Canvas Canvas { get; }

        /// <inheritdoc/>
        protected override int VisualChildrenCount => 1;

        /// <summary>
        /// Lazily filtered view of the canvas children, so each enumeration sees the slices present
        /// at that moment.
        /// </summary>
        private IEnumerable<PieSlice> Slices => Canvas.Children.OfType<PieSlice>();

        /// <inheritdoc/>
        protected override Visual GetVisualChild(int index)
        {
            // The index is ignored; with a child count of 1, only index 0 is requested.
            return Canvas;
        }

        /// <inheritdoc/>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Measuring is delegated entirely to the canvas, and its desired size becomes this
            // element's desired size.
            Canvas.Measure(availableSize);
            return Canvas.DesiredSize;
        }

        /// <inheritdoc/>
        protected override Size ArrangeOverride(Size finalSize)
        {
            Canvas.Arrange(new Rect(finalSize));

            // Slices are rebuilt only when the element has a positive actual size, because the
            // geometry is derived from ActualWidth.
            if (ActualHeight > 0 && ActualWidth > 0)
            {
                InvalidateSlices();
                // Clears the flag only if it was 1; a value of 0 is left unchanged.
                Interlocked.CompareExchange(ref _isPlotInvalidated, 0, 1);
            }

            return finalSize;
        }

        /// <summary>Called when [selected slice definition property changed].</summary>
        /// <param name="oldSliceDefinition">The old slice definition.</param>
        /// <param name="newSliceDefinition">The new slice definition.</param>
        protected virtual void OnSelectedSliceDefinitionPropertyChanged(PieSliceDefinition oldSliceDefinition, PieSliceDefinition newSliceDefinition)
        {
            // Slices are matched to definitions by reference, so a definition with no built slice
            // yet is skipped by the null-conditional call.
            if (oldSliceDefinition != null)
            {
                var slice = Slices.FirstOrDefault(s => ReferenceEquals(s.PieSliceDefinition, oldSliceDefinition));
                slice?.BeginAnimation(PieSlice.PushOutProperty, new DoubleAnimation { To = 0d, Duration = TimeSpan.FromMilliseconds(250) });
            }

            if (newSliceDefinition != null)
            {
                var slice = Slices.FirstOrDefault(s => ReferenceEquals(s.PieSliceDefinition, newSliceDefinition));
                // The animation target is the PushOut value read at selection time, so a later
                // change to PushOut does not affect a slice already pushed out.
                slice?.BeginAnimation(PieSlice.PushOutProperty, new DoubleAnimation { To = PushOut, Duration = TimeSpan.FromMilliseconds(250) });
            }
        }

        private void InvalidateSlices()
        {
            foreach (var slice in Slices)
            {
                // Handlers are detached before the old slices are removed, so discarded slices
                // keep no reference to this plotter.
                slice.MouseUp -= PieSliceMouseUp;
            }

            Canvas.Children.Clear();

            // Size comes from ActualWidth alone, less a PushOut margin on each side. E.g. width
            // 220 and PushOut 10 give radius 100, center 110 and, with HoleSize 0.3, holeRadius
            // 30.
            var radius = (ActualWidth - (PushOut * 2)) / 2;
            // HoleSize is validated to lie between 0 and 1, so the inner radius never exceeds the
            // outer radius; 0 gives a full pie.
            var holeRadius = radius * HoleSize;
            // CenterY uses the same value as CenterX, so the chart occupies a square at the
            // top-left and the height is not used.
            var center = radius + PushOut;

            var sum = SliceDefinitions.Sum(s => s.Value);

            var rotationAngle = 0.0;
            foreach (var sliceDefinition in SliceDefinitions)
            {
                // Each wedge gets its value's share of 360 degrees; values 1, 1 and 2 (sum 4) give
                // 90, 90 and 180 degrees at rotations 0, 90 and 180.
                var wedgeAngle = sliceDefinition.Value * 360 / sum;
                // The selected slice is created already pushed out, without animation, so a
                // rebuild keeps the current selection visible.
                var isSelectedSliceDefinition = ReferenceEquals(sliceDefinition, SelectedSliceDefinition);

                var pieSlice = new PieSlice(sliceDefinition)
                {
                    CenterX = center,
                    CenterY = center,
                    Radius = radius,
                    InnerRadius = holeRadius,
                    WedgeAngle = wedgeAngle,
                    RotationAngle = rotationAngle,
                    PushOut = isSelectedSliceDefinition ? PushOut : 0.0
                };

                // Inserting at index 0 reverses the child order, so the first definition becomes
                // the last child and is drawn on top.
                Canvas.Children.Insert(0, pieSlice);

                rotationAngle += wedgeAngle;
            }

            // Handlers are attached only after every slice has been built and inserted.
            foreach (var slice in Slices)
            {
                slice.MouseUp += PieSliceMouseUp;
            }
        }

        private void PieSliceMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The cast holds because this handler is attached only to PieSlice instances.
            var slice = (PieSlice)sender;
            var definition = SliceDefinitions.FirstOrDefault(def => ReferenceEquals(def, slice.PieSliceDefinition));

            // Clicking the already-selected slice clears the selection. SetCurrentValue changes
            // the value without replacing any binding on the property.
            SetCurrentValue(SelectedSliceDefinitionProperty, ReferenceEquals(SelectedSliceDefinition, definition) ? null : definition);
        }

        private static bool OnHoleSizePropertyValidate(object value)
        {
            var v = (double)value;
            // The range is inclusive at both ends; a value outside it makes the property setter
            // throw ArgumentException.
            return v >= 0 && v <= 1;
        }

        private static bool OnPushOutPropertyValidate(object value)
        {
            var v = (double)value;
            // Negative push-out values are rejected; 0 disables the offset.
            return v >= 0;
        }

        /// <summary>
        /// The static callback forwards to the virtual instance overload, so subclasses can
        /// override the selection behaviour.
        /// </summary>
        private static void OnSelectedSliceDefinitionPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((PiePlotter)dependencyObject).OnSelectedSliceDefinitionPropertyChanged((PieSliceDefinition)e.OldValue, (PieSliceDefinition)e.NewValue);
        }

        /// <summary>
        /// Keeps Changed subscriptions in step with the items it holds, and requests a redraw on
        /// every change.
        /// </summary>
        private sealed class PieSliceDefinitionCollection : ObservableCollection<PieSliceDefinition>
        {
            public PieSliceDefinitionCollection(PiePlotter piePlotter)
            {
                PiePlotter = piePlotter ?? throw new ArgumentNullException(nameof(piePlotter));
            }

            private PiePlotter PiePlotter { get; }

            protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
            {
                // The base class raises CollectionChanged first, so external listeners see the
                // change before the plot is invalidated.
                base.OnCollectionChanged(e);
                PiePlotter.InvalidatePlot();
            }

            protected override void InsertItem(int index, PieSliceDefinition item)
            {
                base.InsertItem(index, item);
                item.Changed += OnPieSliceChanged;
            }

            protected override void SetItem(int index, PieSliceDefinition item)
            {
                // The outgoing item is unsubscribed before it is replaced, so it cannot trigger
                // redraws afterwards.
                Items[index].Changed -= OnPieSliceChanged;
                base.SetItem(index, item);
                item.Changed += OnPieSliceChanged;
            }

            protected override void RemoveItem(int index)
            {
                // Items[index] is still the item being removed at this point, so its handler can
                // be detached before the base removal.
                Items[index].Changed -= OnPieSliceChanged;
                base.RemoveItem(index);
            }

            protected override void ClearItems()
            {
                // All items are unsubscribed before the base clear drops them.
                foreach (var pieSlice in Items)
                {
                    pieSlice.Changed -= OnPieSliceChanged;
                }

                base.ClearItems();
            }

            private void OnPieSliceChanged(object sender, EventArgs e)
            {
                PiePlotter.InvalidatePlot();
            }
        }
    }
}
