/*
 * Registers the Windows service: RunInstaller lets install tooling find this class, which adds a
 * service installer set to start automatically and a process installer running under LocalSystem.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace PSServer3
{
    [RunInstaller(true)]
    public class PServerInstaller : Installer
    {
        private IContainer components = null;
        private ServiceInstaller service_installer;
        private ServiceProcessInstaller service_process_installer;

        public PServerInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            service_installer = new ServiceInstaller(); 
            service_process_installer = new ServiceProcessInstaller();

            service_installer.Description = "Серверная часть ВидеоМаркет";
            service_installer.DisplayName = "ВидеоМаркет сервер";
            service_installer.ServiceName = "PSServer3";
            service_installer.StartType = ServiceStartMode.Automatic;

            service_process_installer.Account = ServiceAccount.LocalSystem;
            service_process_installer.Password = null;
            service_process_installer.Username = null;

            Installers.AddRange(new Installer[] {
            this.service_installer,
            this.service_process_installer});
        }
    }
}
