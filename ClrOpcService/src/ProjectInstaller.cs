using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace ClrOpcService
{
    /// <summary>
    /// Installs the service that COM starts when a client asks for the server.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            ServiceProcessInstaller processInstaller = new ServiceProcessInstaller();
            processInstaller.Account = ServiceAccount.LocalSystem;

            ServiceInstaller serviceInstaller = new ServiceInstaller();
            serviceInstaller.ServiceName = Program.ServiceName;
            serviceInstaller.StartType = ServiceStartMode.Manual;

            Installers.AddRange(new Installer[] { processInstaller, serviceInstaller });
        }
    }
}
