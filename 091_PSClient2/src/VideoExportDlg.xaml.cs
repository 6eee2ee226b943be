using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using LANVETRO;
using PSClientBase;
using PSVideoIntrf;

namespace PSClient2
{
    /// <summary>
    /// Start page of the exporter: the camera and position the client handed over on stdin (App), the exporters of
    /// the camera's driver; runs the chosen one over the span into a file and shows how far it has come. A failed
    /// start is shown here instead.
    /// </summary>
    public partial class VideoExportDlg : Window
    {
        /// <summary>
        /// The default file name starts with the span in this form, from_till.
        /// </summary>
        const string DATE_FORMAT = "yyyyMMddTHHmmss";

        readonly App f_app;
        VideoExport f_export;
        /// <summary>
        /// The exporter started, until it has stopped.
        /// </summary>
        IPSMediaExport f_exporter;

        public VideoExportDlg()
        {
            InitializeComponent();
            f_app = (App)Application.Current;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            start_btn.IsEnabled = false;
            if (f_app.f_startup_ex != null)
            {
                ShowError(f_app.f_startup_ex);
                return;
            }

            Title = string.Format("Экспорт видео: {0}", f_app.f_camera.Name);
            // The span starts at the client's position and lasts a minute.
            range_ctrl.From = f_app.f_position;
            range_ctrl.Till = f_app.f_position.AddMinutes(1);
            try
            {
                f_export = new VideoExport(f_app.f_camera.Driver, f_app.f_camera.Ident);
            }
            catch (Exception ex)
            {
                ShowError(ex);
                return;
            }
            if (f_export.Exporters.Length == 0)
            {
                msg_tb.Text = "Драйвер камеры не поддерживает экспорт видео.";
                return;
            }
            exporters_cb.ItemsSource = f_export.Exporters;
            exporters_cb.SelectedIndex = 0;
            start_btn.IsEnabled = true;
        }

        /// <summary>
        /// Shows the innermost message, as the application's error handler does.
        /// </summary>
        private void ShowError(Exception ex)
        {
            Trace.WriteLine(ex);
            while (ex.InnerException != null)
                ex = ex.InnerException;
            msg_tb.Text = ex.Message;
        }

        private IPSMediaExport SelectedExporter
        {
            get { return exporters_cb.SelectedItem as IPSMediaExport; }
        }

        private void exporters_cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var exporter = SelectedExporter;
            if (exporter == null)
                return;
            format_cb.ItemsSource = exporter.AvailableFormats;
            format_cb.SelectedItem = exporter.Format;
            container_cb.ItemsSource = exporter.AvailableContainers;
            container_cb.SelectedItem = exporter.Container;
            titles_chb.IsEnabled = exporter.IsTitlingAvailable;
            titles_chb.IsChecked = exporter.IsTitlingAvailable;
            if (string.IsNullOrWhiteSpace(file_tb.Text))
                file_tb.Text = DefaultFileName();
        }

        /// <summary>
        /// The container's extension, none when the exporter chooses the container.
        /// </summary>
        private string Extension
        {
            get
            {
                var container = container_cb.SelectedItem as PSVideoContainer?;
                if (container == null || container == PSVideoContainer.Unknown)
                    return null;
                return container.Value.ToString().ToLowerInvariant();
            }
        }

        private void container_cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Extension != null && !string.IsNullOrWhiteSpace(file_tb.Text))
                file_tb.Text = Path.ChangeExtension(file_tb.Text.Trim(), Extension);
        }

        /// <summary>
        /// In the user's videos: from_till_camera, with the container's extension.
        /// </summary>
        private string DefaultFileName()
        {
            var invalid = Path.GetInvalidFileNameChars();
            string camera = new string(f_app.f_camera.Name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
            string name = string.Format("{0}_{1}_{2}", range_ctrl.From.Value.ToString(DATE_FORMAT), range_ctrl.Till.Value.ToString(DATE_FORMAT), camera);
            if (Extension != null)
                name += "." + Extension;
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), name);
        }

        private void file_browse_btn_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new SaveFileDialog();
            string file = file_tb.Text.Trim();
            if (file.Length > 0)
            {
                dlg.InitialDirectory = Path.GetDirectoryName(file);
                dlg.FileName = Path.GetFileName(file);
            }
            if (Extension != null)
            {
                dlg.DefaultExt = Extension;
                dlg.Filter = string.Format("Видеозаписи (*.{0})|*.{0}", Extension);
            }
            if (dlg.ShowDialog(this) == true)
                file_tb.Text = dlg.FileName;
        }

        private static System.Drawing.Font ToFont(FontControl2 ctrl)
        {
            var typeface = ctrl.SelectedTypeface;
            var style = System.Drawing.FontStyle.Regular;
            if (typeface.Weight >= FontWeights.Bold)
                style |= System.Drawing.FontStyle.Bold;
            if (typeface.Style == FontStyles.Italic)
                style |= System.Drawing.FontStyle.Italic;
            return new System.Drawing.Font(typeface.FontFamily.Source, ctrl.SelectedSize, style, System.Drawing.GraphicsUnit.Pixel);
        }

        private static System.Drawing.Brush ToBrush(FontControl2 ctrl)
        {
            Color c = ctrl.SelectedColor;
            return new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B));
        }

        private void start_btn_Click(object sender, RoutedEventArgs e)
        {
            var exporter = SelectedExporter;
            if (exporter == null)
                return;
            if (range_ctrl.From == null || range_ctrl.Till == null)
            {
                msg_tb.Text = "Не задан период экспорта.";
                return;
            }
            DateTime from = range_ctrl.From.Value, till = range_ctrl.Till.Value;

            try
            {
                if (format_cb.SelectedItem != null)
                    exporter.Format = (PSFrameFormat)format_cb.SelectedItem;
                if (container_cb.SelectedItem != null)
                    exporter.Container = (PSVideoContainer)container_cb.SelectedItem;
                if (cam_font.SelectedTypeface != null)
                    exporter.CamFont = ToFont(cam_font);
                exporter.CamForeground = ToBrush(cam_font);
                IPSTitlerForwardSource titler = null;
                if (titles_chb.IsChecked == true)
                {
                    if (titler_font.SelectedTypeface != null)
                        exporter.TitlerFont = ToFont(titler_font);
                    exporter.TitlerForeground = ToBrush(titler_font);
                    titler = new PSTitlerSource(f_app.f_camera, from, till);
                }

                f_exporter = exporter;
                exporter.ExportEvent += Exporter_ExportEvent;
                SetRunning(true);
                progress_pb.Value = 0;
                msg_tb.Text = "Экспорт...";
                f_export.Start(exporter, f_app.f_camera, from, till, f_app.f_time_offset, file_tb.Text.Trim(), titler);
            }
            catch (Exception ex)
            {
                exporter.ExportEvent -= Exporter_ExportEvent;
                f_exporter = null;
                SetRunning(false);
                ShowError(ex);
            }
        }

        private void stop_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                f_exporter?.Stop();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Comes from the exporter's thread.
        /// </summary>
        private void Exporter_ExportEvent(object sender, PSVideoExportEventArgs args)
        {
            Dispatcher.BeginInvoke(new Action(() => ShowProgress(args)));
        }

        private void ShowProgress(PSVideoExportEventArgs args)
        {
            if (args.Exporter != f_exporter)
                return;
            progress_pb.Value = VideoExport.Progress(args.Exporter, args.Position);
            switch (args.State)
            {
                case PSVideoExportState.Running:
                    msg_tb.Text = string.Format("Экспорт: {0:G}", args.Position);
                    return;
                case PSVideoExportState.Stopped:
                    msg_tb.Text = args.Position >= args.Exporter.Till ? "Экспорт завершён." : "Экспорт остановлен.";
                    break;
                case PSVideoExportState.Error:
                    ShowError(args.Error);
                    break;
            }
            f_exporter.ExportEvent -= Exporter_ExportEvent;
            f_exporter = null;
            SetRunning(false);
        }

        private void SetRunning(bool running)
        {
            foreach (var ctrl in new Control[] { exporters_cb, format_cb, container_cb, range_ctrl, file_tb, file_browse_btn, titles_chb, start_btn })
                ctrl.IsEnabled = !running;
            if (!running)
                titles_chb.IsEnabled = SelectedExporter != null && SelectedExporter.IsTitlingAvailable;
            stop_btn.IsEnabled = running;
        }

        private void close_btn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// A running export is stopped when the user agrees; the exporters are let go.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (f_exporter != null)
            {
                if (MyMsgBox.Show(this, "Прервать экспорт?", null, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    e.Cancel = true;
                    return;
                }
                f_exporter.ExportEvent -= Exporter_ExportEvent;
                f_exporter.Stop();
                f_exporter = null;
            }
            if (f_export != null)
                foreach (var exporter in f_export.Exporters)
                    exporter.Dispose();
        }
    }
}
