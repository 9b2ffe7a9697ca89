/*
 * Describes the plug-in to Grasshopper: its name, icon, description, author fields and the fixed
 * Guid that identifies this assembly among loaded plug-ins.
 */
using System;

using Grasshopper.Kernel;
using System.Drawing;

namespace SeltaDex
{
    public class SeltaDexInfo : Grasshopper.Kernel.GH_AssemblyInfo
    {

        public override string Name => "SeltaDex";

        public override Bitmap Icon => SeltaDex.Properties.Resources.SeltaDex_Logo_Bitmap;
       
        public override string Description => "Grasshopper Plugin of SeltaDex";

        public override Guid Id => new Guid("a9262d77-95d3-4f8c-a4ac-b8b361764f84");

        public override string AuthorName => "SeltaDex Ltd";

        public override string AuthorContact => "SeltaDex Ltd";
    }
}
