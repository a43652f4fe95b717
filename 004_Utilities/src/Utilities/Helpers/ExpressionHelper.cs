using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Utilities.Helpers
{
    public static class ExpressionHelper
    {

        /// <summary>
        /// Получает имя свойства, представленного выражением.
        /// </summary>
        /// <example>
        /// о <c>GetPropetyName((Address a) => a.City) == "City"</c>
        /// </example>
        /// <param name="property">Лябмда выражение, представляющее свойство.</param>
        /// <returns>Имя свойства, представленное выражением <paramref name="property"/>.</returns>
        public static string GetPropetyName(LambdaExpression property) {
            // Body may be a member access, or a Convert wrapping one when the property is boxed to
            // object. For example, an int property read through Func<object,object> comes back as
            // Convert(a.Id).
            if (property == null) {
                return null;
            }
            if (property.Body is MemberExpression) {
                return ((MemberExpression) property.Body).Member.Name;
            }
            if (property.Body is UnaryExpression) {
                // The cast throws InvalidCastException if the operand is not a member access, for
                // example a method call.
                return ((MemberExpression)((UnaryExpression) property.Body).Operand).Member.Name;
            }
            throw new Exception(string.Format("Неизвестный тип свойства: {0}", property.Body.GetType().FullName));
        }

        public static string GetPropetyName(Expression<Func<object, object>> property) {
            return GetPropetyName((LambdaExpression)property);
        }

        /// <summary>
        /// Строит выражение для определения порядка сортировки таблицы
        /// </summary>
        /// <param name="property">Имя свойства сущности по которому нужно выполнить сортировку</param>
        /// <param name="entityType">Тип сущности</param>
        /// <param name="retType">Тип возвращаемого значения</param>
        /// <returns>Выражение для выполнения сортировки</returns>
        public static Expression BuildPropertyExpression(string property, Type entityType, Type retType) {
            if (!string.IsNullOrEmpty(property)) {
                var parameter = Expression.Parameter(entityType, "o");

                Expression body;
                // GetProperty returns null for an unknown name, so a misspelled property throws a
                // NullReferenceException here.
                Type type = entityType.GetProperty(property).PropertyType;
                // A property whose type is not retType, for example an int read as object, is
                // converted to retType.
                if (type != retType) {
                    var key = Expression.Property(parameter, property);
                    body = Expression.Convert(key, retType);
                } else {
                    body = Expression.Property(parameter, property);
                }
                // The lambda is typed Func<entityType, retType> so the generic overloads below can
                // cast it directly.
                Type delegateType = typeof(Func<,>).MakeGenericType(entityType, retType);
                return Expression.Lambda(delegateType, body, parameter);
            }
            return null;
        }

        public static Expression<Func<TEntity, object>> BuildPropertyExpression<TEntity>(string property) {
            return (Expression<Func<TEntity, object>>) BuildPropertyExpression(property, typeof (TEntity), typeof (object));
        }
        public static Expression<Func<TEntity, T>> BuildPropertyExpression<TEntity, T>(string property)
        {
            return (Expression<Func<TEntity, T>>) BuildPropertyExpression(property, typeof (TEntity), typeof (T));
    }

        #region Public Methods and Operators

        /// <summary>
        /// Convert Func into simple-called Expression
        /// </summary>
        /// <typeparam name="T">
        /// Input object type
        /// </typeparam>
        /// <typeparam name="TResult">
        /// Return value type
        /// </typeparam>
        /// <param name="method">
        /// Func entity
        /// </param>
        /// <returns>
        /// Simple-called Expression
        /// </returns>
        public static Expression<Func<T, TResult>> Func2Expression<T, TResult>(Func<T, TResult> method) {
            var holder = new MethodHolder<T, TResult>();
            holder.method = method;
            var parameterExp = Expression.Parameter(typeof (T), "x");

            // The delegate is reached through a field on a constant holder, so a LINQ provider
            // sees an invocation of a field rather than an opaque constant delegate. The
            // expression is not translatable to SQL and only works when compiled or evaluated in
            // memory.
            var invoke = Expression.Invoke(
                Expression.Field(Expression.Constant(holder), typeof(MethodHolder<T, TResult>).GetField("method", BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)),
                parameterExp);

            return Expression.Lambda<Func<T, TResult>>(invoke, parameterExp);
        }

        #endregion

        private sealed class MethodHolder<T, TResult>
        {
            public Func<T, TResult> method;
        }
    }
}
