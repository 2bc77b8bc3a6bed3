/*
 * Computes a length for a model component: a curve's own length, or for open surface-like geometry
 * (surfaces, single-face breps, open meshes, non-solid SubDs) the summed length of its outer naked
 * edges. Get dispatches on the component's kind and expands block instances into their definition
 * objects, while GetObjectLength measures each single object. Null means no usable length: groups,
 * unsupported kinds, failed checks or a zero total.
 */
using Rhino.DocObjects;
using Rhino.Geometry;

namespace IxlaRia.Kernel.Types.Attributes.AFObjectPropertyExtensions
{
    internal class Length
    {
        internal static double? Get(ModelComponent component)
        {
            if (component is RhinoObject rhinoObject)
            {
                // Handle geometry by type
                var objType = rhinoObject.Geometry.ObjectType;

                switch (objType)
                {
                    // InstanceObject
                    case ObjectType.InstanceReference:

                        var instanceObject = component as InstanceObject;

                        // Nullable accumulator: with lifted addition, one definition object
                        // yielding null turns the sum null for good, so the instance returns null;
                        // members of 2.0 and 3.0 give 5.0.
                        double? objectsLengthSum = 0;

                        // Definition objects are measured as stored, and no instance transform is
                        // applied to them here.
                        foreach (var item in instanceObject.InstanceDefinition.GetObjects())
                        {
                            objectsLengthSum += GetObjectLength(item);
                        }

                        // A zero total is reported as null, as in the single-object cases.
                        if (objectsLengthSum > 0 && objectsLengthSum != null) { return objectsLengthSum; }
                        else { return null; }

                    // Standard Rhino Objects
                    default:

                        return GetObjectLength(rhinoObject);
                }
            }
            else if (component is Group group)
            {
                return null;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Every branch that hits a break falls through to the final null, as do kinds with no
        /// case, such as points or extrusions.
        /// </summary>
        private static double? GetObjectLength(RhinoObject obj)
        {
            switch (obj.Geometry.ObjectType)
            {
                case ObjectType.Curve:
                    var curve = obj.Geometry as Curve;

                    return curve.GetLength();


                case ObjectType.Surface:
                    var surface = obj.Geometry as Surface;

                    var surfaceBrep = surface.ToBrep();

                    // Outer naked edges only (nakedOuter true, nakedInner false), so hole
                    // boundaries are left out; a 2 by 3 rectangular surface sums to 10.
                    var surfaceCurves = surfaceBrep.DuplicateNakedEdgeCurves(true, false);

                    double lengthSurface = 0;

                    for (int i = 0; i < surfaceCurves.Length; i++)
                    {
                        lengthSurface += surfaceCurves[i].GetLength();
                    }

                    if (lengthSurface > 0) { return lengthSurface; }
                    else { return null; }


                case ObjectType.Brep:
                    var brep = obj.Geometry as Brep;

                    // Only single-face breps are measured; polysurfaces and solids give null.
                    if (brep.IsSurface is false) { break; }

                    var brepCurves = brep.DuplicateNakedEdgeCurves(true, false);

                    double lengthBrep = 0;

                    for (int i = 0; i < brepCurves.Length; i++)
                    {
                        lengthBrep += brepCurves[i].GetLength();
                    }

                    if (lengthBrep > 0) { return lengthBrep; }
                    else { return null; }


                case ObjectType.Mesh:
                    var mesh = obj.Geometry as Mesh;

                    // A closed mesh has no naked edges to sum, so it is skipped.
                    if (mesh.IsClosed) { break; }

                    var meshPolylines = mesh.GetNakedEdges();

                    double lengthMesh = 0;

                    for (int i = 0; i < meshPolylines.Length; i++)
                    {
                        lengthMesh += meshPolylines[i].Length;
                    }

                    if (lengthMesh > 0) { return lengthMesh; }
                    else { return null; }


                case ObjectType.SubD:

                    var subD = obj.Geometry as SubD;

                    // Solid SubDs, or ones without a brep form, give null.
                    if (subD.IsSolid) { break; }
                    else if (subD.HasBrepForm is false) { break; }

                    var subDOptions = new SubDToBrepOptions(true, SubDToBrepOptions.ExtraordinaryVertexProcessOption.None);

                    var subDBrep = subD.ToBrep(subDOptions);

                    // As in the Brep case, the converted brep must be a single face before its
                    // outer edges are summed.
                    if (subDBrep.IsSurface is false) { break; }

                    var subDBrepCurves = subDBrep.DuplicateNakedEdgeCurves(true, false);

                    double lengthSubD = 0;

                    for (int i = 0; i < subDBrepCurves.Length; i++)
                    {
                        lengthSubD += subDBrepCurves[i].GetLength();
                    }

                    if (lengthSubD > 0) { return lengthSubD; }
                    else { return null; }
            }

            return null;
        }
    }
}
