using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Galtenor.OPC.ServerToolkit.CLRWrapper
{
    /// <summary>
    /// COM's standard class factory interface.
    /// </summary>
    [ComImport, Guid("00000001-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IClassFactory
    {
        [PreserveSig]
        int CreateInstance(IntPtr outer, ref Guid iid, out IntPtr instance);

        [PreserveSig]
        int LockServer([MarshalAs(UnmanagedType.Bool)] bool fLock);
    };

    /// <summary>
    /// The server's class object. It counts the clients' locks and tells the server when the last
    /// one is let go.
    /// </summary>
    [ComVisible(true)]
    internal class ClassFactory : IClassFactory
    {
        private OPCDAServer m_server;
        private int m_locks;

        public ClassFactory(OPCDAServer server)
        {
            m_server = server;
        }

        public int CreateInstance(IntPtr outer, ref Guid iid, out IntPtr instance)
        {
            // The OPC DA objects that serve clients are not part of this library.
            instance = IntPtr.Zero;
            return (int)ErrorCodes.NotImplemented;
        }

        public int LockServer(bool fLock)
        {
            if (fLock)
                Interlocked.Increment(ref m_locks);
            else if (Interlocked.Decrement(ref m_locks) == 0)
                m_server.Events.RaiseServerReleased(m_server, new ServerReleasedArgs(false));
            return (int)ErrorCodes.Ok;
        }
    };
}
