/*
 * Code-behind for the main window that keeps three records of the chosen devices in step: the
 * DataGrid row selection, each device's IsSelected flag and the view model's SelectedDevices list.
 * Grid selection changes, row checkbox presses, the header check-all box and the device-type
 * filter each update those records and then call UpdateSelectedDevicesFromUI. That method rebuilds
 * the action combo's enabled state, the Set Time menu item's visibility and the color actions from
 * the types of the chosen devices. The action combo and the Set Time dialog are gated behind a
 * modal LoginWindow whenever Globals.IsLoggedIn is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;


namespace DaldaLix
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{

		public MainWindow()
		{
			this.InitializeComponent();
			// Set right after InitializeComponent so that every handler below that casts
			// DataContext to MainWindowViewModel finds one; if the cast fails, those handlers
			// return without doing anything.
			this.DataContext = new MainWindowViewModel();

			bool darkMode = ((App)Application.Current).IsDarkModeEnabled();

			// Call helper to apply dark title bar to this window appear.
			App.WindowThemeHelper.ApplyDarkTitleBar(this, darkMode);

			// Placeholder text shown until ActionCombo_Loaded selects the first item.
			ActionCombo.Text = "Select an action";

		}


		private void ImgCalbetia_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// UseShellExecute lets the shell open the address in the default browser.
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://www.vendor-site.example") { UseShellExecute = true });
		}


		private void DtgrdContextMenu_Copy(object sender, RoutedEventArgs e)
		{
			Clipboard.Clear();
		}
		/// <summary>
		/// Mirrors the grid's added and removed rows into IsSelected and SelectedDevices. The
		/// Contains check matters because CheckBox_PreviewMouseDown adds a device to the list
		/// before pushing it into SelectedItems, which raises this event for the same device again.
		/// </summary>
		private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var vm = this.DataContext as MainWindowViewModel;
			
			if (vm == null || !(sender is DataGrid grid))
				return;

			// The list is created lazily here and in the checkbox handlers, so none of them
			// assumes the view model has already created it.
			vm.SelectedDevices ??= new List<DiscoveredDevice>();

			// Update IsSelected and SelectedDevices list
			foreach (var item in e.AddedItems.OfType<DiscoveredDevice>())
			{
				item.IsSelected = true;
				if (!vm.SelectedDevices.Contains(item))
					vm.SelectedDevices.Add(item);
			}

			foreach (var item in e.RemovedItems.OfType<DiscoveredDevice>())
			{
				item.IsSelected = false;
				vm.SelectedDevices.Remove(item);
			}

			UpdateSelectedDevicesFromUI(vm);
		}

		
		/// <summary>
		/// Runs before the combo opens; marking the event handled keeps the dropdown closed while
		/// the login dialog is up, so even after a successful login the user must click again to
		/// open it.
		/// </summary>
		private void ActionCombo_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// If user is not logged in, show the login dialog
			if (!Globals.IsLoggedIn)
			{
				e.Handled = true;   // prevent the combo from opening on the first click

				var loginWin = new LoginWindow { Owner = this };
				bool? result = loginWin.ShowDialog();

				if (result != true)
				{
					// Inform user login is required
					MessageBox.Show("Login required to perform actions.");
				}
			}
		}

		private void ActionCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Ignores selection changes that happen before the window is shown, such as the
			// placeholder being selected during load.
			if (!IsVisible || !IsLoaded)
				return;

			if (!(sender is ComboBox combo))
				return;

			// Selecting the placeholder (index 0) needs no login
			if (combo.SelectedIndex == 0)
			{
				return;
			}

			if (!Globals.IsLoggedIn)
			{

				var loginWin = new LoginWindow { Owner = this };
				bool? result = loginWin.ShowDialog();

				if (result != true)
				{
					MessageBox.Show("Login required to perform actions.");
					// Resetting to the placeholder re-enters this handler, which returns at once
					// because the index is 0.
					ActionCombo.SelectedIndex = 0;
				}
			}
		}

		private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Walk up from the original source to see if we're inside a CheckBox
			DependencyObject src = e.OriginalSource as DependencyObject;
			// Walks up the visual tree from the clicked element, so a double-click on a row
			// checkbox, which already toggles it, does not also fire the row command.
			while (src != null)
			{
				if (src is CheckBox)
				{
					// Clicked on a checkbox: ignore, don't treat it as row double-click
					return;
				}
				src = VisualTreeHelper.GetParent(src);
			}

			var grid = sender as DataGrid;
			if (grid == null)
				return;

			// With several rows selected, a double-click does nothing; the command runs only for
			// exactly one selected device.
			if (grid.SelectedItems.Count == 1)
			{
				var device = grid.SelectedItem as DiscoveredDevice;
				if (device != null)
				{
					var vm = this.DataContext as MainWindowViewModel;
					if (vm != null && vm.CmdRowDoubleClick != null && vm.CmdRowDoubleClick.CanExecute(device))
					{
						vm.CmdRowDoubleClick.Execute(device);
					}
				}
			}
		}

		/// <summary>
		/// Selects the row under the pointer before the context menu opens, so the menu handlers
		/// below can read it through SelectedItem.
		/// </summary>
		private void DataGrid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			DependencyObject dep = (DependencyObject)e.OriginalSource;

			// Find DataGridRow under mouse.
			while (dep != null && !(dep is DataGridRow))
			{
				dep = VisualTreeHelper.GetParent(dep);
			}

			if (dep is DataGridRow row)
			{
				// Select the row that got right-clicked.
				row.IsSelected = true;
			}
		}

		private void DeviceContextMenu_Opening(object sender, RoutedEventArgs e)
		{
			var selectedDevice = DataGridDevices.SelectedItem as DiscoveredDevice;

			if (selectedDevice != null)
			{
				// The match is a case-insensitive substring test, so a type such as "erm-2" also
				// shows the menu item; this rechecks only SelectedItem, even if
				// UpdateSelectedDevicesFromUI set the visibility from the whole selection.
				bool isEmc = !string.IsNullOrEmpty(selectedDevice.DeviceType) &&
							 selectedDevice.DeviceType.Contains("EMC", StringComparison.OrdinalIgnoreCase);
				bool isErm = !string.IsNullOrEmpty(selectedDevice.DeviceType) &&
							 selectedDevice.DeviceType.Contains("ERM", StringComparison.OrdinalIgnoreCase);

				SetTimeEMC_MenuItem.Visibility = (isEmc || isErm) ? Visibility.Visible : Visibility.Collapsed;
			}
			else
			{
				SetTimeEMC_MenuItem.Visibility = Visibility.Collapsed;
			}
		}

		private void SetTimeEMC_MenuItem_Click(object sender, RoutedEventArgs e)
		{
			var selectedDevice = DataGridDevices.SelectedItem as DiscoveredDevice;
			if (selectedDevice == null)
			{
				MessageBox.Show("Please select a device first.");
				return;
			}

			// Check login state, show login if needed
			if (!Globals.IsLoggedIn)
			{
				e.Handled = true; // Cancel the action until login

				var loginWin = new LoginWindow { Owner = this };
				bool? result = loginWin.ShowDialog();

				if (result != true)
				{
					MessageBox.Show("Login required to perform actions.");
					return;
				}
			}

			// Show the SetTimeEMC dialog
			var dialog = new SetTimeEMC(selectedDevice)
			{
				Owner = this
			};
			dialog.ShowDialog();
		}

		/// <summary>
		/// Updates the list and the flag from the checkbox's new state but leaves the grid's row
		/// highlight alone.
		/// </summary>
		private void RowCheckBox_Clicked(object sender, RoutedEventArgs e)
		{
			var vm = this.DataContext as MainWindowViewModel;
			if (vm == null)
				return;

			var checkbox = sender as CheckBox;
			if (checkbox == null)
				return;

			if (!(checkbox.DataContext is DiscoveredDevice device))
				return;

			vm.SelectedDevices ??= new List<DiscoveredDevice>();

			if (checkbox.IsChecked == true)
			{
				if (!vm.SelectedDevices.Contains(device))
					vm.SelectedDevices.Add(device);
			}
			else
			{
				vm.SelectedDevices.Remove(device);
			}

			device.IsSelected = checkbox.IsChecked == true;
			UpdateSelectedDevicesFromUI(vm);

			// No re-selection of DataGridDevices.SelectedItems here!
		}

		/// <summary>
		/// Takes over toggling: it flips IsChecked itself, syncs the grid selection, and marks the
		/// event handled at the end so the checkbox does not toggle a second time.
		/// </summary>
		private void CheckBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			var checkbox = sender as CheckBox;
			if (checkbox == null)
				return;

			var device = checkbox.DataContext as DiscoveredDevice;
			if (device == null)
				return;

			var vm = this.DataContext as MainWindowViewModel;
			if (vm == null)
				return;

			vm.SelectedDevices ??= new List<DiscoveredDevice>();

			// Manually toggle checkbox
			bool newValue = !(checkbox.IsChecked == true);
			checkbox.IsChecked = newValue;

			device.IsSelected = newValue;

			if (newValue)
			{
				if (!vm.SelectedDevices.Contains(device))
					vm.SelectedDevices.Add(device);
			}
			else
			{
				vm.SelectedDevices.Remove(device);
			}

			// Sync DataGrid Selection
			if (newValue)
			{
				// Add device to DataGrid Selection
				if (!DataGridDevices.SelectedItems.Contains(device))
					DataGridDevices.SelectedItems.Add(device);
			}
			else
			{
				// Remove device from DataGrid Selection
				DataGridDevices.SelectedItems.Remove(device);
			}

			UpdateSelectedDevicesFromUI(vm);
			e.Handled = true;
		}

		/// <summary>
		/// An empty or null selection re-enables the combo and hides the Set Time item, but leaves
		/// any color items that an earlier selection added.
		/// </summary>
		private void UpdateSelectedDevicesFromUI(MainWindowViewModel vm)
		{
			if (vm.SelectedDevices == null || vm.SelectedDevices.Count == 0)
			{
				ActionCombo.IsEnabled = true;
				SetTimeEMC_MenuItem.Visibility = Visibility.Collapsed;
				return;
			}

			// Takes a copy, so the four checks below all run over the same snapshot of the
			// selection.
			var selectedDevices = vm.SelectedDevices.ToList();

			// Disable Action combo if ANY of the selected devices is an "EMC" or "ERM" device
			bool anyEmc = selectedDevices.Any(d =>
				!string.IsNullOrEmpty(d.DeviceType) &&
				d.DeviceType.Contains("EMC", StringComparison.OrdinalIgnoreCase)
			);

			bool anyErm = selectedDevices.Any(d =>
				!string.IsNullOrEmpty(d.DeviceType) &&
				d.DeviceType.Contains("ERM", StringComparison.OrdinalIgnoreCase)
			);

			// All requires every device to match: types "EDES-A" and "EDES-B" give true, but
			// adding an "RGB" device gives false and removes "Set Color".
			bool allEdes = selectedDevices.All(d =>
				!string.IsNullOrEmpty(d.DeviceType) &&
				d.DeviceType.Contains("EDES", StringComparison.OrdinalIgnoreCase)
			);

			bool allRgb = selectedDevices.All(d =>
				!string.IsNullOrEmpty(d.DeviceType) &&
				d.DeviceType.Contains("RGB", StringComparison.OrdinalIgnoreCase)
			);

			// A single EMC or ERM device among many others disables the whole combo and shows the
			// Set Time item instead.
			ActionCombo.IsEnabled = !(anyEmc || anyErm);
			SetTimeEMC_MenuItem.Visibility = (anyEmc || anyErm) ? Visibility.Visible : Visibility.Collapsed;

			// Find the action item for "Set Color"
			var setColorActionItem = ActionCombo.Items
				.OfType<ComboBoxItem>()
				.FirstOrDefault(i => (i.Content?.ToString() == "Set Color"));

			var setRgbActionItem = ActionCombo.Items
				.OfType<ComboBoxItem>()
				.FirstOrDefault(i => (i.Content?.ToString() == "Set RGB Color"));

			if (allEdes)
			{
				if (setColorActionItem == null)
				{
					ActionCombo.Items.Add(new ComboBoxItem { Content = "Set Color" });
				}
			}
			else
			{
				if (setColorActionItem != null)
				{
					ActionCombo.Items.Remove(setColorActionItem);
				}
			}



			if (allRgb)
			{
				if (setRgbActionItem == null)
				{
					ActionCombo.Items.Add(new ComboBoxItem { Content = "Set RGB Color" });
				}
			}
			else
			{
				if (setRgbActionItem != null)
				{
					ActionCombo.Items.Remove(setRgbActionItem);
				}
			}
		}

		/// <summary>
		/// Changing the type filter clears every kind of selection first, so no device hidden by
		/// the new filter stays chosen.
		/// </summary>
		private void DeviceTypeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (sender is ComboBox combo)
			{
				var viewModel = this.DataContext as MainWindowViewModel;
				
				if (viewModel == null)
					return;

				// Deselect all checkboxes
				viewModel.SelectedDevices?.Clear();
				// Explicitly clear the DataGrid selection highlight (blue rows)
				DataGridDevices.SelectedItems.Clear();

				// Update each device's IsSelected
				if (viewModel.FilteredDevices != null)
					foreach (var d in viewModel.FilteredDevices)
						d.IsSelected = false;

				UpdateSelectedDevicesFromUI(viewModel);

				string selectedType = combo.SelectedItem?.ToString();
				
				// The checkDevice element is shown only when a specific type other than "All
				// Devices" is chosen.
				checkDevice.Visibility = (string.IsNullOrWhiteSpace(selectedType) ||
										  selectedType.Equals("All Devices",StringComparison.OrdinalIgnoreCase))
											? Visibility.Collapsed : Visibility.Visible;
				
				
			}
		}

		/// <summary>
		/// Acts only on FilteredDevices; the grid selection is cleared and then refilled, so the
		/// highlighted rows match the checkboxes.
		/// </summary>
		private void CheckAllBox_Click(object sender, RoutedEventArgs e)
		{
			var vm = this.DataContext as MainWindowViewModel;
			if (vm == null) 
				return;

			var headerCheckBox = sender as CheckBox;
			if (headerCheckBox == null)
				return;

			bool isChecked = headerCheckBox.IsChecked == true;

			if (vm.FilteredDevices == null) 
				return;

			// Set IsSelected for all & update SelectedDevices
			foreach (var device in vm.FilteredDevices)
			{
				device.IsSelected = isChecked;
				if (isChecked)
				{
					if (!vm.SelectedDevices.Contains(device))
						vm.SelectedDevices.Add(device);
				}
				else
				{
					vm.SelectedDevices.Remove(device);
				}
			}

			// Sync DataGrid UI selection
			DataGridDevices.SelectedItems.Clear();
			if (isChecked)
			{
				foreach (var device in vm.FilteredDevices)
				{
					DataGridDevices.SelectedItems.Add(device);
				}
			}

			UpdateSelectedDevicesFromUI(vm);
		}

		private void ActionCombo_Loaded(object sender, RoutedEventArgs e)
		{
			if (ActionCombo.SelectedIndex < 0)
			{
				// Runs on load, before IsVisible is true, so ActionCombo_SelectionChanged ignores
				// this change.
				ActionCombo.SelectedIndex = 0; // This makes the first item (placeholder) selected
			}
		}
	}
}
