using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SeltaDex.Tests
{
    /// <summary>
    /// Plays the Grasshopper host: opens a canvas, gives each test its own %Appdata%, feeds a
    /// component's inputs, solves it and reads its outputs.
    /// </summary>
    public abstract class HostTest : IDisposable
    {
        protected readonly string Appdata = Path.Combine(Path.GetTempPath(), "SeltaDex.Tests." + Guid.NewGuid().ToString("N"));

        protected HostTest()
        {
            if (Instances.ActiveCanvas == null)
            {
                Instances.ActiveCanvas = new GH_Canvas();
            }
            Directory.CreateDirectory(Appdata);
            Environment.SetEnvironmentVariable("Appdata", Appdata);
        }

        public void Dispose()
        {
            Directory.Delete(Appdata, true);
        }

        /// <summary>
        /// Sets input i to inputs[i] (a list for a list input, null leaves it empty) and solves.
        /// </summary>
        protected static T Solve<T>(T component, params object[] inputs) where T : GH_Component
        {
            for (int i = 0; i < inputs.Length; i++)
            {
                IGH_Param param = component.Params.Input[i];
                param.ClearData();
                if (inputs[i] is IEnumerable list && !(inputs[i] is string))
                {
                    param.AddVolatileDataList(new GH_Path(0), list);
                }
                else if (inputs[i] != null)
                {
                    param.AddVolatileData(new GH_Path(0), -1, inputs[i]);
                }
            }
            component.ExpireSolution(true);
            return component;
        }

        /// <summary>
        /// The plain values of output i.
        /// </summary>
        protected static List<object> Out(GH_Component component, int i)
        {
            return component.Params.Output[i].VolatileData.AllData(true).Select(goo => goo.ScriptVariable()).ToList();
        }

        protected static T One<T>(GH_Component component, int i = 0)
        {
            return (T)Out(component, i).Single();
        }
    }
}
