using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace VelveNix.ViewModels
{
    /// <summary>
    /// This class allows to create DataTemplates with code, similar to the way the ComboBox
    /// (and ItemsControls in general) generates items and applies a DataTemplate to each of it.
    /// This way, you can can generate template content similar to the way the ComboBox builds ist
    /// drop down items - but providing custom logic on each item.
    /// 
    /// The class serves as a factory to dynamically generate DataTemplates. Normally, DataTemplates are parsed 
    /// from XAML, where they're defined as static resources. There's a caveat with using them inside of custom controls,
    /// however, because you always should have an instance of a DataTemplate that is unique for a given control instance, 
    /// even if the DataTemplate itself is always the same. The reason for this is that DataTemplates sometimes hold some state internally,
    /// and if you reassign the same instance to many controls, they will all interfere with each other, causing unexpected and strange behavior.
    /// 
    /// To work around this issue, it is common to simply duplicate the DataTemplate wherever it's used (for example, by using styles that explicitely
    /// create a deep copy of the template. A DataTemplate is not visible or usable to external consumers, and as such the desired behavior within
    /// a customt control is "do whatever is neccessary to make it work".
    /// 
    /// This TemplateGenerator lets you create a DataTemplate by using factory code. You just build the visual tree you need for your item
    /// template using C# code, and provide a factory method that "creates" your visual tree every time the DataTemplate is applied.
    /// Essentially, this gives you the same results as if you copied your visual tree to every instance of a DataTemplate in your control -
    /// but without the need to maintain redundant code.
    /// </summary>
    public static class TemplateGenerator
    {
        /// <summary>
        /// Creates a DataTemplate that applies a given visual tree on each data item.
        /// </summary>
        /// <param name="factory">A factory method that returns a ne instance of the
        /// visual tree that shall be applied on data template application.</param>
        /// <returns>A DataTemplate that applies the specified visual tree on each
        /// rendered data item.</returns>
        public static DataTemplate CreateDataTemplate(Func<object> factory) {
            // Checked here so a null factory fails when the template is built rather than later,
            // each time the template is applied.
            if (factory == null)
                throw new ArgumentNullException("factory");

            //　a wrapper that adds the generated content
            FrameworkElementFactory markerFactory = new FrameworkElementFactory(typeof(_TemplateGeneratorControl));

            //　translate method to property setter
            markerFactory.SetValue(_TemplateGeneratorControl.FactoryProperty, factory);

            //　the template wraps a dummy instance
            DataTemplate dt = new DataTemplate(typeof(DependencyObject));
            // Each time WPF applies this template it creates a new _TemplateGeneratorControl from
            // this factory, so every item gets its own control and its own content.
            dt.VisualTree = markerFactory;
            return dt;
        }

        /// <summary>
        /// An utility class that replaces the content of
        /// its base ContentControl with an external factory method.
        /// </summary>
        private sealed class _TemplateGeneratorControl : ContentControl {

            /// <summary>
            /// Registers the custom FactoryProperty.
            /// </summary>
            internal static readonly DependencyProperty FactoryProperty = DependencyProperty.Register("Factory", typeof(Func<object>),
                                                                                                       typeof(_TemplateGeneratorControl),
                                                                                                       new PropertyMetadata(null, _FactoryChanged));

            /// <summary>
            /// Is called when a new view generator was set.
            /// </summary>
            private static void _FactoryChanged(DependencyObject instance, DependencyPropertyChangedEventArgs args) {
                // The cast holds because FactoryProperty is registered only on this private class.
                _TemplateGeneratorControl _this = (_TemplateGeneratorControl)instance;
                Func<object> factory = (Func<object>)args.NewValue;

                // The factory runs once per control, when the property is first set. It must
                // return a new object on every call, because one UIElement cannot be the content
                // of two controls at once.
                _this.Content = factory();
            }
        }
    }
}
