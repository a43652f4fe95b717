/*
 * Finds the row and cell containers of a WPF DataGrid by index or column. When the grid has not
 * generated a container yet, the code calls ScrollIntoView and asks the generator again. Cell
 * lookup by row index goes through GetRow first and then searches that row's cells presenter. The
 * class also registers a SkipOnEnterKeyDown flag, mirrors column collection changes into another
 * collection, and focuses and selects a clicked cell.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Utilities.Helpers
{
    /// <summary>
    /// Helpers that locate rows and cells of a WPF DataGrid, scrolling them into view when
    /// their containers have not been generated yet.
    /// </summary>
    public static class DataGridHelper
    {
        #region SkipOnEnterKeyDown attached property

        /// <summary>
        /// Attached bool that defaults to false; this class only registers it and provides its get
        /// and set accessors.
        /// </summary>
        public static readonly DependencyProperty SkipOnEnterKeyDownProperty =
            DependencyProperty.RegisterAttached(
                "SkipOnEnterKeyDown",
                typeof(bool),
                typeof(DataGridHelper),
                new PropertyMetadata(false)
            );

        public static bool GetSkipOnEnterKeyDown(DependencyObject d) {
            return (bool)d.GetValue(SkipOnEnterKeyDownProperty);
        }

        public static void SetSkipOnEnterKeyDown(DependencyObject d, bool value) {
            d.SetValue(SkipOnEnterKeyDownProperty, value);
        }

        #endregion

        /// <summary>
        /// Same lookup with the grid passed last instead of as the extension target.
        /// </summary>
        public static DataGridCell GetCell(int row, int column, DataGrid dg)
        {
            return GetCell(dg, row, column);
        }

        /// <summary>
        /// Resolves the row by index (scrolling if needed), then the cell; if GetRow returns null
        /// the next overload returns null.
        /// </summary>
        public static DataGridCell GetCell(this DataGrid dg, int row, int column)
        {
            return GetCell(dg, GetRow(dg, row), column);
        }

        /// <summary>
        /// Every exception is swallowed, so a null row, a column index the grid cannot resolve, or
        /// a presenter that is still null after scrolling all give null instead of an error.
        /// </summary>
        public static DataGridCell GetCell(this DataGrid dg, DataGridRow rowContainer, int column)
        {
            try {
                if (rowContainer != null) {
                    var presenter = rowContainer.GetVisualChild<DataGridCellsPresenter>();
                    // try to get the presenter via principle #1
                    if (presenter == null)
                        // try to get the presenter container via principle #2
                    {
                        // Rows that are off-screen or not yet laid out have no cells presenter;
                        // scrolling to this row and column makes the grid build them so the second
                        // lookup can succeed.
                        dg.ScrollIntoView(rowContainer, dg.Columns[column]);
                        presenter = rowContainer.GetVisualChild<DataGridCellsPresenter>();
                    }
                    var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                    // The bound check keeps dg.Columns[column] from throwing. For example, asking
                    // for column 5 in a 3-column grid skips the retry and returns the null cell.
                    if (cell == null && column < dg.Columns.Count)
                        // try to get the cell from the dataGrid 
                    {
                        dg.ScrollIntoView(rowContainer, dg.Columns[column]);
                        cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                    }
                    return cell;
                }
            }
            catch {
            }
            return null;
        }

        /// <summary>
        /// Unlike the index overload there is no try/catch, so exceptions from the grid propagate;
        /// a missing presenter is handled by the explicit null check instead.
        /// </summary>
        public static DataGridCell GetCell(this DataGrid dg, DataGridRow rowContainer, DataGridColumn column)
        {
            if (rowContainer != null) {
                var presenter = rowContainer.GetVisualChild<DataGridCellsPresenter>();
                // try to get the presenter via principle #1
                if (presenter == null)
                    // try to get the presenter container via principle #2
                {
                    dg.ScrollIntoView(rowContainer, column);
                    presenter = rowContainer.GetVisualChild<DataGridCellsPresenter>();
                }
                if (presenter == null) {
                    return null;
                }
                // The column object is turned into its position in dg.Columns, because the
                // generator only looks containers up by index.
                var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(dg.Columns.IndexOf(column));
                if (cell == null) {
                    // try to get the cell from the dataGrid
                    dg.ScrollIntoView(rowContainer, column);
                    cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(dg.Columns.IndexOf(column));
                }
                return cell;
            }

            return null;
        }

        public static DataGridRow GetRow(int index, DataGrid dg)
        {
            return GetRow(dg, index);
        }

        /// <summary>
        /// An empty grid returns null without scrolling; otherwise an existing container is
        /// returned as is and scrolling is used only as a fallback.
        /// </summary>
        public static DataGridRow GetRow(this DataGrid dg, int index)
        {
            if (dg.Items.Count > 0) {
                var row = (DataGridRow)dg.ItemContainerGenerator.ContainerFromIndex(index);
                if (row == null) {
                    // With row virtualization, rows far from the viewport have no container;
                    // scrolling to the item makes the generator create one for the retry.
                    dg.ScrollIntoView(dg.Items[index]);
                    row = (DataGridRow) dg.ItemContainerGenerator.ContainerFromIndex(index);
                }

                return row;
            }


            return null;
        }

        /// <summary>
        /// Replays a collection-change event onto columns so that the target follows the source
        /// collection.
        /// </summary>
        public static void ColumnsCollectionChanged(ICollection<DataGridColumn> columns, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action) {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null) {
                        foreach (var o in e.NewItems) {
                            var column = (DataGridColumn)o;
                            columns.Add(column);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null) {
                        foreach (var o in e.OldItems) {
                            var column = (DataGridColumn)o;
                            columns.Remove(column);
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Replace:
                    // Replace does nothing unless both lists are present. Old [A] with new [B]
                    // removes A and then calls Add(B), so B's position depends on the target's Add
                    // rather than the replaced index.
                    if ((e.OldItems != null) && (e.NewItems != null)) {
                        foreach (var o in e.OldItems) {
                            var column = (DataGridColumn)o;
                            columns.Remove(column);
                        }
                        foreach (var o in e.NewItems) {
                            var column = (DataGridColumn)o;
                            columns.Add(column);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                    // Reordering is not mirrored; a Move event raises an exception instead of
                    // being ignored.
                    throw new System.NotSupportedException();
                case NotifyCollectionChangedAction.Reset:
                    // Reset carries no item lists, so the target is emptied completely.
                    columns.Clear();
                    break;
            }
        }

        /// <summary>
        /// Вызывается по событию PreviewMouseLeftButton_Down для отображения
        /// курсора в тексте ячейки в режиме редактирования
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void SingleClickEditCallback(object sender, MouseButtonEventArgs e)
        {
            var cell = sender as DataGridCell;
            // A cell that is already editing is left alone, so the click reaches its editor
            // unchanged.
            if (cell != null && !cell.IsEditing) {
                if (!cell.IsFocused) {
                    cell.Focus();
                }
                var dataGrid = cell.GetVisualParent<DataGrid>();
                if (dataGrid != null) {
                    // In Cell or CellOrRowHeader mode, the cell selection is cleared so that the
                    // clicked cell ends up as the only selected cell.
                    if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow) {
                        dataGrid.SelectedCells.Clear();
                        if (!cell.IsSelected)
                            cell.IsSelected = true;
                    } else {
                        var row = cell.GetVisualParent<DataGridRow>();
                        // In FullRow mode an already selected row is left as is, so an existing
                        // multi-row selection survives a click on one of its rows.
                        if (row != null && !row.IsSelected) {
                            dataGrid.SelectedItems.Clear();
                            row.IsSelected = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns -1 when the column is not in this grid.
        /// </summary>
        public static int GetColumnIndex(this DataGrid dataGrid, DataGridColumn column)
        {
            return dataGrid.Columns.IndexOf(column);
        }
    }
}
