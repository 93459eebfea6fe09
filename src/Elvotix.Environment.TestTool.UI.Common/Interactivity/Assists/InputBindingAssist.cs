/*
 * Attached property that names a dependency property on a UIElement whose binding is pushed to its
 * source when Enter is pressed. Setting a non-null property subscribes a weak PreviewKeyDown
 * handler, and clearing it unsubscribes. On Enter the handler reads the named property back from
 * the event source and calls UpdateSource on that property's binding expression, if there is one.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Elvotix.Environment.TestTool.UI.Common.WeakEventManagers;
using static Elvotix.Environment.TestTool.UI.Common.WeakEventManagers.UIElementWeakEventManagers;

namespace Elvotix.Environment.TestTool.UI.Common.Interactivity.Assists
{
    [ExcludeFromCodeCoverage]
    public static class InputBindingAssist
    {
        #region Dependency properties

        /// <summary>
        /// The value is itself a DependencyProperty, e.g. TextBox.TextProperty; null, the default,
        /// means no Enter handling.
        /// </summary>
        public static readonly DependencyProperty UpdatePropertySourceOnEnterProperty = DependencyProperty.RegisterAttached("UpdatePropertySourceOnEnter", typeof(DependencyProperty), typeof(InputBindingAssist), new PropertyMetadata(OnUpdatePropertySourceOnEnterPropertyChanged));

        [AttachedPropertyBrowsableForType(typeof(UIElement))]

        public static DependencyProperty GetUpdatePropertySourceOnEnter(DependencyObject dependencyObject)
        {
            if(dependencyObject == null)
                throw new ArgumentNullException(nameof(dependencyObject));

            return (DependencyProperty)dependencyObject.GetValue(UpdatePropertySourceOnEnterProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(UIElement))]
        public static void SetUpdatePropertySourceOnEnter(DependencyObject dependencyObject, DependencyProperty value)
        {
            if(dependencyObject == null)
                throw new ArgumentNullException(nameof(dependencyObject));

            dependencyObject.SetValue(UpdatePropertySourceOnEnterProperty, value);
        }

        #endregion Dependency properties

        #region Private methods

        private static void OnUpdatePropertySourceOnEnterPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if(!(dependencyObject is UIElement uiElement))
                return;

            // The old handler is removed first, so replacing one non-null property with another
            // still leaves a single subscription.
            if(e.OldValue != null)
            {
                PreviewKeyDown.RemoveHandler(uiElement, OnPreviewKeyDown);
            }

            if(e.NewValue != null)
            {
                PreviewKeyDown.AddHandler(uiElement, OnPreviewKeyDown);
            }
        }

        private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Enter)
            {
                // The lookup uses e.Source rather than sender, so the attached property is read
                // from the routed event's source element.
                DoUpdateSource(e.Source);
            }
        }

        private static void DoUpdateSource(object source)
        {
            // For a source that is not a DependencyObject, the as-cast yields null, which the
            // getter rejects with ArgumentNullException.
            var property = GetUpdatePropertySourceOnEnter(source as DependencyObject);

            if(property == null)
                return;

            var uiElement = source as UIElement;

            if(uiElement == null)
                return;

            // The base expression covers plain, multi and priority bindings; it is null when the
            // property is not bound, and then nothing happens.
            var binding = BindingOperations.GetBindingExpressionBase(uiElement, property);

            binding?.UpdateSource();
        }

        #endregion
    }
}
