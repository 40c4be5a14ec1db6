using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace VelveNix.Common.Controls
{
    /// <summary>
    /// Interaction logic for EnumComboBox.xaml
    /// </summary>
    public partial class EnumComboBox : ComboBox
    {
        private Type enumType;
        /// <summary>
        /// Constructor for EnumComboBox. Don't bother for Filters.
        /// </summary>
        public EnumComboBox()
        {
            InitializeComponent();
            // Hides enum members marked [Browsable(false)]; members without the attribute, and
            // values with no matching field, stay listed.
            Items.Filter = obj => AttributeHelper.IsBrowsable(obj);
        }
        /// <summary>
        /// Sets the EnumType for binding to control.
        /// </summary>
        public Type EnumType
        {
            get { return enumType; }
            set
            {
                // A non-enum type throws before the field changes, so the current items stay as
                // they were.
                if (!value.IsEnum)
                    throw new InvalidOperationException("Enum type expected.");
                enumType = value;
                FillEnumCollection();
            }
        }

        /// <summary>
        /// Fills the EnumCollection
        /// </summary>
        private void FillEnumCollection()
        {
            // Clearing first lets EnumType be set again without piling up items. Items is filled
            // directly, so this control cannot also have an ItemsSource.
            Items.Clear();
            Array array = Enum.GetValues(enumType);
            for (int i = 0; i < array.Length; i++)
            {
                object component = array.GetValue(i);
                Items.Add(component);
            }
        }
    }

    /// <summary>
    /// Value Converter for converting values
    /// </summary>
    internal class Converter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Shows the member's Description text, falling back to its name.
            return AttributeHelper.GetDescription(value);
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Display only; a two-way binding through this converter throws on write-back.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Helper Functions for GetDescription and IsBrowsable methods.
    /// </summary>
    internal static class AttributeHelper
    {
        /// <summary>
        /// Returns the Description specified for given object
        /// </summary>
        /// <param name="component">The object whose description is required</param>
        /// <returns>The description of the object</returns>
        internal static string GetDescription(object component)
        {
            // For an enum value this is the member name, which doubles as the field name looked up
            // below. Combined flags or undefined numbers give text with no matching field, so that
            // text is returned as is.
            string desc = Convert.ToString(component);
            object[] descriptionAttribute = null;
            // A Type reads the attribute from the type itself, inherited ones included.
            if (component is Type)
            {
                descriptionAttribute =
                    (component as Type).GetCustomAttributes(
                    typeof(System.ComponentModel.DescriptionAttribute), true);
            }
            else
            {
                System.Reflection.FieldInfo fieldInfo = component.GetType().GetField(desc);
                if (null != fieldInfo)
                {
                    descriptionAttribute = fieldInfo.GetCustomAttributes(
                        typeof(System.ComponentModel.DescriptionAttribute), true);
                }
            }
            // Only the first Description found is used.
            return (null != descriptionAttribute && descriptionAttribute.Length > 0) ?
                ((System.ComponentModel.DescriptionAttribute)(descriptionAttribute[0])).Description : desc;
        }

        /// <summary>
        /// Returns if the specified object is Browsable or not
        /// </summary>
        /// <param name="component">The object to chekc browsable for</param>
        /// <returns>true if browsable, false if not</returns>
        internal static bool IsBrowsable(object component)
        {
            System.Reflection.FieldInfo fieldInfo = component.GetType().GetField(component.ToString());
            if (null != fieldInfo)
            {
                object[] descriptionAttribute = fieldInfo.GetCustomAttributes(
                    typeof(System.ComponentModel.BrowsableAttribute), true);
                return (null != descriptionAttribute && descriptionAttribute.Length > 0) ?
                    ((System.ComponentModel.BrowsableAttribute)(descriptionAttribute[0])).Browsable : true;
            }
            return true;
        }
    }
}
