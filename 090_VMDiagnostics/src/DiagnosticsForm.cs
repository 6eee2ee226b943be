using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace VMDiagnostics
{
    /// <summary>
    /// Окно запуска без параметров: запускает диагностику (эту же программу с /console) в папке установки.
    /// </summary>
    internal sealed class DiagnosticsForm : Form
    {
        private readonly Button f_start_button;

        public DiagnosticsForm()
        {
            Text = "Диагностика ПО \"ВидеоМаркет\"";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            ClientSize = new Size(420, 130);

            var label = new Label
            {
                Text = "Проверка оборудования, настроек и базы данных. Отчёт и архив со сведениями сохраняются в папке установки.",
                Location = new Point(12, 12),
                Size = new Size(396, 48)
            };
            f_start_button = new Button { Text = "Запустить диагностику", Location = new Point(12, 80), Size = new Size(190, 32) };
            f_start_button.Click += start_button_Click;
            var close_button = new Button { Text = "Закрыть", Location = new Point(318, 80), Size = new Size(90, 32), DialogResult = DialogResult.Cancel };
            CancelButton = close_button;
            Controls.AddRange(new Control[] { label, f_start_button, close_button });
        }

        private void start_button_Click(object sender, EventArgs e)
        {
            try
            {
                // Started through the shell, the console program gets a console of its own.
                Process.Start(new ProcessStartInfo(Assembly.GetExecutingAssembly().Location, "/console")
                {
                    WorkingDirectory = Environment.CurrentDirectory
                });
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
