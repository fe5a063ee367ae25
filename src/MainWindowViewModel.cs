/*
 * Finds devices on the local network by UDP broadcast on port 30303 and keeps them in a list,
 * filtered by device type, for the grid. It then pushes settings over HTTP with Basic
 * authentication to the devices checked in that list. The constructor binds one UdpClient and
 * starts a receive loop. The loop's callback re-arms itself after every datagram and hands each
 * parsed reply to the UI dispatcher. Replies feed ListOfDiscoveredDevices, which FilterDevices
 * copies into FilteredDevices, and UpdateSelectedDevices takes the checked rows of that view as
 * SelectedDevices. The Open…Window methods and the HTTP senders act on SelectedDevices, and
 * Current exposes the instance to dialogs that need the same selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace DaldaLix
{
    public class MainWindowViewModel : ObservableObject
    {
        /// <summary>
        /// Assigned in the constructor, so it refers to the most recently constructed instance;
        /// PowerSaveWindow reads the selection through it.
        /// </summary>
        public static MainWindowViewModel Current { get; private set; }
        /// <summary>
        /// Because this is a struct, the copy passed as receive state is independent: EndReceive
        /// writes the sender's address into that copy's EP, not into GlobalUDP.
        /// </summary>
        private struct UdpState
        {
            public IPEndPoint EP;
            public UdpClient UDPClient;
        }

        private DiscoveredDevice _dataGridSelectedRow;
        public DiscoveredDevice DataGridSelectedRow
        {
            get => _dataGridSelectedRow;
            set
            {
                _dataGridSelectedRow = value;
                OnPropertyChanged(nameof(DataGridSelectedRow));
            }
        }

        /// <summary>
        /// Recomputed by UpdateSelectedDevices from the checked rows; the action methods treat null
        /// or an empty list as nothing selected.
        /// </summary>
        private List<DiscoveredDevice> _selectedDevices = new List<DiscoveredDevice>();

        public List<DiscoveredDevice> SelectedDevices
        {
            get => _selectedDevices;
            set
            {
                _selectedDevices = value;
                OnPropertyChanged(nameof(SelectedDevices));
            }
        }

        private ObservableCollection<DiscoveredDevice> _listOfDiscoveredDevices;
        public ObservableCollection<DiscoveredDevice> ListOfDiscoveredDevices
        {
            get => _listOfDiscoveredDevices;
            set
            {
                _listOfDiscoveredDevices = value;
                OnPropertyChanged(nameof(ListOfDiscoveredDevices));
            }
        }
        private ObservableCollection<string> _deviceTypes = new ObservableCollection<string>();
        public ObservableCollection<string> DeviceTypes
        {
            get => _deviceTypes;
            set
            {
                _deviceTypes = value;
                OnPropertyChanged(nameof(DeviceTypes));
            }
        }

        private string _selectedDeviceType;

        /// <summary>
        /// Changing the type refreshes the checkbox column and rebuilds the filtered view; the
        /// equality check keeps a repeated assignment from rebuilding FilteredDevices.
        /// </summary>
        public string SelectedDeviceType
        {
            get => _selectedDeviceType;
            set
            {
                if (_selectedDeviceType != value)
                {
                    _selectedDeviceType = value;
                    OnPropertyChanged(nameof(SelectedDeviceType));
                    // CheckboxColumnVisibility is computed from SelectedDeviceType and has no
                    // setter, so its change has to be raised here where its input changes.
                    OnPropertyChanged(nameof(CheckboxColumnVisibility));
                    FilterDevices();
                }
            }
        }

        /// <summary>
        /// FilterDevices replaces this collection as a whole rather than editing it, so bindings
        /// see a new instance on every filter pass.
        /// </summary>
        private ObservableCollection<DiscoveredDevice> _filteredDevices = new ObservableCollection<DiscoveredDevice>();
        public ObservableCollection<DiscoveredDevice> FilteredDevices
        {
            get => _filteredDevices;
            set
            {
                _filteredDevices = value;
                OnPropertyChanged(nameof(FilteredDevices));
            }
        }

        public ICommand CmdDiscover { get; set; }
        public ICommand CmdCopy { get; set; }
        public ICommand CmdRowDoubleClick { get; set; }
        public ICommand CmdOpenSetTime { get; set; }
        public ICommand CmdOpenNtp { get; }

        /// <summary>
        /// Wires every command, then opens the discovery socket and sends a first broadcast; any
        /// failure in the socket setup shows ErrorString instead of throwing, and the device list
        /// stays empty.
        /// </summary>
        public MainWindowViewModel()
        {
            CmdDiscover = new RelayCommand<object>(CmdDiscover_Execute);
            CmdCopy = new RelayCommand<object>(CmdCopy_Execute);
            CmdRowDoubleClick = new RelayCommand<object>(CmdRowDoubleClick_Execute);
            CmdOpenSetTime = new RelayCommand<object>(obj => OpenSetTimeWindow());

            CmdOpenNtp = new RelayCommand<object>(obj => OpenNtpWindow());
            CmdExecuteAction = new RelayCommand<object>(ExecuteSelectedAction);

            CmdOpenClockConfig = new RelayCommand<object>(obj => OpenClockConfigWindow());

            CmdOpenPowerSave = new RelayCommand<object>(obj => OpenPowerSaveWindow());

            CmdIPConfig = new RelayCommand<object>(obj => OpenIPConfig());
            CmdColor = new RelayCommand<object>(obj => OpenColorWindow());
            CmdOpenRGBColor = new RelayCommand<object>(obj => OpenRGBColorWindow());

            DeviceTypes = new ObservableCollection<string> { "All Devices" };
            // At this point ListOfDiscoveredDevices is still null, so the FilterDevices call in
            // the setter takes its null branch and sets an empty FilteredDevices.
            SelectedDeviceType = "All Devices";

            Current = this;

            ListOfDiscoveredDevices = new ObservableCollection<DiscoveredDevice>();
            try
            {
                GlobalUDP.UDPClient = new UdpClient();
                GlobalUDP.EP = new IPEndPoint(IPAddress.Broadcast, 30303);
                IPEndPoint ep = new IPEndPoint(IPAddress.Any, 30303);
                Byte[] broadcast = Encoding.ASCII.GetBytes("Discovery message.");
                // Binding to port 30303 on all interfaces lets replies to the broadcast arrive on
                // this same socket; if another process already holds the port, Bind throws and the
                // catch shows ErrorString.
                GlobalUDP.UDPClient.Client.Bind(ep);
                GlobalUDP.UDPClient.EnableBroadcast = true;
                GlobalUDP.UDPClient.MulticastLoopback = false;

                // The receive is pending before the broadcast goes out, so a reply cannot arrive
                // while no receive is waiting; the boxed copy of GlobalUDP becomes AsyncState for
                // ReceiveCallback.
                GlobalUDP.UDPClient.BeginReceive(new AsyncCallback(ReceiveCallback), GlobalUDP);

                GlobalUDP.UDPClient.Send(broadcast, broadcast.Length, new IPEndPoint(IPAddress.Broadcast, 30303));
            }
            catch
            {
                MessageBox.Show(ErrorString, "Error");
            }

        }

        /// <summary>
        /// Field initializers run before the constructor body, so this message is ready for the
        /// constructor's catch.
        /// </summary>
        private readonly string ErrorString = "Unable to transmit discovery message. Check network connectivity and ensure that no other instances of this program are running.";
        /// <summary>
        /// Shared by the discovery sends and the receive loop; UDPClient is a reference, so every
        /// copy of this struct uses the same socket.
        /// </summary>
        private UdpState GlobalUDP;
        public string AppNameAndVersion { get; } = "CALBETIA Config Utility";

        public ICommand CmdExecuteAction { get; }

        /// <summary>
        /// Runs once per datagram, on whatever thread completes the receive. The datagram is
        /// decoded as ASCII and split on CRLF with empty entries dropped. Two lines are read as
        /// hostname and MAC, three as hostname, MAC and device type, and any other count is ignored
        /// but still re-arms the receive. Example: "H1\r\nM1\r\nT1\r\n" splits into three lines and
        /// adds device H1 of type T1.
        /// </summary>
        public void ReceiveCallback(IAsyncResult ar)
        {
            UdpState MyUDP = (UdpState)ar.AsyncState;
            // EndReceive fills MyUDP.EP with the sender's endpoint, and its address becomes the
            // device's IP.
            String ReceivedData = Encoding.ASCII.GetString(MyUDP.UDPClient.EndReceive(ar, ref MyUDP.EP));
            string[] ReceivedLines = ReceivedData.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            if (ReceivedLines.Length == 2)
            {
                // The bound collections must change on the UI thread; Invoke blocks this callback
                // until the add and the re-filter have finished.
                Application.Current.Dispatcher.Invoke(new Action(() =>  { 
                    // Two-line replies leave DeviceType unset, so they add nothing to DeviceTypes
                    // and pass the filter only under All Devices.
                    ListOfDiscoveredDevices.Add(new DiscoveredDevice()
                    {
                        Hostname = ReceivedLines[0].TrimEnd(),
                        IP = MyUDP.EP.Address.ToString(),
                        MAC = ReceivedLines[1].TrimEnd()
                    });
                    FilterDevices(); // Ensure real-time filtering
                }));
            }
            else if (ReceivedLines.Length == 3)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    var device = new DiscoveredDevice()
                    {
                        Hostname = ReceivedLines[0].Trim(),
                        IP = MyUDP.EP.Address.ToString(),
                        MAC = ReceivedLines[1].Trim(),
                        DeviceType = (ReceivedLines.Length > 2) ? ReceivedLines[2].Trim() : ""
                    };

                    ListOfDiscoveredDevices.Add(device);
                    
                    // Dynamically update DeviceTypes
                    if (!string.IsNullOrEmpty(device.DeviceType) && !DeviceTypes.Contains(device.DeviceType))
                    {
                        DeviceTypes.Add(device.DeviceType);
                    }

                    FilterDevices(); // Ensure real-time filtering
                }));
            }

            // Re-arming with the same state object keeps the loop going for the next datagram.
            MyUDP.UDPClient.BeginReceive(new AsyncCallback(ReceiveCallback), MyUDP);
        }



        /// <summary>
        /// Clears the known devices and broadcasts a new probe; FilterDevices then empties
        /// FilteredDevices at once, and replies refill both lists through ReceiveCallback.
        /// DeviceTypes is not cleared, so types from earlier rounds stay selectable.
        /// </summary>
        private void DiscoverBtnClick()
        {
            ListOfDiscoveredDevices.Clear();
            try
            {
                Byte[] firstDatagram = Encoding.ASCII.GetBytes("Discovery: Who dis?");
                GlobalUDP.UDPClient.Send(firstDatagram, firstDatagram.Length, new IPEndPoint(IPAddress.Broadcast, 30303));
                FilterDevices();

            }
            catch
            {
                MessageBox.Show(ErrorString, "Error");
            }
        }


        /// <summary>
        /// Passing true to SetDataObject keeps the text on the clipboard after the application
        /// exits.
        /// </summary>
        private void ContextMenuCopy(object value)
        {
            if (value == null)
                return;
            Clipboard.Clear();
            Clipboard.SetDataObject(value.ToString(), true);
        }
        /// <summary>
        /// Rebuilds FilteredDevices from ListOfDiscoveredDevices. A null source gives an empty
        /// view, and an empty type or "All Devices" copies every device. Any other type keeps only
        /// devices whose DeviceType matches exactly, case included. Example: with devices of types
        /// A, B and A and SelectedDeviceType "A", the view holds the two A devices.
        /// </summary>
        private void FilterDevices()
        {
            if (ListOfDiscoveredDevices == null)
            {
                FilteredDevices = new ObservableCollection<DiscoveredDevice>();
                return;
            }
            if (string.IsNullOrEmpty(SelectedDeviceType) || SelectedDeviceType == "All Devices")
            {
                FilteredDevices = new ObservableCollection<DiscoveredDevice>(ListOfDiscoveredDevices);
            }
            else
            {
                FilteredDevices = new ObservableCollection<DiscoveredDevice>(
                    ListOfDiscoveredDevices.Where(d => d.DeviceType == SelectedDeviceType)
                );
            }
        }
        /// <summary>
        /// Holds the previous click so DatagridDoubleClickRow can detect double-clicks by timing.
        /// </summary>
        private DiscoveredDevice _lastClickedDevice;
        private DateTime _lastClickTime;

        /// <summary>
        /// Called once per click. A second click on a row with the same IP within 500 ms opens that
        /// device's web page through the shell. Example: clicks at 0 ms and 320 ms on one device
        /// open it, while clicks at 0 ms and 600 ms do not and the later click becomes the new
        /// reference.
        /// </summary>
        private void DatagridDoubleClickRow()
        {
            if (DataGridSelectedRow == null)
                return;

            DateTime now = DateTime.Now;

            // Check if this is a double-click on the same device within 500ms
            if (_lastClickedDevice != null &&
                _lastClickedDevice.IP == DataGridSelectedRow.IP &&
                (now - _lastClickTime).TotalMilliseconds < 500)
            {
                try
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = "http://" + DataGridSelectedRow.IP,
                        UseShellExecute = true
                    });
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Failed to open device page: " + ex.Message);
                }
            }

            // Update last clicked device and time
            _lastClickedDevice = DataGridSelectedRow;
            // Updated even after the page opens, so a third click within 500 ms of the second
            // opens it again.
            _lastClickTime = now;
        }
        private void CmdDiscover_Execute(object obj)
        {
            DiscoverBtnClick();
        }
        /// <summary>
        /// The command parameter names a DiscoveredDevice property, which is looked up by
        /// reflection and read from the highlighted row. Example: the parameter "MAC" copies that
        /// row's MAC. An unknown name, or an empty or null value, copies nothing and shows no
        /// message.
        /// </summary>
        private void CmdCopy_Execute(object obj)
        {
            if (obj == null || DataGridSelectedRow == null)
            {
                MessageBox.Show("No row selected.");
                return;
            }

            string propName = obj.ToString();
            PropertyInfo prop = typeof(DiscoveredDevice).GetProperty(propName);

            if (prop != null)
            {
                string value = prop.GetValue(DataGridSelectedRow)?.ToString();

                if (!string.IsNullOrEmpty(value))
                {
                    Clipboard.SetText(value);
                    MessageBox.Show($"{propName} copied: {value}");
                }
            }
        }
        private void CmdRowDoubleClick_Execute(object obj)
        {
            if (SelectedDevices.Count > 1)
            {
               return;
            }


            if (obj is DiscoveredDevice device)
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = "http://" + device.IP,
                    UseShellExecute = true
                });
            }
        }

        /// <summary>
        /// Sends one GET per device to /admin/sat.htm with time and date URL-encoded as tm and dt,
        /// awaiting each request before the next, so devices update one after another. Failures and
        /// exceptions are reported per device and do not stop the loop; successes only go to the
        /// console.
        /// </summary>
        public async Task SetTimeAndDateForDevices(string time, string date, IEnumerable<DiscoveredDevice> devices)
        {
            if (devices == null || !devices.Any()) { MessageBox.Show("No devices selected."); return; }


            using (var client = new HttpClient())
            {
                foreach (var dev in devices)
                {
                    try
                    {
                        // Basic Auth with ASCII
                        string username = dev.DeviceType.ToLower();
                        // The username is the lower-cased device type; for types containing EDES
                        // the last character is removed, so "EDES" gives "ede". A device with no
                        // DeviceType throws here, and the catch below reports it.
                        if (dev.DeviceType.Contains("EDES")) // remove s at end
                        {
                            username = username.Remove(username.Length - 1);
                        }
                        var authBytes = System.Text.Encoding.ASCII.GetBytes(username + ":YOUR_PASSWORD");
                        // The header is replaced on the shared client before each request, so
                        // every device is sent its own credentials.
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                            System.Convert.ToBase64String(authBytes));

                        //URL encode the time and date
                        string encodedTime = WebUtility.UrlEncode(time);
                        string encodedDate = WebUtility.UrlEncode(date);

                        //Build the device URL
                        string url = $"http://{dev.IP}/admin/sat.htm?tm={encodedTime}&dt={encodedDate}";

                        //Send the GET request
                        var response = await client.GetAsync(url);

                        //Report a failure to the user, log a success to the console
                        if (!response.IsSuccessStatusCode)
                        {
                            MessageBox.Show($"Failed to update {dev.Hostname} ({dev.IP})");
                        }
                        else
                        {
                            Console.WriteLine($"✅ Updated {dev.Hostname} at {dev.IP}");
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Error sending to {dev.Hostname} ({dev.IP}): {ex.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// On OK the update for every selected device starts without being awaited, so this method
        /// returns while the requests run and any failures appear later as message boxes.
        /// </summary>
        private void OpenSetTimeWindow()
        {
            if (SelectedDevices == null || SelectedDevices.Count == 0)
            {
                MessageBox.Show("No devices selected.");
                return;
            }

            var win = new SetTimeWindow
            {
                Owner = Application.Current.MainWindow
            };

            if (win.ShowDialog() == true)
            {
                // Set the time on each selected device
                SetTimeAndDateForDevices(win.EnteredTime, win.EnteredDate, SelectedDevices);
            }

        }

        /// <summary>
        /// Appends the caller's query string unchanged to /admin/ntp.htm for each device in turn,
        /// so the caller must already have encoded it; every outcome, including exceptions, goes
        /// only to the console.
        /// </summary>
        public async Task SendSettingsToDevices(string query, IEnumerable<DiscoveredDevice> devices)
        {
            using (var client = new HttpClient())
            {
                foreach (var dev in devices)
                {
                    try
                    {
                        // Basic Auth with ASCII
                        string username = dev.DeviceType.ToLower();
                        if (dev.DeviceType.Contains("EDES")) // remove s at end
                        {
                            username = username.Remove(username.Length - 1);
                        }
                        var authBytes = System.Text.Encoding.ASCII.GetBytes(username + ":YOUR_PASSWORD");
                        client.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue("Basic", Convert.ToBase64String(authBytes));

                        string url = $"http://{dev.IP}/admin/ntp.htm?{query}";
                        var response = await client.GetAsync(url);

                        if (response.IsSuccessStatusCode)
                            Console.WriteLine($"✅ Settings updated for {dev.Hostname} ({dev.IP})");
                        else
                            Console.WriteLine($"❌ Failed for {dev.Hostname} ({dev.IP}) → {response.StatusCode}");
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"⚠️ Error sending to {dev.Hostname} ({dev.IP}): {ex.Message}");
                    }
                }
            }
        }


        /// <summary>
        /// Posts a form to /admin/ntp.htm on each device in turn. GPS mode sends only ntps=2; NTP
        /// mode sends ntps=1 with ntpe, the URL-encoded ntpi and ntpp. Example: useGps false,
        /// usePool true, ntpIp "a b" and port 123 give
        /// "ntps=1&amp;ntpe=1&amp;ntpi=a+b&amp;ntpp=123".
        /// </summary>
        public async Task SendNtpConfig(
            bool useGps,
            string ntpIp,
            int ntpPort,
            bool usePool,
            IEnumerable<DiscoveredDevice> devices)
        {
            using (var client = new HttpClient())
            {
                foreach (var dev in devices)
                {
                    try
                    {
                        // Basic Auth (ASCII)
                        string username = dev.DeviceType.ToLower();
                        if (dev.DeviceType.Contains("EDES")) { username = username.Remove(username.Length - 1); }
                        string pwd = "YOUR_PASSWORD";
                        var authBytes = System.Text.Encoding.ASCII.GetBytes(username + ":" + pwd);
                        client.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue("Basic", Convert.ToBase64String(authBytes));

                        string form;
                        if (useGps)
                        {
                            // GPS mode
                            form = "ntps=2";
                        }
                        else
                        {
                            // NTP mode
                            // ntpe: 0 = IP, 1 = Pool
                            // ntpi: IP
                            // ntpp: port
                            form =
                                $"ntps=1&" +
                                $"ntpe={(usePool ? 1 : 0)}&" +
                                $"ntpi={WebUtility.UrlEncode(ntpIp)}&" +
                                $"ntpp={ntpPort}";
                        }

                        // The form content type tells the device to parse the body as URL-encoded
                        // fields, which is why ntpIp is encoded above.
                        var content = new StringContent(
                            form,
                            System.Text.Encoding.ASCII,
                            "application/x-www-form-urlencoded");

                        string url = "http://" + dev.IP + "/admin/ntp.htm";

                        var response = await client.PostAsync(url, content);

                        if (response.IsSuccessStatusCode)
                            Console.WriteLine($"✅ Settings updated for {dev.Hostname} ({dev.IP})");
                        else
                            MessageBox.Show($"Failed for {dev.Hostname} ({dev.IP}) → {response.StatusCode}");
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Error sending to {dev.Hostname} ({dev.IP}): {ex.Message}");
                    }
                }
            }
        }


        /// <summary>
        /// Shows the NTP/GPS dialog and, on OK, passes its mode, server, port and pool choice to
        /// SendNtpConfig along with the checked devices.
        /// </summary>
        private async void OpenNtpWindow()
        {
            if (SelectedDevices == null || SelectedDevices.Count == 0)
            {
                MessageBox.Show("No devices selected.");
                return;
            }

            var win = new SettingsWindow
            {
                Owner = Application.Current.MainWindow
            };

            if (win.ShowDialog() == true)
            {
                foreach (var dev in SelectedDevices)
                {
                    await SendNtpConfig(
                            win.UseGps,
                            win.NtpIp,
                            win.NtpPort,
                            win.UsePool,
                            SelectedDevices
              );
                }
            }
        }

        private string _selectedAction;
        public string SelectedAction
        {
            get => _selectedAction;
            set
            {
                _selectedAction = value;
                OnPropertyChanged(nameof(SelectedAction));
            }
        }
        /// <summary>
        /// SelectedAction can hold a ComboBoxItem's ToString text, so the type prefix is removed
        /// before matching. Example: "System.Windows.Controls.ComboBoxItem: Set Time" becomes "Set
        /// Time". A null or unmatched value asks the user to pick an action.
        /// </summary>
        private void ExecuteSelectedAction(object obj)
        {
            // Defensive: handle nulls
            string action = (SelectedAction ?? string.Empty)
                .Replace("System.Windows.Controls.ComboBoxItem: ", "");

            switch (action)
            {
                case "Set Time":
                    OpenSetTimeWindow();
                    break;

                case "Configure NTP/GPS":
                    OpenNtpWindow();
                    break;

                case "Clock Settings":
                    OpenClockConfigWindow();
                    break;

                case "Power Save":
                    OpenPowerSaveWindow();
                    break;

                case "Set Color":
                    OpenColorWindow();
                    break;

                case "Set RGB Color":
                    OpenRGBColorWindow();
                    break;

                default:
                    MessageBox.Show("Please select an action.");
                    break;
            }
        }

        private void OpenClockConfigWindow()
        {
            if (SelectedDevices == null || SelectedDevices.Count == 0)
            {
                MessageBox.Show("No device selected.");
                return;
            }

            // Only the first checked device is handed to the dialog, whatever the size of the
            // selection.
            var win = new ClockConfigWindow(SelectedDevices.First())
            {
                Owner = Application.Current.MainWindow
            };

            win.ShowDialog();
        }

        private void OpenPowerSaveWindow()
        {
            if (SelectedDevices == null || SelectedDevices.Count == 0)
            {
                MessageBox.Show("No device selected.");
                return;
            }

            // The dialog receives the first device, but its save handler sends to every device in
            // SelectedDevices through Current.
            var win = new PowerSaveWindow(SelectedDevices.First())
            {
                Owner = Application.Current.MainWindow
            };

            win.ShowDialog();
        }

        public ICommand CmdOpenClockConfig { get; }
        public ICommand CmdOpenPowerSave { get; }

        /// <summary>
        /// IP configuration works on the highlighted grid row, unlike the other dialogs, which use
        /// the checked devices.
        /// </summary>
        private void OpenIPConfig()
        {
            if (DataGridSelectedRow == null)
            {
                MessageBox.Show("No row selected.");
                return;
            }

            var win = new IPConfigWindow(DataGridSelectedRow)
            {
                Owner = Application.Current.MainWindow
            };

            win.ShowDialog();
        }

        private void OpenColorWindow()
        {
            if (SelectedDevices == null || SelectedDevices.Count == 0)
            {
                MessageBox.Show("No device selected.");
                return;
            }
            var win = new ColorWindow(SelectedDevices.First())
            {
                Owner = Application.Current.MainWindow
            };

            win.ShowDialog();
        }

        private void OpenRGBColorWindow()
        {
            if (SelectedDevices == null || SelectedDevices.Count == 0)
            {
                MessageBox.Show("No device selected.");
                return;
            }
            var win = new SetColorRGB(SelectedDevices.First())
            {
                Owner = Application.Current.MainWindow
            };

            win.ShowDialog();
        }

        public ICommand CmdIPConfig { get; set; }

        public ICommand CmdColor { get; }

        public ICommand CmdOpenRGBColor { get; }

        /// <summary>
        /// Must run after checkbox changes for the action methods to see them; it reads only
        /// FilteredDevices, so checked devices hidden by the type filter are left out.
        /// </summary>
        public void UpdateSelectedDevices()
        {
            SelectedDevices = FilteredDevices.Where(d => d.IsSelected).ToList();
        }
        /// <summary>
        /// The checkboxes show only when a specific type is chosen, so multi-device selection
        /// happens within one device type; this check ignores case.
        /// </summary>
        public Visibility CheckboxColumnVisibility
        {
            get
            {
                return string.IsNullOrEmpty(SelectedDeviceType) || SelectedDeviceType.Equals("All Devices", StringComparison.OrdinalIgnoreCase)
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            }
        }

    }
}
