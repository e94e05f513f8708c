/*
 * A Windows service that, while started, appends a simulated temperature reading to a log file
 * every two seconds. The constructor builds the timer and its handler, and OnStart and OnStop only
 * start and stop it, so tempValue keeps drifting across restarts. Failures are written to the
 * event log under the service name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Timers;

namespace PoshService
{
    public class WeatherService : ServiceBase
    {
        private Timer weatherTimer;
        private string logPath;
        private int tempValue = 21; // Initial temperature
        private System.ComponentModel.IContainer components = null;

        public WeatherService()
        {
            // Must run before the timer is wired, because it sets ServiceName, which the error
            // handler uses as the event source.
            InitializeComponent();
            logPath = @"C:\Temp\PoshWeatherService.log";
            
            // Initialize Timer here
            weatherTimer = new Timer();
            weatherTimer.Interval = 2000; // 2 seconds
            weatherTimer.Elapsed += (sender, args) =>
            {
                string message = "";
                try
                {
                    // AppendText creates the file if it is missing, but a missing directory throws
                    // an IOException, which the catch below handles.
                    using (StreamWriter sw = File.AppendText(logPath))
                    {
                       
                            // Random temp change between -4 and 3
                            Random rand = new Random();
                            // The upper bound is exclusive. For example, from 21 a draw of -4
                            // gives 17.
                            int dailyChange = rand.Next(-4, 4);
                            tempValue += dailyChange;

                            message = $"{DateTime.Now:HH:mm} - current temperature is {tempValue} C";
                            sw.WriteLine(message);
                        
                    }
                }
                catch (SystemException ex)
                {
                    // Only SystemException subclasses, such as IO and access errors, reach this
                    // branch.
                    message = $"Error during Posh Weather Service operations ({ex.Message})";
                    // Writes under this service's own name as the source.
                    EventLog.WriteEntry(ServiceName, message, EventLogEntryType.Error, 1000);
                }
                
            };
        }
        
        protected override void OnStart(string[] args)
        {
            weatherTimer.Start();
        }

        protected override void OnStop()
        {
            weatherTimer.Stop();
        }
        
        // Component Designer generated code follows:

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }
    }
}
