/*
 * Returns the name of the member a lambda like () => x.Prop reads, unwrapping one conversion node
 * such as a boxing cast.
 */
using System;
using System.Linq.Expressions;

namespace Obrotro.Ica.Tools.IcaConfiguration.Logging
{
    public static class TypeInspection
    {
        public static string NameOf<T>(Expression<Func<T>> expr)
        {
            MemberExpression body;

            UnaryExpression ubody = expr.Body as UnaryExpression;
            if (ubody != null)
            {
                body = ubody.Operand as MemberExpression;
            }
            else
            {
                body = expr.Body as MemberExpression;
            }

            // Throws for any body that is not a member access, such as a constant or a method
            // call.
            if (body == null)
            {
                throw new ArgumentException("Expression must refer to a property", "expr");
            }

            return body.Member.Name;
        }
    }
}
