/*
 * Runs as a Windows service that hosts an OPC DA server. On start it first sets process-wide COM
 * security from the server's AppID, then initializes the server, creates ten read-writable tags
 * and registers the class object so clients can connect. When the server reports that it has been
 * released, the service revokes the class object and stops itself. COM security is set before the
 * server is created because CoInitializeSecurity has to run before COM marshals any interface in
 * the process.
 */
using System;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Galtenor.OPC.ServerToolkit.CLRWrapper;

namespace ClrOpcService
{
    public class OpcService : ServiceBase
    {
        /// <summary>
        /// One GUID is passed to CoInitializeSecurity as the AppID and to Initialize, and Program
        /// uses it to register and unregister the server.
        /// </summary>
        internal static Guid ServerGuid = new Guid("{304B98CC-C9A7-4258-8DD1-85532FA664C6}");
        OPCDAServer Server;
    
        public OpcService()
        {
            this.CanShutdown = true;
            this.ServiceName = Program.ServiceName;
        }
        
        protected override void OnStart(string[] args)
        {

            // COM reads who may connect, and the authentication level, from the server's AppID.
            IntPtr appId = Helper.GuidToHGlobal(ServerGuid);
            Winapi.CoInitializeSecurity(appId,
                              0,
                              IntPtr.Zero,
                              IntPtr.Zero,
                              Winapi.RpcAuthnLevel.Default,
                              Winapi.RpcImpLevel.Default,
                              IntPtr.Zero,
                              Winapi.EoAuthnCap.AppID,
                              IntPtr.Zero);
            // The GUID buffer is not used after the call and is freed at once.
            Marshal.FreeHGlobal(appId);

            Server = new OPCDAServer();
            // CoInitMultiThreaded matches the MTAThread apartment that Program sets on Main.
            Server.Initialize(ServerGuid, 50, 50, ServerOptions.CoInitMultiThreaded, '.', 100);
            
            // Creates tag ids 0 to 9 with names "Service.Tag0" to "Service.Tag9".
            for (int i = 0; i < 10; i++)
                Server.CreateTag(i, "Service.Tag" + i, AccessRights.readWritable, "tag" + i);

            Server.BeginUpdate();
            Server.EndUpdate(true);
            // The handler is attached before RegisterClassObject, so it is in place before clients
            // can connect.
            Server.Events.ServerReleased += new ServerReleasedEventHandler(Events_ServerReleased);
            Server.RegisterClassObject();

        }

        void Events_ServerReleased(object sender, ServerReleasedArgs e)
        {
            // Revoking first stops new clients from activating the server while the service is
            // stopping.
            Server.RevokeClassObject();
            Stop();
        }

        protected override void OnStop()
        {
           
        }
    }
}
