/*
 * Public attribute kinds matching AFAttributeType position for position, with Geometric where that
 * enum has ObjectProperty.
 */
namespace IxlaRia.API.Types
{
    public enum APIAttributeType
    {
        String,
        Integer,
        Double,
        Boolean,
        Float,
        DateTime,
        Geometric,
        Category
    }
}
