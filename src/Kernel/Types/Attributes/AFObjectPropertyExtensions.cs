/*
 * Defines the marker types for geometric properties and the helpers that measure them on document
 * objects. GeometricAttributeTypeAttributes is placed on enum fields and read by
 * AFObjectProperty.GetWriteType, each small BaseGeometric subclass names one AFObjectPropertyType,
 * and BaseCategory declares an abstract contract for categories. In the nested namespace, Area
 * adds up surface areas for a single object, an instance definition's objects or a group's
 * members. Coordinates returns an X, Y or Z value taken from a point's location, an insertion
 * point or a mass-property centroid. Both return null when they find nothing they can measure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.API.Types;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace IxlaRia.Kernel.Types.Attributes
{
    /// <summary>
    /// At most one marker is allowed per field, so GetCustomAttribute in GetWriteType finds a
    /// single match instead of throwing AmbiguousMatchException.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    internal class GeometricAttributeTypeAttributes : Attribute
    {
        internal Type Type { get; private set; }

        internal GeometricAttributeTypeAttributes(Type type)
        {
            Type = type;
        }
    }

    /// <summary>
    /// Each of these subclasses returns one fixed AFObjectPropertyType from Value.
    /// </summary>
    internal class None : BaseGeometric
    {
        internal override AFObjectPropertyType Value()
        {
            return AFObjectPropertyType.None;
        }
    }

    internal class Length : BaseGeometric
    {
        internal override AFObjectPropertyType Value()
        {
            return AFObjectPropertyType.Length;
        }
    }

    internal class Area : BaseGeometric
    {
        internal override AFObjectPropertyType Value()
        {
            return AFObjectPropertyType.Area;
        }
    }

    internal class Volume : BaseGeometric
    {
        internal override AFObjectPropertyType Value()
        {
            return AFObjectPropertyType.Volume;
        }
    }

    internal class X_Value : BaseGeometric
    {
        internal override AFObjectPropertyType Value()
        {
            return AFObjectPropertyType.XValue;
        }
    }
    internal class Y_Value : BaseGeometric
    {
        internal override AFObjectPropertyType Value()
        {
            return AFObjectPropertyType.YValue;
        }
    }
    internal class Z_Value : BaseGeometric 
    {
        internal override AFObjectPropertyType Value()
        {
            return AFObjectPropertyType.ZValue;
        }
    }

    internal abstract class BaseGeometric
    {
        internal abstract AFObjectPropertyType Value();
    }

    /// <summary>
    /// Abstract contract for a category: an id, a name, a map from int keys to strings and an int
    /// value.
    /// </summary>
    internal abstract class BaseCategory
    {
        internal abstract Guid Id();
        internal abstract string Name();
        internal abstract Dictionary<int, string> Categories();
        internal abstract int Value();
    }
}

namespace IxlaRia.Kernel.Types.Attributes.AFObjectPropertyExtensions
{
    internal class Area
    {
        /// <summary>
        /// Adds up the areas of the parts it can measure: the objects of an instance's definition,
        /// a single object, or every document object in the group with this component's index.
        /// Parts that yield null are skipped, and the result stays null if no part yields an area;
        /// for example, parts giving 2.5, null and 1.5 sum to 4.0. Other component kinds return
        /// null.
        /// </summary>
        internal static double? Get(ModelComponent component, double tol)
        {
            try
            {
                double? result = new double?();
                // The definition's own objects are measured, and the instance's transform is not
                // applied to them.
                if (component is InstanceObject)//handle an instance - box clip only so fine
                {
                    foreach (RhinoObject rhinoObj in (component as InstanceObject).InstanceDefinition.GetObjects())
                    {
                        double? area = GetObjectArea(rhinoObj, tol);
                        if (area.HasValue) result = (result ?? 0) + area;
                    }
                }
                else if (component is RhinoObject) //handle a single
                {
                    result = GetObjectArea(component as RhinoObject, tol);
                }
                else if (component is Group) //handle a group
                {
                    // Group members are looked up in the document held by IxlaRia.IxlaRiaDoc,
                    // using the group's index.
                    RhinoObject[] rhinoObjs = IxlaRia.IxlaRiaDoc.RhinoDocument.Objects.FindByGroup(component.Index);
                    foreach (RhinoObject rhinoObj in rhinoObjs)
                    {
                        double? area = GetObjectArea(rhinoObj, tol);
                        if (area.HasValue) result = (result ?? 0) + area;
                    }
                }
                return result;
            }
            catch (AFException)
            {
                //thrown by GetObjectArea
                throw; //bubble further up
            }
           }

        /// <summary>
        /// Chooses the computation from the geometry type. An open curve, an unclosed joined hatch
        /// boundary and an unsupported type all give null, and AFException wraps an
        /// ArgumentNullException.
        /// </summary>
        static double? GetObjectArea(RhinoObject obj, double tol)
        {
            try
            {
                #region Get Areas 

                #region  Curves  is it flat check bound rect z extents

                // Only a closed curve encloses an area; an open one drops out of this chain and
                // reaches the final return null.
                if (obj.Geometry is Curve) //silently ignores unless curve .IsClosed
                {
                    if ((obj.Geometry as Curve).IsClosed)
                    {
                        // Compute may return null for a curve, and the null-conditional operator
                        // then yields null instead of throwing.
                        return AreaMassProperties.Compute(obj.Geometry as Curve, tol)?.Area;
                    }
                }

                #endregion

                #region  Surfaces to Brep

                else if (obj.Geometry is Surface)
                {
                    // Surfaces and extrusions are converted to Breps so the same Brep computation
                    // applies; the flags request the area only, with no moments.
                    Brep brep = (obj.Geometry as Surface).ToBrep();
                    return AreaMassProperties.Compute(brep, true, false, false, false).Area;
                    }

                #endregion

                #region  Simple Brep

                else if (obj.Geometry is Brep)
                {
                    return AreaMassProperties.Compute(obj.Geometry as Brep, true, false, false, false).Area;
                }

                #endregion

                #region  Extrusion

                else if (obj.Geometry is Extrusion)
                {
                    Brep brep = (obj.Geometry as Extrusion).ToBrep();
                    return AreaMassProperties.Compute(brep, true, false, false, false).Area;
                }

                #endregion

                #region  Hatch

                else if (obj.Geometry is Hatch)
                {
                    // The outer boundary loops are joined, and only the first joined curve is
                    // measured, so a single enclosed region is counted.
                    Curve[] Crvs = (obj.Geometry as Hatch).Get3dCurves(true); //Polyline version might linearise
                    Crvs = Curve.JoinCurves(Crvs);
                    if (Crvs[0].IsClosed)
                    {
                        return AreaMassProperties.Compute(Crvs[0], tol).Area;
                    }
                }
                #endregion
                #region Mesh
                else if (obj.Geometry is Mesh)
                {
                    return AreaMassProperties.Compute(obj.Geometry as Mesh).Area;
                }
                #endregion
                #region SubD
                else if (obj.Geometry is SubD)
                {
                    // A SubD with no Brep form yields null; otherwise it is converted to a Brep
                    // before it is measured.
                    if ((obj.Geometry as SubD).HasBrepForm)
                    {
                        SubDToBrepOptions subDToBrepOptions = new SubDToBrepOptions(true, SubDToBrepOptions.ExtraordinaryVertexProcessOption.None);
                        return AreaMassProperties.Compute((obj.Geometry as SubD).ToBrep(subDToBrepOptions)).Area;
                    }
                    else
                    {
                        return null;
                    }
                }
                #endregion
                #endregion
                else
                {
                    //is something else
                    return null;
                }
                // Reached when a curve or a joined hatch boundary is not closed.
                return null;
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
        }
    }

    internal class Coordinates
    {      
        /// <summary>
        /// Only RhinoObject components are measured, so groups and other components return null.
        /// Open curves, non-solid Breps, extrusions and SubDs also give null, as do geometry types
        /// with no case below.
        /// </summary>
        internal static double? Get(ModelComponent component, AFObjectPropertyType type)
        {
            try
            {
                double? result = new double?();
                if (component is RhinoObject)
                {
                    // Each geometry kind takes its coordinate from a different source: a point's
                    // location, an instance's insertion point, or the centroid of a closed curve's
                    // region, a surface or a solid.
                    switch ((component as RhinoObject).Geometry.ObjectType)
                    {
                        case ObjectType.Point:
                            Point point = (component as RhinoObject).Geometry as Point;
                            result = GetCoordinate(type, point);
                            break;

                        case ObjectType.Curve:
                            Curve curve = (component as RhinoObject).Geometry as Curve;
                            if (curve.IsClosed)
                            {
                                result = GetCoordinate(type, curve);
                            }
                            break;

                        case ObjectType.Surface:
                            Surface surface = (component as RhinoObject).Geometry as Surface;
                            result = GetCoordinate(type, surface);
                            break;

                        case ObjectType.Brep:
                            Brep brep = (component as RhinoObject).Geometry as Brep;
                            if (brep.IsSolid)
                            {
                                result = GetCoordinate(type, brep);
                            }
                            break;

                        // The component itself is cast here, because the insertion point belongs
                        // to the instance object and not to its geometry.
                        case ObjectType.InstanceReference:
                            InstanceObject instanceObject = component as InstanceObject;
                            result = GetCoordinate(type, instanceObject);
                            break;

                        case ObjectType.Extrusion:
                            Extrusion extrusion = (component as RhinoObject).Geometry as Extrusion;
                            // The extrusion is cast to Surface so it can be converted to a Brep,
                            // and it is measured only if that Brep is solid.
                            Brep ebrep = (extrusion as Surface).ToBrep();
                            if (ebrep.IsSolid)
                            {
                                result = GetCoordinate(type, ebrep);
                            }
                            break;

                        case ObjectType.SubD:
                            SubD subD = (component as RhinoObject).Geometry as SubD;
                            // Solidity is checked again on the converted Brep, so a SubD whose
                            // Brep form is not solid gives null.
                            if (subD.IsSolid && subD.HasBrepForm)
                            {
                                SubDToBrepOptions subDToBrepOptions = new SubDToBrepOptions(true, SubDToBrepOptions.ExtraordinaryVertexProcessOption.None);
                                Brep bbrep = subD.ToBrep(subDToBrepOptions);
                                if (bbrep.IsSolid)
                                {
                                    result = GetCoordinate(type, bbrep);
                                }
                            }
                            break;
                    }
                }
                return result;
            }
            catch (ArgumentNullException)
            {
                throw;
            }
        }
        #region Get function via type
        /// <summary>
        /// Computes the full volume mass properties on every call and returns one component of the
        /// centroid; any other type gives null.
        /// </summary>
        static double? GetCoordinate(AFObjectPropertyType type, Brep obj)
        {
            try
            {
                switch (type)
                {
                    case AFObjectPropertyType.XValue:
                        return VolumeMassProperties.Compute(obj, true, true, true, true).Centroid.X;

                    case AFObjectPropertyType.YValue:
                        return VolumeMassProperties.Compute(obj, true, true, true, true).Centroid.Y;

                    case AFObjectPropertyType.ZValue:
                        return VolumeMassProperties.Compute(obj, true, true, true, true).Centroid.Z;

                    default:
                        return null;
                }
            }
            catch (ArgumentNullException)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns one component of the point's location directly.
        /// </summary>
        static double? GetCoordinate(AFObjectPropertyType type, Point obj)
        {
            try
            {
                switch (type)
                {
                    case AFObjectPropertyType.XValue:
                        return obj.Location.X;

                    case AFObjectPropertyType.YValue:
                        return obj.Location.Y;

                    case AFObjectPropertyType.ZValue:
                        return obj.Location.Z;

                    default:
                        return null;
                }
            }
            catch (ArgumentNullException)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the centroid of the area that the closed curve encloses; if Compute returns null,
        /// the result is null.
        /// </summary>
        static double? GetCoordinate(AFObjectPropertyType type, Curve obj)
        {
            try
            {
                switch (type)
                {
                    case AFObjectPropertyType.XValue:
                        return AreaMassProperties.Compute(obj)?.Centroid.X;

                    case AFObjectPropertyType.YValue:
                        return AreaMassProperties.Compute(obj)?.Centroid.Y;

                    case AFObjectPropertyType.ZValue:
                        return AreaMassProperties.Compute(obj)?.Centroid.Z;

                    default:
                        return null;
                }
            }
            catch (ArgumentNullException)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the area centroid of the surface.
        /// </summary>
        static double? GetCoordinate(AFObjectPropertyType type, Surface obj)
        {
            try
            {
                switch (type)
                {
                    case AFObjectPropertyType.XValue:
                        return AreaMassProperties.Compute(obj).Centroid.X;

                    case AFObjectPropertyType.YValue:
                        return AreaMassProperties.Compute(obj).Centroid.Y;

                    case AFObjectPropertyType.ZValue:
                        return AreaMassProperties.Compute(obj).Centroid.Z;

                    default:
                        return null;
                }
            }
            catch (ArgumentNullException)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the instance's insertion point rather than the centroid of its geometry.
        /// </summary>
        static double? GetCoordinate(AFObjectPropertyType type, InstanceObject obj)
        {
            try
            {
                switch (type)
                {
                    case AFObjectPropertyType.XValue:
                        return obj.InsertionPoint.X;

                    case AFObjectPropertyType.YValue:
                        return obj.InsertionPoint.Y;

                    case AFObjectPropertyType.ZValue:
                        return obj.InsertionPoint.Z;

                    default:
                        return null;
                }
            }
            catch (ArgumentNullException)
            {
                throw;
            }
        }
        #endregion
    }
}
