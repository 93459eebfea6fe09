using System;
using System.Windows;
using System.Windows.Controls;

namespace Elvotix.Environment.TestTool.UI.Common.Converters
{
    /// <summary>Resource dictionary data template selector.</summary>
    public class ResourceDictionaryDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>Initializes a new instance of the <see cref="ResourceDictionaryDataTemplateSelector" /> class.</summary>
        /// <param name="resourceDictionaryUri">The resource dictionary URI.</param>
        public ResourceDictionaryDataTemplateSelector(Uri resourceDictionaryUri)
        {
            // The dictionary loads from the URI here, in the constructor.
            ResourceDictionary = new ResourceDictionary { Source = resourceDictionaryUri ?? throw new ArgumentNullException(nameof(resourceDictionaryUri)) };
        }

        /// <summary>Initializes a new instance of the <see cref="ResourceDictionaryDataTemplateSelector" /> class.</summary>
        /// <param name="resourceDictionary">The resource dictionary.</param>
        public ResourceDictionaryDataTemplateSelector(ResourceDictionary resourceDictionary)
        {
            ResourceDictionary = resourceDictionary ?? throw new ArgumentNullException(nameof(resourceDictionary));
        }

        /// <summary>Gets the resource dictionary.</summary>
        /// <value>The resource dictionary.</value>
        public ResourceDictionary ResourceDictionary { get; }

        /// <summary>Gets or sets the default template.</summary>
        /// <value>The default template.</value>
        public DataTemplate DefaultTemplate { get; set; }

        /// <inheritdoc/>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item has no type to look up, so it gets the default template, which may
            // itself be null.
            if (item is null)
            {
                return DefaultTemplate;
            }

            var itemType = item.GetType();

            // The key uses the item's exact runtime type. Templates keyed on a base class or
            // interface are not found.
            var key = new DataTemplateKey(itemType);
            // A missing key or a resource that is not a DataTemplate falls back to the default.
            return ResourceDictionary[key] as DataTemplate ?? DefaultTemplate;
        }
    }
}
