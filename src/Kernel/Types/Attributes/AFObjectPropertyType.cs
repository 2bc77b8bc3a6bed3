/*
 * Serializable kernel list of geometric measures. Its first seven members, None through ZValue,
 * match APIGeometricAttributeType in name, order and GeometricAttributeTypeAttributes; after that
 * the two diverge, so casting AFObjectPropertyType.NORMX to APIGeometricAttributeType gives
 * Geometry.
 */
using IxlaRia.API.Types;
using System;

namespace IxlaRia.Kernel.Types.Attributes
{
    [Serializable]
    public enum AFObjectPropertyType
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
        NORMX,
        NORMY,
        NORMZ,
        BoundingBoxMin,
        BoundingBoxMax,
        BoundingBoxLength,
        BoundingBoxDiagonal,
        BoundingBoxCenterX,
        BoundingBoxCenterY,
        CentroidX,
        CentroidY,
        CentroidZ,
        Circumference,
        Width,
        Height,
        ControlPointCount,
        FaceCount,
        VertexCount
    }
}
