/*
 * Exercises the category, element, property-type and property commands by typing them through
 * Host.Run, then checks both the returned command-line text and the model read back through
 * IxlaRiaDoc. Each test starts from a new document through Host.NewDocument, either directly or
 * through the Walls builder, which WallsWithThickness extends, so one fixture grows into the next.
 * Most tests pair a message check with a state check, so a command that reports success without
 * changing the model fails, as does one that changes the model silently. Two tests set static
 * selection fields on RCAbstract and RCAttributeUpdateValues and reset them in finally blocks,
 * because static values would otherwise carry into later tests.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.RhinoCommands;
using Xunit;

namespace IxlaRia.Tests
{
    public class CategoryTests
    {
        /// <summary>
        /// Looks the category up by name on the document, so assertions read the live model rather
        /// than command output.
        /// </summary>
        private static AFCategory Category(string name) => IxlaRia.IxlaRiaDoc.GetCategory(name);

        /// <summary>
        /// Asserts that the element exists before returning it, so a missing element fails at this
        /// lookup instead of surfacing later as a null dereference.
        /// </summary>
        private static AFElement Element(string category, string name)
        {
            Assert.True(Category(category).TryGetElement(name, out AFElement element));
            return element;
        }

        /// <summary>Category Walls with elements Brick and Concrete.</summary>
        private static string Walls()
        {
            // Returns the joined output of all the commands so callers can assert on the add
            // messages; "IxlaRia" runs first, ahead of the AF_ commands.
            Host.NewDocument();
            return Host.Run("IxlaRia", "AF_CategoryNew Walls", "AF_ElementAdd Category=Walls Brick", "AF_ElementAdd Category=Walls Concrete");
        }

        /// <summary>Walls, a property type Thickness of base type Double and a property Thickness on Brick.</summary>
        private static string WallsWithThickness()
        {
            // The property type must exist before AF_PropertyAdd can name it; only Brick gets the
            // property, which PropertyAddAddsAnEmptyProperty checks against Concrete.
            return Walls() + Host.Run("AF_PropertyTypeNew BaseType=Double Thickness",
                "AF_PropertyAdd Category=Walls Element=Brick PropertyType=Thickness Thickness");
        }

        [Fact]
        public void CategoryNewTakesTheColourOption()
        {
            Host.NewDocument();
            string output = Host.Run("IxlaRia", "AF_CategoryNew Colour=10,20,30 Walls");

            Assert.Contains("Category 'Walls' added to IxlaRia.", output);
            // Compares by ToArgb so alpha counts too: FromArgb(10, 20, 30) has alpha 255, and the
            // stored colour must match it exactly.
            Assert.Equal(System.Drawing.Color.FromArgb(10, 20, 30).ToArgb(), ((System.Drawing.Color)Category("Walls").Colour).ToArgb());
        }

        [Fact]
        public void CategoryRenameRenames()
        {
            Walls();
            string output = Host.Run("AF_CategoryRename Category=Walls Partitions");

            Assert.Contains("Category 'Walls' renamed to 'Partitions'.", output);
            // After the rename only the new name is listed, and the category still holds both
            // elements that Walls was created with.
            Assert.Equal(new List<string> { "Partitions" }, IxlaRia.IxlaRiaDoc.ListActiveCategoryNames());
            Assert.Equal(2, Category("Partitions").Elements.Count);
        }

        [Fact]
        public void CategoryChangeColourRecoloursTheCategoryOnly()
        {
            Walls();
            // Brick's colour string is captured before the recolour so the last assertion can show
            // that a category colour change leaves element colours as they were.
            var brick = Element("Walls", "Brick").Colour.ToString();
            string output = Host.Run("AF_CategoryChangeColour Category=Walls Colour=10,20,30");

            Assert.Contains("Colour changed for category 'Walls'.", output);
            // The colour string is alpha, red, green and blue joined by underscores, so 10,20,30
            // with full alpha reads "255_10_20_30".
            Assert.Equal("255_10_20_30", Category("Walls").Colour.ToString());
            Assert.Equal(brick, Element("Walls", "Brick").Colour.ToString());
        }

        [Fact]
        public void CategoryDeleteRefusesACategoryADataSetUses()
        {
            Walls();
            // The Category-typed attribute on Plan refers to Walls, which puts Walls in use;
            // Floors is referenced by nothing and so can be deleted.
            Host.Run("AF_CategoryNew Floors", "AF_DataSetNew Plan", "AF_AttributeAdd DataSet=Plan Type=Category Category=Walls Material");

            string inUse = Host.Run("AF_CategoryDelete Category=Walls \"\"");
            string deleted = Host.Run("AF_CategoryDelete Category=Floors \"\"");

            Assert.Contains("Category 'Walls' is in use and can not be deleted.", inUse);
            Assert.Contains("Category 'Floors' deleted.", deleted);
            Assert.Equal(new List<string> { "Walls" }, IxlaRia.IxlaRiaDoc.ListActiveCategoryNames());
        }

        [Fact]
        public void ElementAddRefusesANameAlreadyInTheCategory()
        {
            // The third add repeats the name Brick with a colour; the final assertion shows that
            // the refused add did not recolour the existing Brick.
            string output = Walls() + Host.Run("AF_ElementAdd Category=Walls Colour=1,2,3 Brick");

            Assert.Contains("Element 'Brick' added to Category 'Walls'.", output);
            Assert.Contains("Element 'Concrete' added to Category 'Walls'.", output);
            Assert.Contains("An element with the name 'Brick' already exists in category 'Walls'.", output);
            Assert.Equal(2, Category("Walls").Elements.Count);
            Assert.NotEqual("255_1_2_3", Element("Walls", "Brick").Colour.ToString());
        }

        [Fact]
        public void ElementRenameRenames()
        {
            Walls();
            string output = Host.Run("AF_ElementRename Category=Walls Element=Brick Clinker");

            Assert.Contains("Element 'Brick' renamed to 'Clinker' in Category 'Walls'.", output);
            // The old name must no longer resolve, and the Element helper on the next line asserts
            // that the new name does.
            Assert.False(Category("Walls").TryGetElement("Brick", out _));
            Element("Walls", "Clinker");
        }

        [Fact]
        public void ElementChangeColourRecoloursObjectsOfADataSetColouredByCategory()
        {
            Walls();
            string point = Host.Run("Point 0,0,0");
            // Takes the new point's id from the "Added Point <guid>" echo; the pattern accepts
            // only lowercase hex digits and hyphens.
            Guid id = Guid.Parse(Regex.Match(point, "Added Point ([0-9a-f-]+)").Groups[1].Value);
            Host.Run("AF_DataSetNew Plan", "SelAll", "AF_DataSetAddTo DataSet=Plan \"\"",
                "AF_AttributeAdd DataSet=Plan Type=Category Category=Walls Material");
            AFCategory walls = Category("Walls");
            AFElement brick = Element("Walls", "Brick");
            try
            {
                // What the data-set grid and its column header hand on to the hidden commands.
                RCAbstract.SelectedDataSetName = "Plan";
                RCAbstract.SelectedAttributeName = "Material";
                // The value for a Category attribute is built as category id, element id and
                // element name joined by underscores, for example "<Walls id>_<Brick id>_Brick".
                RCAttributeUpdateValues.NewValues = new Dictionary<Guid, object> { { id, walls.Id + "_" + brick.Id + "_Brick" } };
                RCAbstract.Status = true;
                // First writes Material = Brick for the point, then colours the objects by
                // category, so the point is tied to Brick's colour before Brick is recoloured.
                Host.Run("AF_AttributeUpdateValues", "AF_CategoryColourBy");

                string output = Host.Run("AF_ElementChangeColour Category=Walls Element=Brick Colour=1,2,3");

                Assert.Contains("Colour changed for element 'Brick'.", output);
                Assert.Equal("255_1_2_3", brick.Colour.ToString());
                var attributes = IxlaRia.IxlaRiaDoc.RhinoDocument.Objects.Find(id).Attributes;
                // The object must switch to its own colour source and take Brick's new colour
                // 1,2,3, which shows that the element recolour reaches coloured objects.
                Assert.Equal(Rhino.DocObjects.ObjectColorSource.ColorFromObject, attributes.ColorSource);
                Assert.Equal(System.Drawing.Color.FromArgb(1, 2, 3).ToArgb(), attributes.ObjectColor.ToArgb());
            }
            finally
            {
                // Reset even when an assertion throws, so the static selection does not leak into
                // other tests.
                RCAbstract.SelectedDataSetName = null;
                RCAbstract.SelectedAttributeName = null;
                RCAttributeUpdateValues.NewValues = null;
                RCAbstract.Status = false;
            }
        }

        [Fact]
        public void ElementChangeColourStartingOnAnEmptyFirstCategory()
        {
            // AF_ElementAdd remembers "Beta"; after the rename no category starts with it, so the
            // command starts on the first category, Alpha, which has no elements.
            Host.NewDocument();
            Host.Run("IxlaRia", "AF_CategoryNew Alpha", "AF_CategoryNew Beta", "AF_ElementAdd Category=Beta Brick", "AF_CategoryRename Category=Beta Clay");

            // Category=Clay moves the command off the empty Alpha before Element=Brick is picked,
            // so the element is found there.
            string output = Host.Run("AF_ElementChangeColour Category=Clay Element=Brick Colour=1,2,3");

            Assert.Contains("Colour changed for element 'Brick'.", output);
            Assert.Equal("255_1_2_3", Element("Clay", "Brick").Colour.ToString());
        }

        [Fact]
        public void ElementCopyCopiesTheElementWithItsProperties()
        {
            WallsWithThickness();
            // The value 0.24 is set on the source Brick so the copy can be checked to carry
            // property values, not only the property definition.
            Host.Run("AF_CategoryNew Floors", "AF_PropertyUpdateValue Category=Walls Element=Brick Property=Thickness 0.24");

            string output = Host.Run("AF_ElementCopy FromCategory=Walls ToCategory=Floors Element=Brick \"\"");
            // The same copy a second time must be refused, leaving Floors with its single element.
            string again = Host.Run("AF_ElementCopy FromCategory=Walls ToCategory=Floors Element=Brick \"\"");

            Assert.Contains("Element 'Brick' copied from Category 'Walls' to 'Floors'.", output);
            Assert.Contains("Element 'Brick' already in category 'Floors'.", again);
            Assert.Single(Category("Floors").Elements);
            Assert.Equal(0.24, Element("Floors", "Brick").GetProperty("Thickness").Value);
            // The copy gets its own Id rather than sharing the source element's.
            Assert.NotEqual(Element("Walls", "Brick").Id, Element("Floors", "Brick").Id);
        }

        [Fact]
        public void ElementRemoveRemoves()
        {
            Walls();
            string output = Host.Run("AF_ElementRemove Category=Walls Element=Concrete \"\"");

            Assert.Contains("Element 'Concrete' removed from Category 'Walls'.", output);
            // With Concrete removed, only Brick is left among the element names.
            Assert.Equal(new List<string> { "Brick" }, Category("Walls").GetElementNames());
        }

        [Fact]
        public void ElementRenameRefusesANameAlreadyInTheCategory()
        {
            Walls();
            string output = Host.Run("AF_ElementRename Category=Walls Element=Concrete Brick");

            Assert.Contains("Element 'Brick' already in category 'Walls'.", output);
            // The refused rename leaves both names, still in the order Brick, Concrete.
            Assert.Equal(new List<string> { "Brick", "Concrete" }, Category("Walls").GetElementNames());
        }

        [Fact]
        public void ElementCommandsTakeTheElementOfASmallerCategoryPickedLast()
        {
            WallsWithThickness();
            Host.Run("AF_CategoryNew Doors", "AF_ElementAdd Category=Doors Oak");

            // a typed string keeps the shown element's own colour
            Host.Run("AF_CategoryChangeColour Category=Doors Colour=9,9,9", "AF_ElementChangeColour Category=Doors Element=Oak Colour=1,2,3");
            // Walls and Concrete are picked first, then Category=Doors switches to a category with
            // only Oak, so the command acts on Oak; "keep" is a typed string, not a colour.
            Assert.Contains("Colour changed for element 'Oak'.", Host.Run("AF_ElementChangeColour Category=Walls Element=Concrete Category=Doors keep"));
            // Oak keeps its own colour 1,2,3 and does not take the category's 9,9,9.
            Assert.Equal("255_1_2_3", Element("Doors", "Oak").Colour.ToString());

            // Each command picks Concrete in Walls and then switches to Doors; Concrete does not
            // exist there, so all three act on Doors' only element, and the remove finds it under
            // its new name Teak.
            string output = Host.Run("AF_PropertyAdd Category=Walls Element=Concrete Category=Doors PropertyType=Thickness Depth",
                "AF_ElementRename Category=Walls Element=Concrete Category=Doors Teak",
                "AF_ElementRemove Category=Walls Element=Concrete Category=Doors \"\"");

            Assert.Contains("Property 'Depth' added to Element 'Oak' in Category 'Doors'.", output);
            Assert.Contains("Element 'Oak' renamed to 'Teak' in Category 'Doors'.", output);
            Assert.Contains("Element 'Teak' removed from Category 'Doors'.", output);
            Assert.Empty(Category("Doors").Elements);
        }

        [Fact]
        public void DeleteCommandsTakeATypedName()
        {
            Walls();
            Host.Run("AF_PropertyTypeNew BaseType=Integer Alpha", "AF_PropertyTypeNew BaseType=Integer Beta", "AF_CategoryNew Zinc");

            // Each delete command takes the name as a bare typed string instead of a Name= option.
            string output = Host.Run("AF_PropertyTypeDelete Beta", "AF_ElementRemove Category=Walls Concrete", "AF_CategoryDelete Zinc");

            // Alpha is checked as well to show that only the named type was deleted.
            Assert.True(IxlaRia.IxlaRiaDoc.ContainsPropertyType("Alpha"));
            Assert.False(IxlaRia.IxlaRiaDoc.ContainsPropertyType("Beta"));
            Assert.Equal(new List<string> { "Brick" }, Category("Walls").GetElementNames());
            Assert.Equal(new List<string> { "Walls" }, IxlaRia.IxlaRiaDoc.ListActiveCategoryNames());
        }

        [Fact]
        public void PropertyTypeNewRefusesATakenName()
        {
            Host.NewDocument();
            // The second create reuses the name with a different base type and must be refused.
            string output = Host.Run("IxlaRia", "AF_PropertyTypeNew BaseType=Double Thickness", "AF_PropertyTypeNew BaseType=String Thickness");

            Assert.Contains("PropertyType 'Thickness' of BaseType 'Double' added to IxlaRia.", output);
            Assert.Contains("The property type 'Thickness' already exists.", output);
            // The surviving type keeps its first base type, Double, so the refused create changed
            // nothing.
            Assert.Equal(AFPropertyBaseType.Double, IxlaRia.IxlaRiaDoc.GetPropertyType("Thickness").BaseType);
        }

        [Fact]
        public void PropertyTypeRenameRenames()
        {
            WallsWithThickness();
            string output = Host.Run("AF_PropertyTypeRename PropertyType=Thickness Width");

            Assert.Contains("PropertyType 'Thickness' renamed to 'Width'.", output);
            Assert.False(IxlaRia.IxlaRiaDoc.ContainsPropertyType("Thickness"));
            // The property keeps its own name Thickness while the type it refers to is now called
            // Width, so properties follow the type rename.
            Assert.Equal("Width", Element("Walls", "Brick").GetProperty("Thickness").PropertyType.Name);
        }

        [Fact]
        public void PropertyTypeDeleteRefusesATypeInUse()
        {
            WallsWithThickness();
            Host.Run("AF_PropertyTypeNew BaseType=Integer Layers");

            string inUse = Host.Run("AF_PropertyTypeDelete PropertyType=Thickness \"\"");
            string deleted = Host.Run("AF_PropertyTypeDelete PropertyType=Layers \"\"");

            // Thickness is used by Brick's property, while Layers is used by nothing, so only
            // Layers can be deleted.
            Assert.Contains("The property type 'Thickness' is in use and can not be deleted.", inUse);
            Assert.Contains("PropertyType 'Layers' deleted.", deleted);
            Assert.True(IxlaRia.IxlaRiaDoc.ContainsPropertyType("Thickness"));
            Assert.False(IxlaRia.IxlaRiaDoc.ContainsPropertyType("Layers"));
        }

        [Fact]
        public void PropertyTypeDeleteUndoBringsTheTypeBackUnderItsId()
        {
            Host.NewDocument();
            Host.Run("IxlaRia", "AF_PropertyTypeNew BaseType=Integer Layers");
            // The Id is taken before the delete so the test can show that Undo restores the same
            // type and not a new one with the same name.
            Guid id = IxlaRia.IxlaRiaDoc.GetPropertyType("Layers").Id;

            string output = Host.Run("AF_PropertyTypeDelete PropertyType=Layers \"\"", "Undo");

            Assert.Contains("Undo AF_PropertyTypeDelete", output);
            Assert.Equal(id, IxlaRia.IxlaRiaDoc.GetPropertyType("Layers").Id);
        }

        [Fact]
        public void PropertyAddAddsAnEmptyProperty()
        {
            string output = WallsWithThickness();

            Assert.Contains("Property 'Thickness' added to Element 'Brick' in Category 'Walls'.", output);
            AFProperty property = Element("Walls", "Brick").GetProperty("Thickness");
            // A new property starts with a null Value and its type's name; Concrete gets no
            // property of its own.
            Assert.Null(property.Value);
            Assert.Equal("Thickness", property.PropertyType.Name);
            Assert.Empty(Element("Walls", "Concrete").ListPropertyNames());
        }

        [Fact]
        public void PropertyRenameAfterTheCategoryWasRenamed()
        {
            // AF_ElementAdd remembered "Walls" as the selected category; after the rename only
            // "Walls2" starts with it.
            WallsWithThickness();
            string output = Host.Run("AF_CategoryRename Category=Walls Walls2",
                "AF_PropertyRename Category=Walls2 Element=Brick Property=Thickness Depth");

            Assert.Contains("Property 'Thickness' renamed to 'Depth'.", output);
            Assert.Equal(new List<string> { "Depth" }, Element("Walls2", "Brick").ListPropertyNames());
        }

        [Fact]
        public void PropertyRemoveRemoves()
        {
            WallsWithThickness();
            string output = Host.Run("AF_PropertyRemove Category=Walls Element=Brick Property=Thickness \"\"");

            Assert.Contains("Property 'Thickness' removed from Element 'Brick' in Category 'Walls'.", output);
            Assert.Empty(Element("Walls", "Brick").ListPropertyNames());
        }

        [Fact]
        public void PropertyUpdateValueRefusesAValueOfTheWrongType()
        {
            WallsWithThickness();
            string output = Host.Run("AF_PropertyUpdateValue Category=Walls Element=Brick Property=Thickness 0.24");
            // "thick" does not parse as a Double, so the update is refused and the value stays
            // 0.24.
            string wrong = Host.Run("AF_PropertyUpdateValue Category=Walls Element=Brick Property=Thickness thick");

            Assert.Contains("Property value updated.", output);
            Assert.DoesNotContain("Property value updated.", wrong);
            Assert.Contains("New value 'thick' for property 'Thickness' of wrong type.", wrong);
            Assert.Equal(0.24, Element("Walls", "Brick").GetProperty("Thickness").Value);
            // a value after switching to an element with no properties, or to a category with no
            // elements, is not sent with the old element's ids
            string switched = Host.Run("AF_CategoryNew Floors",
                "AF_PropertyUpdateValue Category=Walls Element=Brick Property=Thickness Element=Concrete 0.5",
                "AF_PropertyUpdateValue Category=Walls Element=Brick Property=Thickness Category=Floors 0.7");
            Assert.DoesNotContain("does not exist", switched);
            // Neither 0.5 nor 0.7 reached Brick's Thickness after switching to Concrete or to the
            // empty Floors.
            Assert.Equal(0.24, Element("Walls", "Brick").GetProperty("Thickness").Value);
            // Enter on an element with no properties, as the panel hands it on, ends the command
            // without an error
            RCAbstract.SelectedCategoryName = "Walls";
            RCAbstract.SelectedElementName = "Concrete";
            try
            {
                Assert.DoesNotContain("failed", Host.Run("AF_PropertyUpdateValue \"\""));
            }
            finally
            {
                // Reset in finally so the selected category and element do not carry into other
                // tests.
                RCAbstract.SelectedCategoryName = null;
                RCAbstract.SelectedElementName = null;
            }
        }

        [Fact]
        public void PropertyUpdateValueTakesThePickedColourOnEnter()
        {
            Walls();
            // Tint has base type Colour; Colour=9,8,7 picks the colour and the final empty input
            // confirms it, so the stored value reads "255_9_8_7".
            string output = Host.Run("AF_PropertyTypeNew BaseType=Colour Tint",
                "AF_PropertyAdd Category=Walls Element=Brick PropertyType=Tint Tint",
                "AF_PropertyUpdateValue Category=Walls Element=Brick Property=Tint Colour=9,8,7 \"\"");

            Assert.Contains("Property value updated.", output);
            Assert.Equal("255_9_8_7", Element("Walls", "Brick").GetProperty("Tint").Value.ToString());
        }
    }
}
