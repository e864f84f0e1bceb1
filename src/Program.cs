using System.ServiceProcess;

namespace HiProMonitor.HiProMonitorService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
			{
				new HiProMonitorService()
			};
            // Blocks until all services stop; the service control manager must launch this
            // process.
            ServiceBase.Run(ServicesToRun);
        }       
        
    }
}
