using Grasshopper.Kernel;

namespace SeltaDex.UIWidgets
{
    /// <summary>
    /// Base for a sub-component held by a parent Grasshopper component; each subclass registers its
    /// own evaluation units and solves itself.
    /// </summary>
    public abstract class SubComponent
    {
        /// <summary>
        /// Name of the component. Cannot be spaces.
        /// </summary>
        public abstract string name();
        /// <summary>
        /// Display names are allowed to have spaces.
        /// </summary>
        public abstract string display_name();


        /// <summary>
        /// Optional hook that does nothing unless a subclass overrides it.
        /// </summary>
        public virtual void OnComponentLoaded() { }
        public virtual GH_DocumentObject Parent_Component { get; set; }


        //--------------------------- registration routines----------------------------------
        public abstract void registerEvaluationUnits(EvaluationUnitManager mngr);

        //--------------------------- solveInstance routines----------------------------------
        public abstract void SolveInstance(  
            IGH_DataAccess DA, 
            out string      msg, 
            out GH_RuntimeMessageLevel level
            );


    }
}
