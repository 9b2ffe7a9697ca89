using System;
using System.IO;
using System.Linq;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;

namespace GrasshopperExample
{
    /// <summary>
    /// Does Grasshopper's part for the SeltaDex plug-in: loads SeltaDex.gha, opens a canvas, wires
    /// Select LCA Profile -> Define Material -> Create Construction -> Run LCA -> Visualize Results,
    /// logs in through Run LCA's Login input (name and password typed on standard input), runs the
    /// LCA and prints the outputs.
    /// Usage: GrasshopperExample.exe search-text length width height class
    /// </summary>
    internal static class Program
    {
        static readonly GH_Path Path0 = new GH_Path(0);

        private static int Main(string[] args)
        {
            if (args.Length < 5)
            {
                Console.WriteLine("Usage: GrasshopperExample.exe search-text length width height class");
                return 1;
            }
            // double.Parse uses the current culture and throws on text it cannot read.
            double[] size = args.Skip(1).Take(3).Select(double.Parse).ToArray();

            // The plug-in's build output of the same configuration: <repo>/SeltaDex/bin/<configuration>/net48/.
            string exeDir = AppDomain.CurrentDomain.BaseDirectory;
            // The trailing separator is trimmed so GetDirectoryName returns the parent folder.
            // Example: ...\bin\Release\net48\ gives "Release".
            string configuration = Path.GetFileName(Path.GetDirectoryName(exeDir.TrimEnd(Path.DirectorySeparatorChar)));
            // The five ".." steps climb from net48 through the configuration, bin, the example
            // folder and examples to the repository root.
            string gha = Path.GetFullPath(Path.Combine(exeDir, "..", "..", "..", "..", "..", "SeltaDex", "bin", configuration, "net48", "SeltaDex.gha"));
            Instances.ComponentServer.LoadAssembly(gha);
            var document = new GH_Document();
            Instances.ActiveCanvas = new GH_Canvas { Document = document };

            IGH_Component profile = Create(document, "Select LCA Profile"), material = Create(document, "Define Material"),
                construction = Create(document, "Create Construction"), run = Create(document, "Run LCA"), results = Create(document, "Visualize Results");
            profile.Params.Input[0].AddVolatileData(Path0, 0, args[0]);
            material.Params.Input[0].AddSource(profile.Params.Output[0]);
            // The box runs from the origin to length × width × height. As a closed Brep, it gives
            // its volume directly when a volume unit is selected.
            material.Params.Input[1].AddVolatileData(Path0, 0, Brep.CreateFromBox(new BoundingBox(0, 0, 0, size[0], size[1], size[2])));
            construction.Params.Input[0].AddSource(material.Params.Output[0]);
            // The class input is found by name rather than by index.
            construction.Params.Input.First(p => p.Name == "Set Class").AddVolatileData(Path0, 0, args[4]);
            run.Params.Input[0].AddSource(construction.Params.Output[0]);
            results.Params.Input[0].AddSource(run.Params.Output[0]);

            // Login toggle on: Run LCA shows its login dialog.
            Set(run, "Login", true);
            // This first solve, with Login on, must happen before Run is switched on, so the login
            // comes first.
            document.NewSolution(false);
            // Login off, Run on: the LCA runs and Visualize Results follows.
            Set(run, "Login", false);
            Set(run, "Run LCA", true);
            // Expiring with recompute solves Run LCA again, along with the components downstream
            // of it.
            run.ExpireSolution(true);

            foreach (IGH_Component component in document.Objects.OfType<IGH_Component>())
                foreach (GH_RuntimeMessageLevel level in new[] { GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Error })
                    foreach (string message in component.RuntimeMessages(level).Where(m => m != ""))
                        Console.WriteLine("{0} {1}: {2}", component.Name, level, message);

            Console.WriteLine("Run LCA:");
            foreach (IGH_Goo goo in run.Params.Output[0].VolatileData.AllData(true))
            {
                // dynamic defers member lookup to run time, so a renamed member fails only when
                // this line runs.
                dynamic c = goo.ScriptVariable();
                Console.WriteLine("  {0} | {1} | {2} {3} | {4} kg CO2e, {5} kg CO2e/{3}, share {6}%, quintiles {7}/{8} | {9}",
                    c.Elements[0].Resource.FullName, c.Class, c.Elements[0].Quantity, c.Elements[0].Units,
                    c.ResultAbsolute, c.ResultByVolume, c.ResultShare, c.AbsoluteShareQuintile, c.IntensityQuintile, c.Status);
            }
            foreach (IGH_Goo total in run.Params.Output[1].VolatileData.AllData(true))
                Console.WriteLine("  Total: {0} kg CO2e", total);

            var preview = new GH_PreviewArgs();
            ((GH_Component)results).DrawViewportMeshes(preview);
            Console.WriteLine("Visualize Results: {0} construction(s)", results.Params.Output[0].VolatileDataCount);
            foreach (DrawCall call in preview.Display.Drawn)
                Console.WriteLine("  {0} {1}{2}", call.Method, call.Color, call.Text == null ? "" : " \"" + call.Text + "\"");
            // Exit code 1 when Run LCA warned or produced no total.
            return run.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Any(m => m != "") || run.Params.Output[1].VolatileDataCount == 0 ? 1 : 0;
        }

        static IGH_Component Create(GH_Document document, string name)
        {
            var component = (IGH_Component)Instances.ComponentServer.FindObjectByName(name, false, false).CreateInstance();
            document.AddObject(component, false);
            return component;
        }

        static void Set(IGH_Component component, string input, bool value)
        {
            IGH_Param param = component.Params.Input.First(p => p.Name == input);
            // Clearing first leaves the input with only the new value.
            param.ClearData();
            param.AddVolatileData(Path0, 0, value);
        }
    }
}
