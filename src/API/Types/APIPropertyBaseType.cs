/*
 * Public property value kinds, converted by name to AFPropertyBaseType in
 * APIPropertyBaseTypeExtensions.
 */
namespace IxlaRia.API.Types
{
    public enum APIPropertyBaseType
    {
        Boolean,
        Colour,
        DateTime,
        Double,
        Integer,
        String
    }
}
