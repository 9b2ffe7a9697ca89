// Stand-in for Tekla.Structures.TeklaStructuresInfo and Identifier of the Tekla Structures API:
// the program version is the "version" of the model file named by TEKLA_MODEL.
namespace Tekla.Structures
{
    public static class TeklaStructuresInfo
    {
        public static string GetCurrentProgramVersion()
        {
            return Model.ModelFile.Load().Version ?? "";
        }
    }

    /// <summary>
    /// Identifies a model object; ID is its "id" in the model file.
    /// </summary>
    public class Identifier
    {
        public int ID;
    }
}
