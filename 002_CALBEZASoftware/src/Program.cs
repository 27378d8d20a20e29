using System.ServiceProcess;

namespace _CALBEZA_Software
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            // The only service hosted in this process.
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new _norvaRia() 
			};
            ServiceBase.Run(ServicesToRun);
        }
    }
}
