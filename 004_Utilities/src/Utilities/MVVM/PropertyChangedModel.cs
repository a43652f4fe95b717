/*
 * Raises PropertyChanged for a property name given as a string or taken from a lambda expression.
 * The expression overloads get the name from ExpressionHelper and forward it to the string
 * overload. VerifyPropertyName checks a name against the object's TypeDescriptor properties, but
 * OnPropertyChanged does not call it here.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using Utilities.Helpers;

namespace Utilities.MVVM
{
    public class PropertyChangedModel : INotifyPropertyChanged
    {

        protected virtual bool ThrowOnInvalidPropertyName { get; set; }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are dropped unless DEBUG is
        /// defined where they are compiled.
        /// </summary>
        [Conditional("DEBUG")]
        public void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,  
            // public, instance property on this object.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;

                // While ThrowOnInvalidPropertyName is false, its default, an unknown name is
                // ignored and msg goes unused.
                if (ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
            }
        }

        #region INotifyPropertyChanged Members

        public virtual event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the event to a local means the null check and the call use the same
            // delegate, even if a handler unsubscribes in between.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                var args = new PropertyChangedEventArgs(propertyName);
                handler(this, args);
            }
        }

        /// <summary>
        /// This overload accepts only ViewModelBase lambdas; the generic overload below takes any
        /// type.
        /// </summary>
        protected void OnPropertyChanged(Expression<Func<ViewModelBase, object>> property)
        {
            OnPropertyChanged(ExpressionHelper.GetPropetyName(property));
        }

        protected void OnPropertyChanged<T>(Expression<Func<T, object>> property)
        {
            OnPropertyChanged(ExpressionHelper.GetPropetyName(property));
        }

        #endregion
    }
}
