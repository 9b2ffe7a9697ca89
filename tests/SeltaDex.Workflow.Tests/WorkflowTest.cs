using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Seltator;
using Seltator.Properties;
using SeltaDex.LCA;
using SeltaDex.Utilities;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SeltaDex.Workflow.Tests
{
    /// <summary>
    /// Each test gets its own Appdata folder, the LCA service replacement on a free port with the
    /// settings pointed at it, no saved login, a fresh Server.API (its memory cache lives as long as
    /// the object) and an open canvas. Server's and ResourceCollection's static constructors run once
    /// a process: the database they load is the same for every test, the paths and the user they
    /// capture are set again here.
    /// </summary>
    public abstract class WorkflowTest : IDisposable
    {
        protected static readonly GH_Path P0 = new GH_Path(0);
        protected readonly string Appdata = Path.Combine(Path.GetTempPath(), "seltadex-workflow-" + Guid.NewGuid().ToString("N"));
        protected readonly string Store;
        protected readonly LcaServer.Service Service;

        protected WorkflowTest()
        {
            Directory.CreateDirectory(Appdata);
            Environment.SetEnvironmentVariable("Appdata", Appdata);
            Store = Path.Combine(Appdata, "store");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Service = new LcaServer.Service(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), Store,
                new Dictionary<string, string> { { "anna", "secret" } });
            Service.Start();
            Settings.Default["ServiceUrl"] = Service.BaseUrl;
            Settings.Default.key = "";
            Settings.Default.expired = DateTime.MinValue;
            Instances.ActiveCanvas = Instances.ActiveCanvas ?? new GH_Canvas();
            ResourceCollection.GetResourceFile();
            Server.ActiveUser = null;
            Server.API = new Interface();
        }

        protected static void LogIn()
        {
            Server.ActiveUser = Server.API.ApiLogin("anna", "secret");
        }

        /// <summary>A construction of one material of the database, on a unit box at x when geometry is asked for.</summary>
        protected static Construction Con(string resourceId, string units, double quantity, string cls, int x = -1)
        {
            var material = new Material(ResourceCollection.Resources.First(r => r.Id == resourceId))
            {
                Units = units, Quantity = quantity, UnitTypes = UnitTypes.International,
                GeometryBase = x < 0 ? null : Brep.CreateFromBox(new BoundingBox(2 * x, 0, 0, 2 * x + 1, 1, 1)),
            };
            return new Construction(new List<Material> { material }) { Class = cls };
        }

        protected static void Set(IGH_Component component, int input, object value)
        {
            component.Params.Input[input].ClearData();
            component.Params.Input[input].AddVolatileData(P0, 0, value);
        }

        protected static List<T> Output<T>(IGH_Component component, int output = 0)
        {
            return component.Params.Output[output].VolatileData.AllData(true).Select(g => (T)g.ScriptVariable()).ToList();
        }

        public void Dispose()
        {
            Service.Dispose();
            Directory.Delete(Appdata, true);
        }
    }
}
