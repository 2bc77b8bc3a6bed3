/*
 * Adds a text label to the Rhino document that shows the name and area of a user-picked object.
 * The command runs as AF_AreaText. It first asks for a point, then for one curve or surface, and
 * stops with a message if a picked curve is open. The label holds a text formula that contains the
 * object's id, so the name and area are looked up through that id rather than written in as fixed
 * text.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Runtime.InteropServices;

namespace IxlaRia.RhinoCommands
{
    [Guid("b71c535f-3a92-42c9-9493-5575b81656ef"), CommandStyle(Style.None)]
    public class RCAreaText : Command
    {
        public RCAreaText()
        {
            // Each construction overwrites the static field, so Instance returns the most recently
            // constructed command.
            _instance = this;
        }

        private const ObjectType filter = ObjectType.Curve | ObjectType.Surface;
        private static RCAreaText _instance;

        public static RCAreaText Instance
        {
            get { return _instance; }
        }

        public override string EnglishName
        {
            get { return "AF_AreaText"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            //Set start point
            GetPoint startpoint = new GetPoint();
            startpoint.SetCommandPrompt("Start point");
            // Passing false keeps the picked point from being snapped to the construction plane.
            startpoint.ConstrainToConstructionPlane(false);
            while (true)
            {
                GetResult result = startpoint.Get();
                // Any result other than a point, such as pressing Escape, cancels the whole
                // command before any object is asked for.
                if (result != GetResult.Point) { return Result.Cancel; }
                else { break; }
            }

            Result rc = RhinoGet.GetOneObject("Select Closed Curve or Planar Surface", false, ObjectType.Curve | ObjectType.Surface, out ObjRef objRef);
            if (rc != Result.Success)
            {
                return rc;
            }
            // Only curves are checked further; a surface goes on to labelling without any test.
            if (objRef.Geometry().ObjectType == ObjectType.Curve)
            {
                if (!objRef.Curve().IsClosed)
                {
                    RhinoApp.WriteLine("The Selected Curve was not Closed");
                    return Result.Cancel;
                }
            }

            string guid = objRef.ObjectId.ToString();

            //get text point
            Point3d textPt = startpoint.Point();
            // The label lies in the construction plane of the view where the point was picked,
            // moved so that its origin is that point.
            Plane plane = startpoint.View().ActiveViewport.ConstructionPlane();
            plane.Origin = textPt;
            // For an id G, the first line of the formula is %<objectname("G")>% and the second is
            // %<area("G")>%, centred with a height of 5.
            TextEntity text = new TextEntity()
            {
                Plane = plane,
                Justification = TextJustification.Center,
                TextFormula = "%<objectname(\"" + guid + "\")>%\n%<area(\"" + guid + "\")>%",
                TextHeight = 5
            };


            doc.Objects.AddText(text);
            // Redrawing here makes the new label show at once.
            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
