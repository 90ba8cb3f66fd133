using System;
using System.Linq.Expressions;

namespace UIUtility.Controls.Base
{
    /// <summary>
    /// Names a property from a lambda, so that a rename can't leave a property name string behind.
    /// </summary>
    public static class ReflectionHelper
    {
        /// <summary>
        /// Gets the name of the property that the lambda reads.
        /// </summary>
        /// <typeparam name="T">The type that holds the property.</typeparam>
        /// <param name="expression">A lambda such as i => i.Name.</param>
        /// <returns>The property's name.</returns>
        public static string GetPropertyName<T>(Expression<Func<T, object>> expression)
        {
            Expression body = expression.Body;

            // A value-type property, such as a bool, arrives boxed in a Convert node.
            UnaryExpression convert = body as UnaryExpression;
            if (convert != null)
            {
                body = convert.Operand;
            }
            return ((MemberExpression)body).Member.Name;
        }
    }
}
