using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace Galtenor.OPC.ServerToolkit.CLRWrapper
{
    /// <summary>
    /// The events that the server raises to its host.
    /// </summary>
    public class ServerEvents
    {
        /// <summary>
        /// Raised when the last client has let go of the server.
        /// </summary>
        public event ServerReleasedEventHandler ServerReleased;

        internal void RaiseServerReleased(object sender, ServerReleasedArgs e)
        {
            ServerReleasedEventHandler handler = ServerReleased;
            if (handler != null)
                handler(sender, e);
        }
    };

    /// <summary>
    /// An OPC DA server: the tags of its address space and its class object registered with COM.
    /// </summary>
    public class OPCDAServer
    {
        internal class Tag
        {
            public int Id;
            public string Name;
            public AccessRights Rights;
            public object Value;
            public Quality Quality = new Quality(QualityBits.badWaitingForInitialData);
            public FileTime Timestamp = FileTime.Unspecified;
        };

        private const uint COINIT_MULTITHREADED = 0x0;
        private const uint COINIT_APARTMENTTHREADED = 0x2;
        private const uint CLSCTX_LOCAL_SERVER = 0x4;
        private const uint REGCLS_MULTIPLEUSE = 0x1;

        private Guid m_clsid;
        private int m_maxTags;
        private uint m_cookie;
        private ServerEvents m_events = new ServerEvents();
        internal readonly List<Tag> Tags = new List<Tag>();

        public ServerEvents Events
        {
            get { return m_events; }
        }

        /// <summary>
        /// Keeps the server's clsid and tag limit and joins COM in the apartment that the options name.
        /// Nothing in this library scans, updates on a timer or browses branches, so the two rates
        /// (in milliseconds) and the branch separator are not kept.
        /// </summary>
        public ErrorCodes Initialize(Guid clsid, int scanRate, int updateRate, ServerOptions options, char branchSeparator, int maxTags)
        {
            m_clsid = clsid;
            m_maxTags = maxTags;
            return (ErrorCodes)NativeMethods.CoInitializeEx(IntPtr.Zero,
                (options & ServerOptions.CoInitMultiThreaded) != 0 ? COINIT_MULTITHREADED : COINIT_APARTMENTTHREADED);
        }

        /// <summary>
        /// Adds a tag to the address space. Its quality stays badWaitingForInitialData until an
        /// update publishes it.
        /// </summary>
        public ErrorCodes CreateTag(int tagId, string name, AccessRights rights, object value)
        {
            lock (Tags)
            {
                if (Tags.Any(tag => tag.Id == tagId || tag.Name == name))
                    return ErrorCodes.DuplicateName;
                if (Tags.Count >= m_maxTags)
                    return ErrorCodes.OutOfMemory;
                Tags.Add(new Tag { Id = tagId, Name = name, Rights = rights, Value = value });
                return ErrorCodes.Ok;
            }
        }

        /// <summary>
        /// Opens a change of the address space; EndUpdate closes it.
        /// </summary>
        public void BeginUpdate()
        {
            Monitor.Enter(Tags);
        }

        /// <summary>
        /// Closes a change of the address space; with publish, the tags' values are published with
        /// good quality and the current time.
        /// </summary>
        public void EndUpdate(bool publish)
        {
            try
            {
                if (!publish)
                    return;
                FileTime now = new FileTime(DateTime.UtcNow);
                foreach (Tag tag in Tags)
                {
                    tag.Quality = Quality.Good;
                    tag.Timestamp = now;
                }
            }
            finally
            {
                Monitor.Exit(Tags);
            }
        }

        public ErrorCodes RegisterClassObject()
        {
            return (ErrorCodes)NativeMethods.CoRegisterClassObject(ref m_clsid, new ClassFactory(this),
                CLSCTX_LOCAL_SERVER, REGCLS_MULTIPLEUSE, out m_cookie);
        }

        public ErrorCodes RevokeClassObject()
        {
            return (ErrorCodes)NativeMethods.CoRevokeClassObject(m_cookie);
        }

        /// <summary>
        /// Writes COM's and OPC's registration of the server under HKEY_CLASSES_ROOT: its class,
        /// the service that COM starts it through with its authentication level, and its ProgID.
        /// </summary>
        public static void RegisterServer(Guid clsid, string vendor, string name, string progId, string version, string serviceName)
        {
            string id = clsid.ToString("B").ToUpperInvariant();
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + id))
            {
                key.SetValue("", name);
                key.SetValue("ProgID", progId);
                key.SetValue("AppID", id);
                SetDefaultValue(key, "Version", version);
                // The OPC DA 1.0 and 2.0 server categories.
                key.CreateSubKey(@"Implemented Categories\{63D5F430-CFE4-11d1-B2C8-0060083BA1FB}").Close();
                key.CreateSubKey(@"Implemented Categories\{63D5F432-CFE4-11d1-B2C8-0060083BA1FB}").Close();
            }
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"AppID\" + id))
            {
                key.SetValue("", name);
                key.SetValue("LocalService", serviceName);
                key.SetValue("AuthenticationLevel", 4); // RPC_C_AUTHN_LEVEL_PKT
            }
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(progId))
            {
                key.SetValue("", name);
                SetDefaultValue(key, "CLSID", id);
                SetDefaultValue(key, @"OPC\Vendor", vendor);
            }
        }

        /// <summary>
        /// Removes what RegisterServer wrote for the clsid; a clsid that is not registered changes
        /// nothing.
        /// </summary>
        public static void UnregisterServer(Guid clsid)
        {
            string id = clsid.ToString("B").ToUpperInvariant();
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + id))
            {
                string progId = key == null ? null : key.GetValue("ProgID") as string;
                if (!string.IsNullOrEmpty(progId))
                    Registry.ClassesRoot.DeleteSubKeyTree(progId, false);
            }
            Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + id, false);
            Registry.ClassesRoot.DeleteSubKeyTree(@"AppID\" + id, false);
        }

        private static void SetDefaultValue(RegistryKey parent, string subKey, string value)
        {
            using (RegistryKey key = parent.CreateSubKey(subKey))
                key.SetValue("", value);
        }
    };
}
