using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SELRABEX.Controls.Tests
{
    /// <summary>
    /// An X display for the windows: the one given (xvfb-run), else an Xvfb of this run on a free display.
    /// </summary>
    public sealed class Display : IDisposable
    {
        readonly Process f_xvfb;

        public Display()
        {
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                return;
            f_xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -screen 0 1024x768x24 -nolisten tcp")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            Environment.SetEnvironmentVariable("DISPLAY", ":" + f_xvfb.StandardOutput.ReadLine().Trim());
        }

        public void Dispose()
        {
            if (f_xvfb != null)
            {
                f_xvfb.Kill();
                f_xvfb.WaitForExit();
            }
        }
    }

    public class WindowTests : IClassFixture<Display>
    {
        /// <summary>Runs the window code on a UI thread of its own.</summary>
        static void OnUiThread(Action action)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
                throw new Exception(error.Message, error);
        }

        /// <summary>Pixels of the titler's text colour (green) in what the control draws.</summary>
        static int TextPixels(Control control)
        {
            control.Refresh();
            using (var bmp = new Bitmap(control.Width, control.Height))
            {
                control.DrawToBitmap(bmp, new Rectangle(Point.Empty, control.Size));
                int count = 0;
                for (int x = 0; x < bmp.Width; x++)
                    for (int y = 0; y < bmp.Height; y++)
                    {
                        var c = bmp.GetPixel(x, y);
                        if (c.G > 80 && c.R < 100 && c.B < 100)
                            count++;
                    }
                return count;
            }
        }

        /// <summary>
        /// The titler form laid over a window shows the lines it is fed (in its green text colour) and
        /// "#CLRSCR" clears them.
        /// </summary>
        [Fact]
        public void TitlerFormShowsItsLinesAndClearsOnClrScr()
        {
            OnUiThread(() =>
            {
                using (var host = new Form { Text = "Видео", ClientSize = new Size(480, 360), StartPosition = FormStartPosition.Manual, Location = new Point(20, 20) })
                using (var titler = new TitlerForm())
                {
                    var video = new Panel { Dock = DockStyle.Fill, BackColor = Color.Black };
                    host.Controls.Add(video);
                    host.Show();
                    titler.Attach(host, video);
                    Application.DoEvents();
                    Assert.Equal(video.Size, titler.Titler.Size);
                    Assert.Equal(0, TextPixels(titler.Titler));

                    titler.AddCheckTVLine("Касса 1: Открытие чека");
                    titler.AddCheckTVLine("Хлеб 1 x 45.00\r\nМолоко 2 x 80.00");
                    Application.DoEvents();
                    Assert.True(TextPixels(titler.Titler) > 50);

                    titler.AddCheckTVLine("#CLRSCR");
                    Application.DoEvents();
                    Assert.Equal(0, TextPixels(titler.Titler));
                    titler.Detach();
                }
            });
        }

        /// <summary>
        /// The playback slider builds with its button bitmaps and reports the state and speed of a button.
        /// </summary>
        [Fact]
        public void SliderButtonsReportStateAndSpeed()
        {
            OnUiThread(() =>
            {
                using (var form = new Form { ClientSize = new Size(480, 80) })
                {
                    var slider = new GalneNorControl { Dock = DockStyle.Fill };
                    form.Controls.Add(slider);
                    form.Show();
                    Application.DoEvents();
                    GalneNorStateChangedArgs args = null;
                    slider.StateChanged += (s, e) => args = e;
                    var button = (ToolStripButton)typeof(GalneNorControl).GetField("_4x_bw", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(slider);
                    Assert.NotNull(button.Image);
                    button.PerformClick();
                    Assert.Equal(GalneNorControlState.Play, args.State);
                    Assert.Equal(-4, args.Speed);
                }
            });
        }
    }
}
