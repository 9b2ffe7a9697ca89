using Grasshopper.Kernel;
using System.Collections.Generic;

namespace SeltaDex.UIWidgets;

/// <summary>
/// Wrapper class for <see cref="IGH_Param"/> that adds additional 
/// properties: a menu flag, an associated evaluation unit and a list of 
/// enum values. The underlying parameter is exposed through the 
/// Parameter property getter.
/// </summary>
/// <remarks>
/// Uses the base IGH_Param interface instead of a specific parameter type, so it can 
/// accept any parameter type.
/// </remarks>
public class ExtendedPlug
{
    /// <summary>
    /// Indicates whether this parameter is considered a menu parameter.
    /// </summary>
    bool isMenu;

    /// <summary>
    /// The underlying Grasshopper parameter object contained within this 
    /// wrapper, accessed through the <see cref="Parameter"/> property.
    /// </summary>
    IGH_Param parameter;

    /// <summary>
    /// Associated evaluation unit for a given parameter object.
    /// </summary>
    EvaluationUnit unit;

    /// <summary>
    /// Gets the core Grasshopper parameter object stored in this wrapper.
    /// </summary>
    public IGH_Param Parameter
    {
        // There is no setter, so the wrapped parameter is fixed for the lifetime of the plug.
        get => parameter;
    }

    /// <summary>
    /// Stores the enumeration values associated with this plug.
    /// </summary>
    List<string> EnumValues = null;

    /// <summary>
    /// Initializes a new instance of the ExtendedPlug class, wrapping the 
    /// specified Grasshopper parameter. Default values are IsMenu (false) 
    /// and Unit (null).
    /// </summary>
    /// <param name="parameter">
    /// The Grasshopper parameter object to be wrapped. This parameter 
    /// becomes accessible through the Parameter property getter.
    /// </param>
    public ExtendedPlug(IGH_Param parameter)
    {
        // The parameter is stored as given, and null is not rejected.
        this.parameter = parameter;
    }

    /// <summary>
    /// Marks whether the plug has a component used for listing product 
    /// information that user could choose.
    /// </summary>
    public bool IsMenu
    {
        get { return isMenu; }
        set { isMenu = value; }
    }

    /// <summary>
    /// (Optional) associate the plug instance with an <see cref="EvaluationUnit"/> 
    /// instance.
    /// </summary>
    public EvaluationUnit Unit
    {
        // Unit is null until assigned, and nothing in this class sets it.
        get { return unit; }
        set { unit = value; }
    }

    /// <summary>
    /// Provides access to the list of enum values stored in this plug.
    /// </summary>
    public List<string> EnumInput
    {
        // EnumValues is null until assigned, so readers must handle null. The getter returns the
        // stored list itself, so changes made through it are seen by the plug.
        get { return EnumValues; }
        set { EnumValues = value; }
    }
}
