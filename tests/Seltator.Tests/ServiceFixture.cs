/*
 * Gives every test a fresh environment: a unique temp folder set as the Appdata environment
 * variable, and a local LcaServer.Service on a free loopback port with one known user.
 * Settings.Default is pointed at that service with no saved key. Dispose stops the service and
 * deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Seltator.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Seltator.Tests
{
    /// <summary>
    /// Each test gets the LCA service replacement on a free port, the settings pointed at it, no
    /// saved login and its own Appdata folder.
    /// </summary>
    public abstract class ServiceTest : IDisposable
    {
        protected readonly string Appdata = Path.Combine(Path.GetTempPath(), "seltator-tests-" + Guid.NewGuid().ToString("N"));
        protected readonly string Store;
        protected readonly LcaServer.Service Service;

        protected ServiceTest()
        {
            Directory.CreateDirectory(Appdata);
            // The Appdata variable and Settings.Default are shared by the whole process, and the
            // assembly turns off parallel test runs.
            Environment.SetEnvironmentVariable("Appdata", Appdata);
            Store = Path.Combine(Appdata, "store");
            // Binding to port 0 lets the OS pick a free port, which is read back and released so
            // the service can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The service reads its data from the data folder beside the test binaries and keeps
            // uploads in Store, with anna/secret as its only account.
            Service = new LcaServer.Service(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), Store,
                new Dictionary<string, string> { { "anna", "secret" } });
            Service.Start();
            Settings.Default["ServiceUrl"] = Service.BaseUrl;
            // Clearing the key and expiry makes every test start logged out.
            Settings.Default.key = "";
            Settings.Default.expired = DateTime.MinValue;
        }

        protected string SeltaDexDir
        {
            get { return Path.Combine(Appdata, "SeltaDex"); }
        }

        protected static MaterialInfo Material(string name, string id, string unit, double quantity, double thickness = 0)
        {
            // String fields get fixed values rather than null. Volume and Mass are set only for M3
            // and KG, so other units are left to the caller.
            var material = new MaterialInfo(0, 0)
            {
                Material = name, ResourceId = id, Unit = unit, Quantity = quantity, Thickness = thickness,
                Class = "SLAB", Category = "SLAB", Type = "generic", Comment = "", UserClassification = "", MaterialGroup = "", Family = ""
            };
            if (unit == "M3") material.Volume = quantity;
            if (unit == "KG") material.Mass = quantity;
            return material;
        }

        public void Dispose()
        {
            // The service is stopped before its store folder under Appdata is deleted.
            Service.Dispose();
            Directory.Delete(Appdata, true);
        }
    }
}
