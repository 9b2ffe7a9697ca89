using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Seltator;
using SeltaDex.LCA;
using SeltaDex.Utilities;
using Xunit;

namespace SeltaDex.Workflow.Tests
{
    /// <summary>
    /// On top of the service, Appdata and settings of Seltator's ServiceTest, each test gets a fresh
    /// Server.API (its memory cache lives as long as the object) and an open canvas. Server's and
    /// ResourceCollection's static constructors run once a process: the database they load is the
    /// same for every test, the paths and the user they capture are set again here.
    /// </summary>
    public abstract class WorkflowTest : Seltator.Tests.ServiceTest
    {
        protected static readonly GH_Path P0 = new GH_Path(0);

        protected WorkflowTest()
        {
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
    }
}
