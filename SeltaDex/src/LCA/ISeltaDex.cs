using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using Newtonsoft.Json.Linq;
using SeltaDex.Properties;


namespace SeltaDex.LCA
{
    /// <summary>
    /// Define an interface for working with LCA Object in grasshopper 
    /// </summary>
    public interface ISeltaDex
    {
        /// <summary>
        /// Gives the ToString method a shortcut 
        /// </summary>
        /// <returns></returns>
        string ToString();
    }
}
