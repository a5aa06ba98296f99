/*
 * Runs the service in-process through a subclass that calls its start routine directly, then
 * checks the published tags and that dropping the last COM lock stops the service and withdraws
 * its class object; the other tests check CreateTag's refusals on bare servers.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using ClrOpcService;
using Galtenor.OPC.ServerToolkit.CLRWrapper;
using Xunit;

public class ServiceTests
{
    const uint CLSCTX_LOCAL_SERVER = 0x4;
    const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

    [DllImport("ole32.dll")]
    static extern int CoGetClassObject(ref Guid clsid, uint context, IntPtr serverInfo, ref Guid iid, out IntPtr classObject);

    /// <summary>
    /// Start reaches the protected OnStart, OnStop records that the service stopped, and Server
    /// reads the OpcService field of that name by reflection because it is not public.
    /// </summary>
    class ControlledService : OpcService
    {
        public bool Stopped;

        public void Start() { OnStart(new string[0]); }

        protected override void OnStop() { Stopped = true; base.OnStop(); }

        public OPCDAServer Server
        {
            get { return (OPCDAServer)typeof(OpcService).GetField("Server", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this); }
        }
    }

    [Fact]
    public void StartedServicePublishesItsTagsAndStopsWhenTheLastClientLetsGo()
    {
        ControlledService service = new ControlledService();
        service.Start();

        var tags = service.Server.Tags;
        Assert.Equal(Enumerable.Range(0, 10).Select(i => "Service.Tag" + i), tags.Select(tag => tag.Name));
        Assert.All(tags, tag =>
        {
            Assert.Equal("tag" + tag.Id, tag.Value);
            Assert.Equal(AccessRights.readWritable, tag.Rights);
            Assert.True(tag.Quality == Quality.Good);
            Assert.True(tag.Timestamp != FileTime.Unspecified);
        });

        Guid clsid = OpcService.ServerGuid, iid = typeof(IClassFactory).GUID;
        IntPtr classObject;
        // COM hands back the class object registered for ServerGuid; 0 means success.
        Assert.Equal(0, CoGetClassObject(ref clsid, CLSCTX_LOCAL_SERVER, IntPtr.Zero, ref iid, out classObject));
        IClassFactory factory = (IClassFactory)Marshal.GetObjectForIUnknown(classObject);
        // GetObjectForIUnknown takes its own reference, so the one from CoGetClassObject is
        // released here.
        Marshal.Release(classObject);
        factory.LockServer(true);
        // Locking then unlocking brings the count back to zero, so the class factory raises
        // ServerReleased, which must stop the service and revoke the class object, as the next two
        // asserts check.
        factory.LockServer(false);

        Assert.True(service.Stopped);
        Assert.Equal(REGDB_E_CLASSNOTREG, CoGetClassObject(ref clsid, CLSCTX_LOCAL_SERVER, IntPtr.Zero, ref iid, out classObject));
    }

    static OPCDAServer NewServer(int maxTags)
    {
        OPCDAServer server = new OPCDAServer();
        server.Initialize(Guid.NewGuid(), 50, 50, ServerOptions.Default, '.', maxTags);
        return server;
    }

    [Fact]
    public void CreateTagRefusesATagIdOrNameThatIsAlreadyThere()
    {
        OPCDAServer server = NewServer(10);
        Assert.Equal(ErrorCodes.Ok, server.CreateTag(1, "A", AccessRights.readable, 1));
        Assert.Equal(ErrorCodes.DuplicateName, server.CreateTag(1, "B", AccessRights.readable, 2));
        Assert.Equal(ErrorCodes.DuplicateName, server.CreateTag(2, "A", AccessRights.readable, 2));
        Assert.Single(server.Tags);
        // No EndUpdate has published the tag, so it keeps its initial quality.
        Assert.True(server.Tags[0].Quality == new Quality(QualityBits.badWaitingForInitialData));
    }

    [Fact]
    public void CreateTagRefusesATagPastMaxTags()
    {
        OPCDAServer server = NewServer(2);
        Assert.Equal(ErrorCodes.Ok, server.CreateTag(1, "A", AccessRights.readable, 1));
        Assert.Equal(ErrorCodes.Ok, server.CreateTag(2, "B", AccessRights.readable, 2));
        // Two tags already fill a limit of 2, so the third is refused and the list stays at two.
        Assert.Equal(ErrorCodes.OutOfMemory, server.CreateTag(3, "C", AccessRights.readable, 3));
        Assert.Equal(2, server.Tags.Count);
    }
}
