namespace SeltaDex.UIWidgets
{
    /// <summary>
    /// Provides context menu functionality for an evaluation unit by 
    /// exposing a <see cref="GH_MenuCollection"/>. The collection is created 
    /// immediately upon construction and can be populated later.
    /// </summary>
    public class EvaluationUnitContext
    {
        /// <summary>
        /// The evaluation unit this context belongs to.
        /// </summary>
        EvaluationUnit unit;

        /// <summary>
        /// Gets or sets the context menu collection. This collection is 
        /// created immediately upon construction.
        /// </summary>
        GH_MenuCollection collection;
        public GH_MenuCollection Collection
        {
            get { return collection; }
            // The setter accepts null, so Collection is only guaranteed non-null until it is
            // reassigned.
            set { collection = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EvaluationUnitContext"/> 
        /// class with a specified <see cref="EvaluationUnit"/>. Creates the 
        /// context menu collection and assigns it to the Collection property.
        /// </summary>
        /// <param name="unit">
        /// The <see cref="EvaluationUnit"/> object this context belongs to.
        /// </param>
        public EvaluationUnitContext(EvaluationUnit unit)
        {
            // The unit is stored as given, and null is not rejected.
            this.unit = unit;
            this.collection = new GH_MenuCollection();
        }
    }
}
