/*
 * Holds one part's exported values as plain public fields; the sheet writer sorts these records
 * and, for matching ParentUUID, category and material, sums Volume and the sizes into one row.
 */
namespace SeltaDex
{
    public class teklaMaterialExportInfo
    {
        public string assamlyID;
        public string Comment;
        public double Width;
        public double Height;
        public double Length;
        public double Weight;
        public double Volume;
        public double Thickness;
        public string thicknessStr;
        public string Profile;
        public string Uuid;
        public string ParentUUID;
        public string material;
        public string elementName;
        public string unit;
        public int PhaseNumber;
        public string PhaseName;
        public string PhaseComment;
        public int ID;
        public string partStarNumber;
        public string partClass;
        public string category;

        public double MeshLenght;
        public double MeshWidth;
        public string MeshType;
        /// <summary>
        /// A record whose value is the string "0" is written on its own row; any other value makes
        /// it eligible for merging.
        /// </summary>
        public string relation;
    }
}
