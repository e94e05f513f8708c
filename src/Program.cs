/*
 * Starts the process as a Windows service host by passing a single WeatherService to
 * ServiceBase.Run, which blocks until the service stops.
 */
using System.ServiceProcess;

namespace PoshService
{
    static class Program
    {
        /// <summary>
        /// Point d'entrée principal de l'application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new WeatherService()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
