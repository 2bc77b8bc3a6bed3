/*
 * Computes the enclosed volume of a model component with VolumeMassProperties, but only for
 * geometry that bounds a solid: closed surfaces with a solid brep form, solid breps and
 * extrusions, closed meshes and solid SubDs. Get dispatches on the component type, returning null
 * for groups and other non-geometry components, and for block instances sums the volumes of the
 * definition's objects; GetObjectVolume handles one object. Null means the object has no
 * measurable volume.
 */
using System;

using Rhino.DocObjects;
using Rhino.Geometry;

namespace IxlaRia.Kernel.Types.Attributes.AFObjectPropertyExtensions
{
    internal class Volume
    {
        internal static double? Get(ModelComponent component)
        {
            try
            {
                // Stays null unless a geometry branch assigns it, so groups and every other
                // component type return null.
                double? volume = null;

                switch (component.ComponentType)
                {
                    case ModelComponentType.Group:

                        break;

                    case ModelComponentType.ModelGeometry:

                        if (component is RhinoObject rhinoObject)
                        {
                            // Handle geometry by type
                            var objType = rhinoObject.ObjectType;

                            // This dispatch uses the object's ObjectType, while GetObjectVolume
                            // switches on the geometry's ObjectType.
                            switch (objType)
                            {
                                // InstanceObject
                                case ObjectType.InstanceReference:


                                    var instanceObject = component as InstanceObject;

                                    // Starts at zero so members can be summed; with lifted
                                    // nullable addition one member without a volume, such as a
                                    // curve, turns the whole sum null, while volumes 4 and 6 give
                                    // 10. No instance transform is applied.
                                    volume = 0;

                                    foreach (var item in instanceObject.InstanceDefinition.GetObjects())
                                    {
                                        volume += GetObjectVolume(item);
                                    }

                                    break;

                                // Standard Objects
                                default:
                                    volume = GetObjectVolume(rhinoObject);

                                    break;
                            }
                        }

                        break;
                }

                return volume;
            }
            catch (ArgumentNullException)
            {
                throw;
            }
        }

        private static double? GetObjectVolume(RhinoObject obj)
        {
            try
            {
                switch (obj.Geometry.ObjectType)
                {
                    case ObjectType.Surface:

                        var surface = obj.Geometry as Surface;

                        // Closed in the U direction (0) or V direction (1), with a solid brep form,
                        // is treated as enclosing a volume.
                        if (surface.IsClosed(0) && surface.ToBrep().IsSolid)
                        {
                            // The brep is built again from the surface for the computation,
                            // separate from the one tested in the condition.
                            return VolumeMassProperties.Compute(surface.ToBrep()).Volume;
                        }

                        else if (surface.IsClosed(1) && surface.ToBrep().IsSolid)
                        {
                            return VolumeMassProperties.Compute(surface.ToBrep()).Volume;

                        }

                        else { return null; }


                    case ObjectType.Brep:
                        var brep = obj.Geometry as Brep;

                        // Open breps fall through to the final null.
                        if (brep.IsSolid is false) { break; }

                        return VolumeMassProperties.Compute(brep).Volume;


                    case ObjectType.Extrusion:
                        var extrution = obj.Geometry as Extrusion;

                        // The extrusion is converted to a brep so its solidity can be tested and
                        // its volume computed.
                        var extrusionBrep = extrution.ToBrep();

                        if (extrusionBrep.IsSolid is false) { break; }

                        return VolumeMassProperties.Compute(extrusionBrep).Volume;


                    case ObjectType.Mesh:
                        var mesh = obj.Geometry as Mesh;

                        if (mesh.IsClosed is false) { break; }

                        return VolumeMassProperties.Compute(mesh).Volume;


                    case ObjectType.SubD:
                        var subD = obj.Geometry as SubD;

                        if (subD.IsSolid is false) { break; }
                        else if (subD.HasBrepForm is false) { break; }

                        // By this point the SubD is known to be solid and to have a brep form; it
                        // is converted with the same options as for length.
                        var subDOptions = new SubDToBrepOptions(true, SubDToBrepOptions.ExtraordinaryVertexProcessOption.None);

                        return VolumeMassProperties.Compute(subD.ToBrep(subDOptions)).Volume;
                }

                // Reached by every failed check and by kinds with no case, such as curves.
                return null;
            }
            catch (ArgumentNullException)
            {
                throw;
            }
        }
    }
}
