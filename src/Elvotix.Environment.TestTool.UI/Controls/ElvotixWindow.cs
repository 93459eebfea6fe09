/*
 * A Window subclass that overrides only its default style key, so a style keyed by ElvotixWindow
 * applies.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Elvotix.Environment.TestTool.UI.Controls
{
    [ExcludeFromCodeCoverage]
    public class ElvotixWindow : Window
    {
        static ElvotixWindow()
        {
            var type = typeof(ElvotixWindow);

            DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
        }
    }
}
