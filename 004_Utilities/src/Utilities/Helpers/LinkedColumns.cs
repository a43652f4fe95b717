/*
 * Declares two WPF attached properties meant for DataGrid columns: a list of linked columns that
 * defaults to null, and a boolean change flag that defaults to false. Only storage and static
 * accessors are defined. No property-changed callbacks are registered, so setting either value
 * triggers nothing by itself.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Utilities.Helpers
{
    // Support linking to a list of columns that shoud be reordered whenever the
    // attached column is reordered.
    class LinkedColumns
    {
        /// <summary>
        /// The default is null, so GetLinked returns null for any object without an assigned list,
        /// and callers must check for null before iterating. Each object needs its own list set
        /// through SetLinked.
        /// </summary>
        public static readonly DependencyProperty LinkedColumnProperty =
            DependencyProperty.RegisterAttached("LinkedColumns", typeof(List<DataGridColumn>), typeof(LinkedColumns),
                                                new PropertyMetadata(null));

        public static List<DataGridColumn> GetLinked(DependencyObject d)
        {
            // SetValue rejects values that are not List<DataGridColumn>, so this cast only ever
            // sees that type or null.
            return (List<DataGridColumn>)d.GetValue(LinkedColumnProperty);
        }

        public static void SetLinked(DependencyObject d, List<DataGridColumn> value)
        {
            d.SetValue(LinkedColumnProperty, value);
        }

        /// <summary>
        /// A per-object boolean that stays false unless SetIsChanging assigns it.
        /// </summary>
        public static readonly DependencyProperty ColumnIsChangingProperty =
            DependencyProperty.RegisterAttached("IsChanging", typeof(bool), typeof(LinkedColumns),
                                                new PropertyMetadata(false));

        public static bool GetIsChanging(DependencyObject d)
        {
            return (bool)d.GetValue(ColumnIsChangingProperty);
        }

        public static void SetIsChanging(DependencyObject d, bool value)
        {
            d.SetValue(ColumnIsChangingProperty, value);
        }
    }
}
