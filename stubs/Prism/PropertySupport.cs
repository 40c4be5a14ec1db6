// Stand-in for Prism's Prism.Mvvm.PropertySupport: the property name of a () => Property lambda.
namespace Prism.Mvvm
{
    using System;
    using System.Linq.Expressions;
    using System.Reflection;

    public static class PropertySupport
    {
        /// <summary>
        /// The name of the property that the lambda reads, e.g. "HomeCommand" for () => HomeCommand.
        /// </summary>
        public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            MemberExpression memberExpression = propertyExpression.Body as MemberExpression;
            PropertyInfo property = memberExpression == null ? null : memberExpression.Member as PropertyInfo;
            if (property == null)
            {
                throw new ArgumentException("The expression is not a property access.", "propertyExpression");
            }

            return property.Name;
        }
    }
}
