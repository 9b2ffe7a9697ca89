using System;
using System.Collections.Generic;
using System.Linq;
using Seltator;

namespace SeltatorExample
{
    /// <summary>
    /// Logs in to the LCA service, asks for the calculation of two materials and prints the results.
    /// Usage: SeltatorExample.exe user password
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var api = new Interface();
            // The argument count is checked first, so args is never indexed short. A null login
            // result counts as refused.
            if (args.Length < 2 || api.ApiLogin(args[0], args[1]) == null)
            {
                Console.WriteLine("Login refused.");
                return 1;
            }

            // Quantity repeats Volume for the M3 material and Mass for the KG material.
            var concrete = new MaterialInfo(0, 0) { Material = "Ready-mix concrete C30/37", ResourceId = "res-concrete-c30", Class = "SLAB", Category = "SLAB", Type = "generic", Unit = "M3", Quantity = 12.5, Volume = 12.5, Thickness = 200 };
            var steel = new MaterialInfo(1, 0) { Material = "Structural steel profile S355", ResourceId = "res-steel-s355", Class = "COLUMN", Category = "COLUMN", Type = "generic", Unit = "KG", Quantity = 800, Mass = 800 };
            var materials = new List<MaterialInfo> { concrete, steel };

            IEnumerable<CalculationResult> results = api.StartCalculationRequest("example", materials, "Example", "1.0", new List<string>(), 0,
                UnitTypes.International, "YOUR_SECURITY_TOKEN", "Example", false)
                ?? api.GetCalculationResult("example", "Example", "1.0", "YOUR_SECURITY_TOKEN");

            foreach (CalculationResult result in results)
                Console.WriteLine("{0} ({1} {2}): {3} kg CO2e/{2} -> {4} kg CO2e, {5}%", result.IFCMaterial, result.Class, result.Unit, result.ResultByVolume, result.ResultAbsolute, result.PercentOfTotal);
            // This enumerates results a second time and sums the absolute values.
            Console.WriteLine("Total: {0} kg CO2e", results.Sum(r => r.ResultAbsolute));
            return 0;
        }
    }
}
