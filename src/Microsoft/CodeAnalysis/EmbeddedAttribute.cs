/*
 * Declares an internal, sealed attribute type with nothing in it but an empty parameterless
 * constructor.
 */
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : System.Attribute
    {
        public EmbeddedAttribute() { }
    }
}
