/*
 * Holds one object in the Data dependency property of a Freezable, so a binding declared on it in
 * resources can be read by elements that cannot reach that binding's source themselves.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Elvotix.Environment.TestTool.UI.Common
{
    [ExcludeFromCodeCoverage]
    public class BindingProxy : Freezable
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(nameof(Data), typeof(object), typeof(BindingProxy));

        public object Data
        {
            get => GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        /// <summary>
        /// Freezable clones through this factory, so it must return a fresh BindingProxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }
    }
}
