/*
 * Acts as the process entry point. It checks only the first command-line argument. If it contains
 * "-r" or "-s", the program installs the service and then registers the OPC server. If it contains
 * "-u", it uninstalls the service and then unregisters the server. Any other argument, or no
 * argument, runs the service under the service control manager. When installing or uninstalling
 * throws, the program prints the message and exits without running the service.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Diagnostics;
using System.Collections;
using System.Configuration.Install;
using System.IO;


using Galtenor.OPC.ServerToolkit.CLRWrapper;

namespace ClrOpcService
{
    static class Program
    {
        internal static string ServiceName = "ClrOpcService";
        
        /// <summary>
        /// The main entry point for the application.
        /// </summary>

        [MTAThread]
        static void Main(string[] args)
        {

            if (args.Length > 0)
            {
                try
                {
                    // IndexOf matches substrings, so "--start" also installs. This test runs
                    // before the "-u" test, so an argument such as "-ru" installs.
                    if (args[0].IndexOf("-r") != -1 || args[0].IndexOf("-s") != -1)
                    {
                        IDictionary savedState = new Hashtable();
                        AssemblyInstaller installer = new AssemblyInstaller();
                        // The installer is pointed at the running executable, so it uses the
                        // installer classes in this assembly.
                        installer.Path = Process.GetCurrentProcess().MainModule.FileName;
                        installer.UseNewContext = true;
                        installer.Install(savedState);
                        // Commit receives the same savedState dictionary that Install filled.
                        installer.Commit(savedState);

                        // This runs only after the install has been committed. If Install or
                        // Commit throws, the server is not registered.
                        OPCDAServer.RegisterServer(OpcService.ServerGuid, "Galtenor Software", Program.ServiceName, "Galtenor.Sample.ClrOpcService", "1.0", Program.ServiceName);
                                                
                        Console.WriteLine(ServiceName + " registered.");
                        return;
                    }
                    else if (args[0].IndexOf("-u") != -1)
                    {
                        IDictionary savedState = new Hashtable();
                        AssemblyInstaller installer = new AssemblyInstaller();
                        installer.Path = Process.GetCurrentProcess().MainModule.FileName;
                        installer.UseNewContext = true;
                        installer.Uninstall(savedState);

                        // The server is unregistered only if Uninstall did not throw.
                        OPCDAServer.UnregisterServer(OpcService.ServerGuid);
                        
                        Console.WriteLine(ServiceName + " unregistered.");
                        return;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    return;
                }
            }

            ServiceBase[] servicesToRun = new ServiceBase[] 
			{ 
				new OpcService() 
			};
            // Blocks until the service stops.
            ServiceBase.Run(servicesToRun);
        }
    }
}
