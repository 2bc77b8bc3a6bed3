/*
 * Public geometric attribute kinds; each of the first seven members is linked by
 * GeometricAttributeTypeAttributes to the type of matching name.
 */
namespace IxlaRia.API.Types
{
    public enum APIGeometricAttributeType
    {
        [GeometricAttributeTypeAttributes(typeof(None))]
        None,
        [GeometricAttributeTypeAttributes(typeof(Length))]
        Length,
        [GeometricAttributeTypeAttributes(typeof(Area))]
        Area,
        [GeometricAttributeTypeAttributes(typeof(Volume))]
        Volume,
        [GeometricAttributeTypeAttributes(typeof(X_Value))]
        XValue,
        [GeometricAttributeTypeAttributes(typeof(Y_Value))]
        YValue,
        [GeometricAttributeTypeAttributes(typeof(Z_Value))]
        ZValue,
        /// <summary>
        /// From Geometry on, members carry no such attribute, and their positions no longer line up
        /// with AFObjectPropertyType.
        /// </summary>
        Geometry,
        BoundingBoxArea,
        BoundingBoxVolume,
        DisplayColour,
        Triangles,
        CentroidX,
        CentroidY,
        CentroidZ,
        Radius,
        Diameter,
        Angle,
        ControlPointCount,
        FaceCount,
        VertexCount
    }
}
