/*
 * Animates a ProgressBar's Value instead of setting it directly. Each change of this behavior's
 * Value starts a DoubleAnimation on the attached bar from the previous to the new value, lasting
 * Duration, which defaults to half a second. Because an applied animation outranks local values,
 * setting the bar's own Value directly has no visible effect once an animation has run.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Microsoft.Xaml.Behaviors;
using Duration = System.Windows.Duration;

namespace Elvotix.Environment.TestTool.UI.Common.Interactivity.Behaviors
{
    [ExcludeFromCodeCoverage]
    public class ProgressBarSmoothBehavior : Behavior<ProgressBar>
    {
        /// <summary>
        /// No default is given, so it starts at 0.0; a value set before attaching fires the
        /// callback while AssociatedObject is null, leaving the bar unchanged until the next
        /// change.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value",
                                        typeof(double),
                                        typeof(ProgressBarSmoothBehavior),
                                        new PropertyMetadata(OnValuePropertyChanged));

        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration",
                                        typeof(TimeSpan),
                                        typeof(ProgressBarSmoothBehavior),
                                        new PropertyMetadata(TimeSpan.FromMilliseconds(500)));

        public double Value
        {
            get => (double) GetValue(ValueProperty)!;
            set => SetValue(ValueProperty, value);
        }

        public TimeSpan Duration
        {
            get => (TimeSpan) GetValue(DurationProperty)!;
            set => SetValue(DurationProperty, value);
        }

        protected virtual void OnValuePropertyChanged(double oldValue, double newValue)
        {
            // Duration is read on each change, so altering it affects only later animations.
            var animation = new DoubleAnimation(oldValue, newValue, Duration);
            
            // The animation runs from the old value, so SnapshotAndReplace shows no jump either, and
            // it drops the previous clock instead of keeping every one composed. Before attaching
            // or after detaching there is no bar to animate.
            AssociatedObject?.BeginAnimation(RangeBase.ValueProperty, animation,
                                             HandoffBehavior.SnapshotAndReplace);
        }

        /// <summary>
        /// Static callback required by PropertyMetadata; the cast holds because the property is
        /// registered on this type.
        /// </summary>
        private static void OnValuePropertyChanged(DependencyObject dependencyObject,
                                                   DependencyPropertyChangedEventArgs e)
        {
            ((ProgressBarSmoothBehavior) dependencyObject).OnValuePropertyChanged((double)e.OldValue!,
                                                                                  (double)e.NewValue!);
        }
    }
}
