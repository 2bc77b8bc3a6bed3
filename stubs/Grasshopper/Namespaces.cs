// Stand-in for Grasshopper namespaces that src/ imports with `using` but takes no type from:
// Grasshopper (RCAttributeUpdateValues.cs), Grasshopper.GUI (AFCTextCell.cs), Grasshopper.Kernel.Data
// (AbstractAFTransaction.cs) and Grasshopper.Kernel.Geometry.Extent (AFTextEntity.cs). Each empty class
// below only makes its namespace exist; the names are chosen not to clash with names src/ uses.
namespace Grasshopper
{
    public static class GH_ImportedNamespace { }
}

namespace Grasshopper.GUI
{
    public static class GH_ImportedGuiNamespace { }
}

namespace Grasshopper.Kernel.Data
{
    public static class GH_ImportedDataNamespace { }
}

namespace Grasshopper.Kernel.Geometry.Extent
{
    public static class GH_ImportedExtentNamespace { }
}
