/*
 * Exercises OPCDAServer's registration against the real HKEY_CLASSES_ROOT: one test registers a
 * fresh clsid, reads back each key and value RegisterServer writes, then unregisters it twice; the
 * other unregisters a clsid never registered and expects the root unchanged.
 */
using System;
using Galtenor.OPC.ServerToolkit.CLRWrapper;
using Microsoft.Win32;
using Xunit;

public class RegistrationTests
{
    /// <summary>
    /// Returns the default value of a key under HKEY_CLASSES_ROOT, or null when the key does not
    /// exist, so a missing key fails an equality assert rather than throwing.
    /// </summary>
    static object DefaultValue(string key)
    {
        using (RegistryKey opened = Registry.ClassesRoot.OpenSubKey(key))
            return opened == null ? null : opened.GetValue("");
    }

    [Fact]
    public void RegisterServerWritesTheKeysThatUnregisterServerRemoves()
    {
        // A new clsid each run keeps the test's keys apart from real registrations and earlier
        // runs, and the ProgID takes the clsid's digits so it is unique too.
        Guid clsid = Guid.NewGuid();
        string id = clsid.ToString("B").ToUpperInvariant(), progId = "Test.Server" + clsid.ToString("N");
        OPCDAServer.RegisterServer(clsid, "Galtenor Software", "ClrOpcService", progId, "1.0", "ClrOpcService");

        using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + id))
        {
            Assert.Equal("ClrOpcService", key.GetValue(""));
            Assert.Equal(progId, key.GetValue("ProgID"));
            Assert.Equal(id, key.GetValue("AppID"));
        }
        Assert.Equal("1.0", DefaultValue(@"CLSID\" + id + @"\Version"));
        using (RegistryKey categories = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + id + @"\Implemented Categories"))
            Assert.Equal(new[] { "{63D5F430-CFE4-11d1-B2C8-0060083BA1FB}", "{63D5F432-CFE4-11d1-B2C8-0060083BA1FB}" },
                         categories.GetSubKeyNames(), StringComparer.OrdinalIgnoreCase);
        using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"AppID\" + id))
        {
            Assert.Equal("ClrOpcService", key.GetValue(""));
            Assert.Equal("ClrOpcService", key.GetValue("LocalService"));
            // SetValue given an int stores a DWORD, which reads back as a boxed int, so it equals
            // 4.
            Assert.Equal(4, key.GetValue("AuthenticationLevel"));
        }
        Assert.Equal("ClrOpcService", DefaultValue(progId));
        Assert.Equal(id, DefaultValue(progId + @"\CLSID"));
        Assert.Equal("Galtenor Software", DefaultValue(progId + @"\OPC\Vendor"));

        OPCDAServer.UnregisterServer(clsid);
        // The second call finds no CLSID key and so no ProgID, and must pass over the missing keys
        // without throwing.
        OPCDAServer.UnregisterServer(clsid);

        Assert.Null(Registry.ClassesRoot.OpenSubKey(@"CLSID\" + id));
        Assert.Null(Registry.ClassesRoot.OpenSubKey(@"AppID\" + id));
        Assert.Null(Registry.ClassesRoot.OpenSubKey(progId));
    }

    [Fact]
    public void UnregisterServerOfAnUnknownClsidChangesNothing()
    {
        string[] before = Registry.ClassesRoot.GetSubKeyNames();
        OPCDAServer.UnregisterServer(Guid.NewGuid());
        Assert.Equal(before, Registry.ClassesRoot.GetSubKeyNames());
    }
}
