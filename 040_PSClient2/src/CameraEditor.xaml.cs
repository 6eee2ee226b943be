/*
 * Edits a PSDBCamera record in a WPF user control. Setting Record fills the titler and device
 * lists, fills in a missing object reference and code, and makes the camera the data context. The
 * Driver property is two-way bound to the camera's Driver field and kept in step with Device, the
 * DeviceInfo whose Assembly matches it. Two lock flags stop the pair from re-triggering each
 * other. Every Device change rebuilds the settings panel from that device's own element and
 * forwards its edits through Changed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Reflection;
using PS3Intrf;
using TORDENO.DataModel;
using PSSDB;
using LANVETRO;
using PSBase;
using DorbeNia;
using PSDeviceIntrf;

namespace PSClient2
{
    /// <summary>
    /// Логика взаимодействия для CameraEditor.xaml
    /// </summary>
    public partial class CameraEditor : UserControl, IPSRecordEditor, IPSElementCuckoo
    {
        /// <summary>
        /// Device holds the selected video device; its callback writes Driver back and rebuilds the
        /// settings panel.
        /// </summary>
        public static readonly DependencyProperty DeviceProperty = DependencyProperty.Register("Device", typeof(DeviceInfo), typeof(CameraEditor),
            new PropertyMetadata(DevicePropertyChanged));
        public static readonly DependencyProperty DriverProperty = DependencyProperty.Register("Driver", typeof(string), typeof(CameraEditor),
            new PropertyMetadata(DriverPropertyChanged));


        public DeviceInfo Device
        {
            get { return (DeviceInfo)GetValue(DeviceProperty); }
            set { SetValue(DeviceProperty, value); }
        }


        public string Driver
        {
            get { return (string)GetValue(DriverProperty); }
            set { SetValue(DriverProperty, value); }
        }

        /// <summary>
        /// Set while DevicePropertyChanged writes Driver, so DriverPropertyChanged returns at once
        /// instead of looking the device up again.
        /// </summary>
        bool f_driver_changed_lock;
        /// <summary>
        /// Set while DriverPropertyChanged writes Device, so DevicePropertyChanged does not write
        /// Driver back, though it still calls UpdateSettings.
        /// </summary>
        bool f_device_changed_lock;
        static void DriverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (CameraEditor)d;
            if (c.f_driver_changed_lock)
            {
                return;
            }

            c.f_device_changed_lock = true;
            try
            {
                // The Record setter fills ItemsSource; until then it is null and Device is
                // cleared.
                var ds = (DeviceInfo[])c.device_combo.ItemsSource;
                if (ds == null)
                {
                    c.Device = null;
                }
                else
                {
                    // Yields null when no scanned device has this assembly, and throws if two
                    // devices share it.
                    c.Device = ds.SingleOrDefault(i => i.Assembly.Equals(e.NewValue));
                }
            }
            finally
            {
                c.f_device_changed_lock = false;
            }
        }

        static void DevicePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (CameraEditor)d;
            if (!c.f_driver_changed_lock && !c.f_device_changed_lock)
            {
                c.f_driver_changed_lock = true;
                try
                {
                    var di = (DeviceInfo)e.NewValue;
                    if (di == null)
                    {
                        c.Driver = null;
                    }
                    else
                    {
                        c.Driver = di.Assembly;
                    }
                }
                finally
                {
                    c.f_driver_changed_lock = false;
                }
            }

            // Runs outside the lock check, so the panel is rebuilt even when Device changed only
            // because Driver did.
            c.UpdateSettings();
        }

        public CameraEditor()
        {
            InitializeComponent();

            // The path resolves against the DataContext, which Record sets to the camera, so
            // picking a device writes its assembly into the record.
            var b = new Binding("Driver");
            b.Mode = BindingMode.TwoWay;
            b.NotifyOnSourceUpdated = true;
            this.SetBinding(DriverProperty, b);
        }



        PSDBCamera f_camera;
        public object Record
        {
            get
            {
                return f_camera;
            }
            set
            {
                // Null clears the form; any other type throws.
                if (value == null || value is PSDBCamera)
                {
                    f_camera = (PSDBCamera)value;
                    if (f_camera == null)
                    {
                        this.DataContext = null;
                        return;
                    }

                    // A camera with no object reference gets the first object in sorted order;
                    // First throws if there are no objects.
                    if (!f_camera.POSObject.HasReference)
                        f_camera.POSObject.TypedKey = f_camera.Database.POSObjects.SelectWithAutoSort().First().Code;

                    // A code of zero or less gets the next free one: with existing codes 1, 2 and
                    // 5 the new camera gets 6. Max throws if the object has no cameras.
                    if (f_camera.Code <= 0)
                        f_camera.Code = f_camera.POSObject.TypedRecord.Cameras.Max(i => i.Code) + 1;

                    corner_combo.ItemsSource = f_camera.Database.Titlers.SelectWithAutoSort();
                    // Both combos share one list of titlers.
                    overlay_combo.ItemsSource = corner_combo.ItemsSource;

                    // The list is rescanned on every assignment. It is kept as an array because
                    // DriverPropertyChanged casts ItemsSource to DeviceInfo[].
                    device_combo.ItemsSource = DeviceInfo.Scan("DEVICEINFO").Where(i => i.IsVideoSupported).ToArray();

                    // Set last, so that when the Driver binding fires, device_combo already has
                    // items and the matching device can be found.
                    this.DataContext = f_camera;
                }
                else
                {
                    throw new InvalidCastException("Ожидалось PSDBCamera");
                }
            }
        }

        public event EventHandler Changed;
        private void ChangedHandler(object sender, EventArgs e)
        {
            if (Changed != null)
                Changed(this, e);
        }

        private void clear_corner_button_Click(object sender, RoutedEventArgs e)
        {
            corner_combo.SelectedItem = null;
        }

        private void clear_overlay_button_Click(object sender, RoutedEventArgs e)
        {
            overlay_combo.SelectedItem = null;
        }

        private void clear_device_button_Click(object sender, RoutedEventArgs e)
        {
            device_combo.SelectedItem = null;
        }

        private void UpdateSettings()
        {
            if (Device != null)
            {
                // Each call builds a fresh element, which replaces the previous one in the border.
                FrameworkElement el = Device.CreateElement();
                Binding b = new Binding("Ident");
                b.Mode = BindingMode.TwoWay;
                b.NotifyOnSourceUpdated = true;
                // The element's type must expose a public static UriProperty field; otherwise
                // GetField returns null and the next call throws.
                DependencyProperty p = (DependencyProperty)el.GetType().GetField("UriProperty", BindingFlags.Static | BindingFlags.Public).GetValue(null);
                el.SetBinding(p, b);
                // The binding notifies on source update, so each edit of Ident in the device panel
                // raises Changed.
                el.SourceUpdated += ChangedHandler;
                settings_border.Content = el;
                settings_border.Visibility = Visibility.Visible;
                preview_border.Visibility = Visibility.Visible;
                chb_queue.Visibility = Visibility.Visible;
            }
            else
            {
                settings_border.Content = null;
                settings_border.Visibility = Visibility.Collapsed;
                preview_border.Visibility = Visibility.Collapsed;
                chb_queue.Visibility = Visibility.Collapsed;
            }
        }

        private void test_button_Click(object sender, RoutedEventArgs e)
        {
            // Sends a live task for this camera to the vh preview.
            vh.SendVideoTask(f_camera, PSVideoIntrf.PSMediaTask.CreateLive(null), false);
        }

        private void userControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateSettings();
        }

        private void vh_Unloaded(object sender, RoutedEventArgs e)
        {
            // Drops the preview connection when vh leaves the tree.
            vh.Disconnect();
        }

        public void Refresh()
        {
            // Nothing happens until a record has been assigned.
            if (f_camera != null)
                PSClientBase.PSClientStatic.ClientContent.InsertOrUpdate(f_camera);
        }

        FrameworkElement[] IPSElementCuckoo.StealElements(Predicate<FrameworkElement> predicate)
        {
            // Hands over no elements, whatever the predicate.
            return new FrameworkElement[] { };
        }

        private void combo_Loaded(object sender, RoutedEventArgs e)
        {
            // A camera already stored under its ID keeps its titlers; only unsaved ones get the
            // titlers with keys 1 and 2.
            if (f_camera.Database.Cameras.GetByKey(f_camera.ID) != null)
                return;

            corner_combo.SelectedItem = f_camera.Database.Titlers.GetByKey(1);
            overlay_combo.SelectedItem = f_camera.Database.Titlers.GetByKey(2);
        }

        /// <summary>
        /// No checks are made here.
        /// </summary>
        public void CheckValues()
        { }
    }
}
