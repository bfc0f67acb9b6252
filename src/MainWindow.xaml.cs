using MCDx7000_FactorySettingsEditor.Converter;
using MCDx7000_FactorySettingsEditor.View;
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace MCDx7000_FactorySettingsEditor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Records the column under the pointer when the mouse is released; Header is assumed to be
        /// set on every column.
        /// </summary>
        private void DgrdDevices_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            (DataContext as ViewModel).SelectedColumn = DgrdDevices?.CurrentColumn?.Header.ToString();
        }

        private void DataGridCell_MouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// IPAddress, Resolution and Cropping have no text conversion of their own, so their
        /// generated columns convert through ValueToString.
        /// </summary>
        private void DgrdDevices_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.PropertyType == typeof(IPAddress) || typeof(Resolution).IsAssignableFrom(e.PropertyType))
            {
                ((e.Column as DataGridBoundColumn).Binding as Binding).Converter = new ValueToString();
            }
        }

        /// <summary>
        /// Deferred through the dispatcher so the current cell is set again after the grid finishes
        /// committing the edit.
        /// </summary>
        private void DgrdDevices_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            (sender as DataGrid).Dispatcher.BeginInvoke(new Action(() =>
            {
                DataGridRow row = e.Row;
                DataGridColumn column = e.Column;

                if (row != null && column != null)
                {
                    (sender as DataGrid).CurrentCell = new DataGridCellInfo(row.Item, column);
                }
            }));

        }

        /// <summary>
        /// Loaded fires again for recycled cells, so every visible cell stays in edit mode.
        /// </summary>
        private void DataGridCell_Loaded(object sender, RoutedEventArgs e)
        {
            // Force the cell to enter edit mode as soon as it's loaded
            (sender as DataGridCell).IsEditing = true;
        }

        /// <summary>
        /// Dropped files load as if chosen in the open dialog.
        /// </summary>
        private void Window_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetData(DataFormats.FileDrop) is string[] files)
            {
                (DataContext as ViewModel).LoadSettings.Execute(files.ToList());
            }
        }
    }
}
