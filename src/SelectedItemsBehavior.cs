/*
 * Exposes a DataGrid's selection through an attached IList property that can be bound. Assigning
 * the property hooks the grid's SelectionChanged event, and each later selection change writes the
 * grid's SelectedItems list back into that same property.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace DaldaLix
{
    public static class SelectedItemsBehavior
    {
        /// <summary>
        /// The default is null, and the change callback runs only when the value actually changes,
        /// so a grid is hooked only after some different value is assigned.
        /// </summary>
        public static readonly DependencyProperty BindableSelectedItemsProperty =
            DependencyProperty.RegisterAttached(
                "BindableSelectedItems",
                typeof(IList),
                typeof(SelectedItemsBehavior),
                new PropertyMetadata(null, OnBindableSelectedItemsChanged));

        public static void SetBindableSelectedItems(DependencyObject element, IList value)
        {
            element.SetValue(BindableSelectedItemsProperty, value);
        }

        public static IList GetBindableSelectedItems(DependencyObject element)
        {
            return (IList)element.GetValue(BindableSelectedItemsProperty);
        }

        private static void OnBindableSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Elements that are not DataGrids still store the value but never get a handler.
            if (d is DataGrid grid)
            {
                // Removing before adding keeps a single handler per grid however many times the
                // property changes.
                grid.SelectionChanged -= DataGrid_SelectionChanged;
                grid.SelectionChanged += DataGrid_SelectionChanged;
            }
        }

        private static void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is DataGrid grid)
            {
                SetBindableSelectedItems(grid, grid.SelectedItems);
            }
        }
    }
}
