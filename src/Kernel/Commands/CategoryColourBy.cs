/*
 * Switches the objects of a data set between being coloured by a category attribute and being
 * coloured by their layers. The attribute named in CmdArgs must exist in the data set and be of
 * category type, and its category must be in the document. Each object's cell holds text whose
 * second underscore-separated part is the GUID of a category element, and that element's colour is
 * written to the object. Execute colours by element when OptionToggle is true and by layer
 * otherwise, and UnExecute does the opposite. Both set the attribute's ColourObjects flag to the
 * state they apply.
 */
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;
using Rhino.DocObjects;
using System;
using System.Data;
using System.Linq;

namespace IxlaRia.Kernel.Commands
{
    internal class CategoryColourBy : IxlaRiaAbstractCommand
    {
        internal CategoryColourBy(AFDataSetMap Map, IAFCommandArguments Args, Rhino.RhinoDoc doc) : base(Map, Args, doc) { }

        /// <summary>
        /// The data set, attribute and category checks all run before any object is recoloured, so
        /// a failed check throws with no object changed.
        /// </summary>
        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                // test if the dataset does exists
                if (!DataSetMap.Contains(CmdArgs.DataSetName))
                {
                    throw new AFException(AFExceptionCode.Failed,
                        IxlaRia.GetTranslationString(AF_Lang_Exception.DataSetDoesNotExist, CmdArgs.DataSetName));
                }

                // get the dataset and its content
                var ds = DataSetMap.GetDataSet(CmdArgs.DataSetName);
                // The table is fetched once and used below to look up each component's row by its
                // Id.
                DataTable dt = ds.GetDataTable();

                // test if the dataset does contain the attributename
                if (!ds.ContainsAttribute(CmdArgs.AttributeName))
                {
                    throw new AFException(AFExceptionCode.Failed,
                        IxlaRia.GetTranslationString(AF_Lang_Exception.AttributeDoesNotExistInDataSet, CmdArgs.AttributeName, ds.Name));
                }
                var attr = ds.GetAttribute(CmdArgs.AttributeName);
                // Records on the attribute whether it now drives object colours; UnExecute writes
                // the inverse of this value.
                attr.ColourObjects = CmdArgs.OptionToggle;

                // test if its a category attribute
                if (attr.AttributeType != Kernel.Types.Attributes.AFAttributeType.Category)
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.AttributeOfWrongType, CmdArgs.AttributeName));
                }

                // test for the category
                if (!IxlaRia.IxlaRiaDoc.ContainsCategory(attr.CategoryId))
                {
                    throw new AFException(AFExceptionCode.Failed,
                        IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryIdDoesNotExist, attr.CategoryId.ToString()));
                }
                var cat = IxlaRia.IxlaRiaDoc.GetCategory(attr.CategoryId);
                // Element colours are read from this collection using the GUID found in each cell.
                var elems = cat.Elements;

                // Colour via the dataset
                if (CmdArgs.OptionToggle)
                {
                    // Components are either Rhino objects or groups; anything else matches neither
                    // cast and is left alone.
                    foreach (ModelComponent c in ds.GetModelComponents())
                    {
                        RhinoObject r = c as RhinoObject;
                        if (r != null)
                        {
                            // Find searches the table's primary key, which holds the component Id,
                            // the same key that UnExecute uses for both objects and groups.
                            DataRow row = dt.Rows.Find(r.Id);
                            string val = row.Field<string>(CmdArgs.AttributeName);
                            // A null cell leaves the object's colour unchanged.
                            if (val != null)
                            {
                                // Split into at most three parts: "a_<guid>_b_c" gives "a",
                                // "<guid>" and "b_c", while "a_<guid>" gives only two parts, so
                                // that object is skipped.
                                string[] value = val.Split(new char[] { '_' }, 3);
                                if (value.Length == 3)
                                {
                                    Guid g;
                                    // Text in the second part that is not a GUID makes this object
                                    // be skipped rather than throw.
                                    if (Guid.TryParse(value[1], out g))
                                    {
                                        // get the category if element
                                        var elem = elems[g];
                                        // set color for this object
                                        System.Drawing.Color col = elem.Colour.ToDrawingColor();

                                        // if this is an instance object, the host application does
                                        // not show the block colors, i.e. changing the color of the object does
                                        // not change the color of the block.
                                        // so we are setting the color for each single object of the block instead
                                        InstanceObject inst = r as InstanceObject;
                                        // Block definition objects are shared by every instance of
                                        // that block, so recolouring them here changes all of its
                                        // instances, not only this one.
                                        if (inst != null)
                                        {
                                            foreach (RhinoObject o in inst.InstanceDefinition.GetObjects())
                                            {
                                                o.Attributes.ObjectColor = col;
                                                o.Attributes.ColorSource = Rhino.DocObjects.ObjectColorSource.ColorFromObject;
                                                o.CommitChanges();
                                            }
                                        }
                                        else
                                        {
                                            // ColorFromObject makes the display use ObjectColor
                                            // instead of the layer colour; setting the colour
                                            // alone would not show.
                                            r.Attributes.ObjectColor = col;
                                            r.Attributes.ColorSource = Rhino.DocObjects.ObjectColorSource.ColorFromObject;
                                            // CommitChanges writes the edited attributes back to
                                            // the document object.
                                            r.CommitChanges();
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // For a group, the cell is looked up by the group's Id, and every
                            // object in the group receives the same element colour.
                            Group g = c as Group;
                            if (g != null)
                            {
                                DataRow row = dt.Rows.Find(g.Id);
                                string val = row.Field<string>(CmdArgs.AttributeName);
                                if (val != null)
                                {
                                    string[] value = val.Split(new char[] { '_' }, 3);
                                    if (value.Length == 3)
                                    {
                                        Guid guid;
                                        if (Guid.TryParse(value[1], out guid))
                                        {
                                            // get the category if element
                                            var elem = elems[guid];
                                            // set color for this object
                                            System.Drawing.Color col = elem.Colour.ToDrawingColor();

                                            // FindByGroup takes the group's index, not its Id.
                                            foreach (RhinoObject o in IxlaRia.IxlaRiaDoc.RhinoDocument.Objects.FindByGroup(g.Index))
                                            {
                                                // if this is an instance object, the host application does
                                                // not show the block colors, i.e. changing the color of the object does
                                                // not change the color of the block.
                                                // so we are setting the color for each single object of the block instead
                                                InstanceObject inst = o as InstanceObject;
                                                if (inst != null)
                                                {
                                                    foreach (RhinoObject obj in inst.InstanceDefinition.GetObjects())
                                                    {
                                                        obj.Attributes.ObjectColor = col;
                                                        obj.Attributes.ColorSource = Rhino.DocObjects.ObjectColorSource.ColorFromObject;
                                                        obj.CommitChanges();
                                                    }
                                                }
                                                else
                                                {
                                                    o.Attributes.ObjectColor = col;
                                                    o.Attributes.ColorSource = Rhino.DocObjects.ObjectColorSource.ColorFromObject;
                                                    o.CommitChanges();
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else  // Colour via default layer method
                {
                    // The layer path needs no cell values: each object gets its layer's colour and
                    // ColorFromLayer, which hands its display back to the layer.
                    foreach (ModelComponent c in ds.GetModelComponents())
                    {
                        RhinoObject r = c as RhinoObject;
                        if (r != null)
                        {
                            // The layer index is taken from the instance itself, so block members
                            // below receive the colour of the instance's layer, not the colour of
                            // their own layers.
                            Rhino.DocObjects.Layer l = IxlaRia.IxlaRiaDoc.RhinoDocument.Layers[r.Attributes.LayerIndex];
                            InstanceObject inst = r as InstanceObject;
                            if (inst != null)
                            {
                                foreach (RhinoObject o in inst.InstanceDefinition.GetObjects())
                                {
                                    // ObjectColor is overwritten as well, although ColorFromLayer
                                    // makes the display ignore it.
                                    o.Attributes.ObjectColor = l.Color;
                                    o.Attributes.ColorSource = Rhino.DocObjects.ObjectColorSource.ColorFromLayer;
                                    o.CommitChanges();
                                }
                            }
                            else
                            {
                                r.Attributes.ObjectColor = l.Color;
                                r.Attributes.ColorSource = Rhino.DocObjects.ObjectColorSource.ColorFromLayer;
                                r.CommitChanges();
                            }
                        }
                        else
                        {
                            Group g = c as Group;
                            if (g != null)
                            {
                                // Group members are assigned directly, so a block instance inside
                                // a group has its own attributes changed, not its definition
                                // objects.
                                foreach (RhinoObject o in IxlaRia.IxlaRiaDoc.RhinoDocument.Objects.FindByGroup(g.Index))
                                {
                                    // Each group member takes the colour of its own layer.
                                    Rhino.DocObjects.Layer l = IxlaRia.IxlaRiaDoc.RhinoDocument.Layers[o.Attributes.LayerIndex];
                                    o.Attributes.ObjectColor = l.Color;
                                    o.Attributes.ColorSource = Rhino.DocObjects.ObjectColorSource.ColorFromLayer;
                                    o.CommitChanges();
                                }
                            }
                        }
                    }
                }
                // One redraw after all commits, so the views update once for the whole batch.
                IxlaRia.IxlaRiaDoc.RhinoDocument.Views.Redraw();
                // Toggle reports the state just applied, DataSetName carries the attribute name,
                // and IsRedo and IsUndo copy the document's current flags.
                return new AFTransactionEventArgs() { EventType = AFDataEventType.CategoryColourBy, DataSet = ds, DataSetName = CmdArgs.AttributeName, Toggle = CmdArgs.OptionToggle, IsRedo = IxlaRia.IxlaRiaDoc.RedoActive, IsUndo = IxlaRia.IxlaRiaDoc.UndoActive };
            }
            catch (AFException) { throw; }
        }

        /// <summary>
        /// Mirrors Execute with the toggle inverted: the same checks, then the opposite colouring,
        /// so undoing a colour-by-element restores layer colours and undoing a colour-by-layer
        /// restores element colours.
        /// </summary>
        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                // test if the dataset does exists
                if (!DataSetMap.Contains(CmdArgs.DataSetName))
                {
                    throw new AFException(AFExceptionCode.Failed,
                        IxlaRia.GetTranslationString(AF_Lang_Exception.DataSetDoesNotExist, CmdArgs.DataSetName));
                }

                // get the dataset and its content
                var ds = DataSetMap.GetDataSet(CmdArgs.DataSetName);
                DataTable dt = ds.GetDataTable();

                // test if the dataset does contain the attributename
                if (!ds.ContainsAttribute(CmdArgs.AttributeName))
                {
                    throw new AFException(AFExceptionCode.Failed,
                        IxlaRia.GetTranslationString(AF_Lang_Exception.AttributeDoesNotExistInDataSet, CmdArgs.AttributeName, ds.Name));
                }
                var attr = ds.GetAttribute(CmdArgs.AttributeName);
                // Set to the inverse of CmdArgs.OptionToggle, the state that this undo restores.
                attr.ColourObjects = !CmdArgs.OptionToggle;

                // test if its a category attribute
                if (attr.AttributeType != Kernel.Types.Attributes.AFAttributeType.Category)
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.AttributeOfWrongType, CmdArgs.AttributeName));
                }

                // test for the category
                if (!IxlaRia.IxlaRiaDoc.ContainsCategory(attr.CategoryId))
                {
                    throw new AFException(AFExceptionCode.Failed,
                        IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryIdDoesNotExist, attr.CategoryId.ToString()));
                }
                var cat = IxlaRia.IxlaRiaDoc.GetCategory(attr.CategoryId);
                var elems = cat.Elements;

                // Colour via the dataset
                if (!CmdArgs.OptionToggle)
                {
                    // Unlike Execute, the row is found before the component's type is tested, so
                    // the same cell handling serves both objects and groups.
                    foreach (ModelComponent c in ds.GetModelComponents())
                    {
                        // Rows are keyed by the Id of the object or of the group.
                        DataRow row = dt.Rows.Find(c.Id);
                        string val = row.Field<string>(CmdArgs.AttributeName);
                        if (val != null)
                        {
                            // Split without a limit, but only the second part is used, so
                            // "a_<guid>_b_c" still yields the GUID; a value with no underscore or
                            // with a bad GUID throws here, where Execute skips it.
                            string[] value = val.Split(new char[] { '_' });
                            Guid g = Guid.Parse(value[1]);
                            var elem = elems[g];
                            System.Drawing.Color col = elem.Colour.ToDrawingColor();
                            RhinoObject r = c as RhinoObject;
                            Group grp = c as Group;
                            // SetObjectColour keeps Execute's block handling: for an instance, its
                            // definition objects are recoloured instead.
                            if (r != null)
                                SetObjectColour(r, col, Rhino.DocObjects.ObjectColorSource.ColorFromObject);
                            else if (grp != null)
                            {
                                // Group members also pass through SetObjectColour, so a block
                                // instance inside a group has its definition objects recoloured.
                                foreach (RhinoObject o in IxlaRia.IxlaRiaDoc.RhinoDocument.Objects.FindByGroup(grp.Index))
                                    SetObjectColour(o, col, Rhino.DocObjects.ObjectColorSource.ColorFromObject);
                            }
                        }
                    }
                }
                else // Colour via default layer method
                {
                    foreach (ModelComponent c in ds.GetModelComponents())
                    {
                        RhinoObject r = c as RhinoObject;
                        if (r != null)
                        {
                            Rhino.DocObjects.Layer l = IxlaRia.IxlaRiaDoc.RhinoDocument.Layers[r.Attributes.LayerIndex];
                            // Here too, a block's definition objects receive the colour of the
                            // instance's layer.
                            SetObjectColour(r, l.Color, Rhino.DocObjects.ObjectColorSource.ColorFromLayer);
                        }
                        else
                        {
                            Group g = c as Group;
                            if (g != null)
                            {
                                // Group members are assigned directly, as in Execute, so an
                                // instance inside a group changes its own attributes only.
                                foreach (RhinoObject o in IxlaRia.IxlaRiaDoc.RhinoDocument.Objects.FindByGroup(g.Index))
                                {
                                    Rhino.DocObjects.Layer l = IxlaRia.IxlaRiaDoc.RhinoDocument.Layers[o.Attributes.LayerIndex];
                                    o.Attributes.ObjectColor = l.Color;
                                    o.Attributes.ColorSource = Rhino.DocObjects.ObjectColorSource.ColorFromLayer;
                                    o.CommitChanges();
                                }
                            }
                        }
                    }
                }
                // A single redraw after all commits, as in Execute.
                IxlaRia.IxlaRiaDoc.RhinoDocument.Views.Redraw();
                // Toggle here is the inverse of the argument, matching the colouring just
                // restored.
                return new AFTransactionEventArgs() { EventType = AFDataEventType.CategoryColourBy, DataSet = ds, DataSetName = CmdArgs.AttributeName, Toggle = !CmdArgs.OptionToggle, IsRedo = IxlaRia.IxlaRiaDoc.RedoActive, IsUndo = IxlaRia.IxlaRiaDoc.UndoActive };
            }
            catch (AFException) { throw; }
        }

        /// <summary>
        /// Applies one colour and one colour source to an object; for a block instance, the
        /// definition's objects are changed instead, which affects every instance of that block.
        /// </summary>
        private static void SetObjectColour(RhinoObject r, System.Drawing.Color col, Rhino.DocObjects.ObjectColorSource src)
        {
            InstanceObject inst = r as InstanceObject;
            if (inst != null)
            {
                foreach (RhinoObject o in inst.InstanceDefinition.GetObjects())
                {
                    o.Attributes.ObjectColor = col;
                    o.Attributes.ColorSource = src;
                    o.CommitChanges();
                }
            }
            else
            {
                r.Attributes.ObjectColor = col;
                r.Attributes.ColorSource = src;
                r.CommitChanges();
            }
        }
    }
}
