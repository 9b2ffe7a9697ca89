// Stand-in for Tekla Structures API namespaces the exporter imports without calling anything
// in them: a namespace exists for the compiler only with a type in it.
namespace Tekla.Structures.Model.UI
{
    public static class Placeholder
    {
    }
}

namespace Tekla.Structures.Filtering.Categories
{
    public static class Placeholder
    {
    }
}

namespace Tekla.Structures.Solid
{
    public static class Placeholder
    {
    }
}
