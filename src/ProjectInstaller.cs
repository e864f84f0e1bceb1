/*
 * Installs HiProMonitorService as a Windows service that runs under LocalSystem and starts
 * automatically at boot. The constructor builds a process installer and a service installer, then
 * hooks the service installer's AfterInstall event so the service is also started as soon as
 * installation finishes.
 */
using System.ComponentModel;
using System.ServiceProcess;

namespace HiProMonitor.HiProMonitorService
{
    /// <summary>
    /// RunInstaller(true) lets install tools discover and run this installer from the assembly.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        private IContainer components = null;

        private ServiceProcessInstaller hiproServiceProcessInstaller;
        private ServiceInstaller hiproServiceInstaller;

        private void InitializeComponent()
        {
            this.hiproServiceProcessInstaller = new ServiceProcessInstaller();
            this.hiproServiceInstaller = new ServiceInstaller();

            // hiproServiceProcessInstaller
            // The service runs in the system context.
            this.hiproServiceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;

            // The service is run under the system user.
            this.hiproServiceProcessInstaller.Password = null;
            this.hiproServiceProcessInstaller.Username = null;

            // hiproServiceInstaller
            this.hiproServiceInstaller.ServiceName = "HiProMonitorService";
            this.hiproServiceInstaller.StartType = ServiceStartMode.Automatic;

            // ProjectInstaller
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
                this.hiproServiceProcessInstaller,
                this.hiproServiceInstaller});

        }



        public ProjectInstaller()
        {
            InitializeComponent();
            // Subscribing only after InitializeComponent matters, since the field is null until
            // then.
            hiproServiceInstaller.AfterInstall += new System.Configuration.Install.InstallEventHandler(hiproServiceInstaller_AfterInstall);
        }

        void hiproServiceInstaller_AfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
        {
            //Start Service at Service Installation
            using (ServiceController sc = new ServiceController(hiproServiceInstaller.ServiceName))
            {
                // The ServiceName set during initialization is used so the started service is the
                // one just installed.
                sc.Start();
            }
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
