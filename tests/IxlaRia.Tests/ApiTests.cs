/*
 * Tests the public IxlaRiaAPI that other plug-ins and AF_Bake call, with every test starting from
 * Host.NewDocument and working against the host's command line and the kernel document. The
 * helpers Box, Schema and Merge build the shared fixture: a 2x3x4 box, a data set "Boxes" with one
 * record for it, and a merge that adds a record "Box 2". A typical test registers a client, builds
 * API objects in memory, commits them or checks them out, and then compares the API's view with
 * IxlaRia.IxlaRiaDoc. Every test that registers a client unregisters it once its assertions pass.
 * Event handlers and RCIxlaRiaBake.TransArgs are static, so the tests detach or reset them before
 * returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxlaRia.API;
using IxlaRia.API.Events;
using IxlaRia.API.Types;
using IxlaRia.RhinoCommands;
using Xunit;

namespace IxlaRia.Tests
{
    /// <summary>The public API for other plug-ins and AF_Bake.</summary>
    public class ApiTests
    {
        /// <summary>Draws a box and returns its id.</summary>
        private static Guid Box()
        {
            // If the command adds no object, the empty id is returned and later lookups by it
            // fail.
            Guid id = Guid.Empty;
            // The handler overwrites id for every object added while it is attached, so the box,
            // as the only object the command adds, is the value kept.
            EventHandler<Rhino.DocObjects.RhinoObjectEventArgs> added = (s, e) => id = e.TheObject.Id;
            Rhino.RhinoDoc.AddRhinoObject += added;
            // Corners 0,0,0 and 2,3,4 give a 2x3x4 box of volume 24, which is the value the Volume
            // assertions expect.
            Host.Run("Box 0,0,0 2,3,4");
            // The handler is detached straight away, so later commands in the same test cannot
            // overwrite the captured id.
            Rhino.RhinoDoc.AddRhinoObject -= added;
            return id;
        }

        /// <summary>A data set "Boxes" with a String and a Volume attribute and one record for the object.</summary>
        private static APISchema Schema(Guid client, Guid objectId, string dataSetName = "Boxes")
        {
            // Name is a plain String attribute, while Volume is geometric and takes its value from
            // the object's shape.
            APIAttribute name = IxlaRiaAPI.AttributeNew(client, "Name", APIAttributeType.String);
            APIAttribute volume = IxlaRiaAPI.AttributeNew(client, "Volume", APIGeometricAttributeType.Volume);
            // The name is a parameter so CommitSchema can build a second set, "Clash" or
            // "Missing", with the same attributes.
            APIDataSet dataSet = IxlaRiaAPI.DataSetNew(client, dataSetName);
            dataSet.UpdateAttributes(new List<APIAttribute> { name, volume });
            // The Volume value is given as null, yet CommitSchema reads 24 for the box after the
            // commit, so the stored volume comes from the geometry and not from this record.
            dataSet.UpdateRecords(new Dictionary<Guid, APIRecord>
            {
                { objectId, IxlaRiaAPI.RecordNew(objectId, new Dictionary<APIAttribute, object> { { name, "Box 1" }, { volume, null } }) },
            });
            // The schema is returned uncommitted, and each caller chooses Commit(false), or
            // Commit(true) for a bake that can be undone.
            APISchema schema = IxlaRiaAPI.SchemaNew(client);
            schema.DataSetAdd(dataSet);
            return schema;
        }

        /// <summary>Merges a record "Box 2" for the object into "Boxes".</summary>
        private static void Merge(Guid client, Guid objectId, bool invokeHistory)
        {
            // The true argument checks "Boxes" out of the document, so the record below is added
            // to the stored set and not to a new one.
            APIDataSet boxes = IxlaRiaAPI.DataSetGet(client, "Boxes", true);
            APIAttribute name = boxes.GetAttributes().First(a => a.Name == "Name");
            boxes.UpdateRecords(new Dictionary<Guid, APIRecord>
            {
                { objectId, IxlaRiaAPI.RecordNew(objectId, new Dictionary<APIAttribute, object> { { name, "Box 2" } }) },
            }, true);
            // This is a merge schema: CommitSchema shows that its records join the existing set
            // and that the set is unlocked afterwards.
            APISchema merge = IxlaRiaAPI.SchemaNew(client, true);
            merge.DataSetAdd(boxes);
            // With invokeHistory true the merge becomes an undo step, which BakeAsOneUndoStep
            // undoes.
            merge.Commit(invokeHistory);
        }

        [Fact]
        public void RegisterColourUnregister()
        {
            Host.NewDocument();
            // The ARGB arguments are alpha, red, green and blue, and the colour is given at
            // registration.
            Guid client = IxlaRiaAPI.PluginRegister("X1", IxlaRiaAPI.New(255, 1, 2, 3));
            // Registering the same name again returns the first client's id rather than creating a
            // new client.
            Assert.Equal(client, IxlaRiaAPI.PluginRegister("X1", IxlaRiaAPI.New(255, 9, 9, 9)));
            // A second client exists so the event count below shows that one change raises one
            // event, not one per client.
            Guid other = IxlaRiaAPI.PluginRegister("X1 other");
            int added = 0;
            // Only CategoryNew events are counted, and every other event type adds 0.
            APIEvent.APIEventHandler handler = (s, e) => added += e.EventType == APIEventType.CategoryNew ? 1 : 0;
            IxlaRiaAPI.DataEventHandler += handler;
            Host.Run("IxlaRia", "AF_CategoryNew Walls");
            Assert.Equal(1, added); // once, however many clients are registered
            APIEventType renamed = APIEventType.None;
            APIEvent.APIEventHandler onRename = (s, e) => renamed = e.EventType;
            IxlaRiaAPI.DataEventHandler += onRename;
            // A category rename reaches the handler as CategoryUpdate; there is no separate rename
            // event type.
            Host.Run("AF_CategoryRename Category=Walls Timber");
            IxlaRiaAPI.DataEventHandler -= onRename;
            Assert.Equal(APIEventType.CategoryUpdate, renamed);
            Assert.True(IxlaRiaAPI.ClientColourChange(client, IxlaRiaAPI.New(System.Drawing.Color.Red)));
            // The colours are compared by ToArgb because System.Drawing.Color equality also
            // compares the colour's name, so Color.Red and an equal colour built from ARGB values
            // would differ.
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), ((System.Drawing.Color)IxlaRia.IxlaRiaDoc.APIManager.GetIxlaRiaClient(client).Colour).ToArgb());
            Assert.True(IxlaRiaAPI.PluginUnRegister(client));
            Assert.True(IxlaRiaAPI.PluginUnRegister(other));
            // With no registered client left, this new category raises no event, so the count
            // stays 1.
            Host.Run("AF_CategoryNew Floors");
            IxlaRiaAPI.DataEventHandler -= handler;
            Assert.Equal(1, added); // none after the last client left

            // Unregistering an unknown id throws instead of returning false.
            var unknown = Assert.Throws<APIException>(() => IxlaRiaAPI.PluginUnRegister(client));
            Assert.Equal("Client is not registered.", unknown.Message);
            // Any call made with an unregistered client is refused with an exception of code
            // Warning.
            var refused = Assert.Throws<APIException>(() => IxlaRiaAPI.DataSetGetNames(client, true));
            Assert.Equal(APIExceptionCode.Warning, refused.Code);
            Assert.Equal("Client is not registered.", refused.Message);
        }

        [Fact]
        public void EventsOnAndOff()
        {
            Host.NewDocument();
            Guid box = Box();
            Guid client = IxlaRiaAPI.PluginRegister("X2");
            Schema(client, box).Commit(false);
            // The kernel's data set object is read again after each host command, so ListRhinoIds
            // shows which objects the plug-in followed.
            var boxes = IxlaRia.IxlaRiaDoc.GetDataSet("Boxes");

            // the plug-in listens already: Enable changes nothing, a copy is followed once
            IxlaRiaAPI.IxlaRiaEventsEnable();
            // Copying the selected box adds its copy to "Boxes", and Single proves that exactly
            // one new id joined the set.
            Assert.DoesNotContain("Failed", Host.Run("SelId " + box, "Copy", "SelNone"));
            Guid copy = boxes.ListRhinoIds().Single(id => id != box);

            // Disable stops the following until Enable
            IxlaRiaAPI.IxlaRiaEventsDisable();
            // While events are disabled the deletion is not followed, so the deleted box's id
            // stays in the set.
            Host.Run("SelId " + box, "Delete");
            Assert.Contains(box, boxes.ListRhinoIds());
            IxlaRiaAPI.IxlaRiaEventsEnable();
            // After Enable, deleting the copy removes its id from the set again.
            Host.Run("SelId " + copy, "Delete");
            Assert.DoesNotContain(copy, boxes.ListRhinoIds());
            IxlaRiaAPI.PluginUnRegister(client);
        }

        [Fact]
        public void DataSetsFindNewCheckOutRollbackCheckIn()
        {
            Host.NewDocument();
            Guid box = Box();
            Guid client = IxlaRiaAPI.PluginRegister("X3");
            var settings = IxlaRiaAPI.DataSetSettingsNew(client, Rhino.DocObjects.ObjectType.Brep, false, IxlaRiaAPI.New(255, 0, 0, 255));
            APIDataSet draft = IxlaRiaAPI.DataSetNew(client, "Draft", settings);
            // The settings passed in do not set a row height, so 24 is the default.
            Assert.Equal(24, draft.Settings.RowHeight);
            // With true the list includes sets the client has made in memory; with false it lists
            // only the document's sets, so the uncommitted "Draft" appears only in the first.
            Assert.Contains("Draft", IxlaRiaAPI.DataSetGetNames(client, true));
            Assert.DoesNotContain("Draft", IxlaRiaAPI.DataSetGetNames(client, false));
            // Asking for a name that is in neither list throws, and the message names the set.
            var missing = Assert.Throws<APIException>(() => IxlaRiaAPI.DataSetGet(client, "Nope", false));
            Assert.Equal("An IxlaRia DataSet with name 'Nope' could not be found.", missing.Message);

            Schema(client, box).Commit(false);
            // Getting with true checks the set out, which locks the document's set until it is
            // checked in.
            APIDataSet boxes = IxlaRiaAPI.DataSetGet(client, "Boxes", true);
            Assert.True(IxlaRia.IxlaRiaDoc.GetDataSet("Boxes").IsLocked);
            APIRecord record = boxes.GetRecords()[box];
            APIAttribute name = record.Values.Keys.First(k => k.Name == "Name");
            // The change is an action so it can be applied twice: once before Rollback and once
            // before CheckIn.
            Action change = () => boxes.UpdateRecords(new Dictionary<Guid, APIRecord>
            {
                { box, IxlaRiaAPI.RecordNew(box, new Dictionary<APIAttribute, object> { { name, "Changed" } }) },
            });
            change();
            Assert.Equal("Changed", boxes.GetRecords()[box].Values[name]);
            // Rollback returns the records to the values they had at checkout.
            boxes.Rollback();
            Assert.Equal("Box 1", boxes.GetRecords()[box].Values[name]);

            change();
            // After CheckIn the record reads "Box 1" again and the lock is released, so checking
            // in does not keep a change that was never committed.
            IxlaRiaAPI.DataSetCheckIn(boxes);
            Assert.Equal("Box 1", boxes.GetRecords()[box].Values[name]);
            Assert.False(IxlaRia.IxlaRiaDoc.GetDataSet("Boxes").IsLocked);
            IxlaRiaAPI.PluginUnRegister(client);
        }

        [Fact]
        public void SchemaObjectsInMemory()
        {
            Host.NewDocument();
            Guid client = IxlaRiaAPI.PluginRegister("X4");
            // An attribute made from a CLR type maps that type, here double to Double, while a
            // geometric kind always gives the Geometric type.
            APIAttribute price = IxlaRiaAPI.AttributeNew(client, "Price", typeof(double));
            APIAttribute area = IxlaRiaAPI.AttributeNew(client, "Area", APIGeometricAttributeType.Area);
            APIPropertyType text = IxlaRiaAPI.PropertyTypeNew(client, "Text", APIPropertyBaseType.String);
            APIProperty property = IxlaRiaAPI.PropertyNew(client, "P", text, "v");
            APIElement element = IxlaRiaAPI.ElementNew(client, "E", new List<APIProperty> { property }, IxlaRiaAPI.New(255, 1, 1, 1));
            // The record's id matches no document object, which is allowed because nothing here is
            // committed.
            APIRecord record = IxlaRiaAPI.RecordNew(Guid.NewGuid(), new Dictionary<APIAttribute, object> { { price, 1.5 } });
            record.UpdateValues(new Dictionary<APIAttribute, object> { { price, 2.5 } });

            Assert.Equal(APIAttributeType.Double, price.AttributeType);
            Assert.Equal(APIAttributeType.Geometric, area.AttributeType);
            Assert.Equal("v", element.Properties.Values.Single().Value);
            property.ChangeValue("w");
            Assert.Equal("w", property.Value);
            Assert.Equal(2.5, record.Values[price]);
            // None of these objects has reached the document, so the lists of document names are
            // empty.
            Assert.Empty(IxlaRiaAPI.DataSetGetNames(client, false));
            Assert.Empty(IxlaRiaAPI.PropertyTypeGetNames(client, false));

            // a property read from the document changes there too
            Host.Run("IxlaRia", "AF_CategoryNew Walls", "AF_ElementAdd Category=Walls Brick", "AF_PropertyTypeNew BaseType=Double Thickness",
                "AF_PropertyAdd Category=Walls Element=Brick PropertyType=Thickness Thickness");
            APIProperty thickness = IxlaRiaAPI.CategoryGet(client, "Walls", false).GetElements().Single().Properties.Values.Single();
            // ChangeValue on a property read from the document writes through to the kernel's
            // category, as the next two lines show.
            thickness.ChangeValue(0.25);
            Assert.Equal(0.25, thickness.Value);
            Assert.Equal(0.25, IxlaRia.IxlaRiaDoc.GetCategory("Walls").Elements.Values.Single().Properties.Values.Single().Value);
            IxlaRiaAPI.PluginUnRegister(client);
        }

        [Fact]
        public void CategoriesNewGetAndCommit()
        {
            Host.NewDocument();
            Guid client = IxlaRiaAPI.PluginRegister("X5");
            APICategory walls = IxlaRiaAPI.CategoryNew(client, "Walls", IxlaRiaAPI.New(255, 10, 20, 30));
            walls.UpdateElements(new List<APIElement> { IxlaRiaAPI.ElementNew(client, "Brick", new List<APIProperty>(), IxlaRiaAPI.New(255, 1, 1, 1)) });
            Assert.Contains("Walls", IxlaRiaAPI.CategoryGetNames(client, true));
            Assert.DoesNotContain("Walls", IxlaRiaAPI.CategoryGetNames(client, false));

            // The commit copies the category into the document without an undo step, because its
            // argument is false.
            IxlaRiaAPI.CategoryCommit(walls, false);
            Assert.True(IxlaRia.IxlaRiaDoc.ContainsCategory("Walls"));
            // Deleting the client's object after the commit leaves the document's category in
            // place, which the next line checks out again.
            walls.Delete();

            APICategory stored = IxlaRiaAPI.CategoryGet(client, "Walls", true);
            // Brick left out, Stone added: the document keeps exactly the client's elements
            stored.UpdateElements(new List<APIElement> { IxlaRiaAPI.ElementNew(client, "Stone", new List<APIProperty>(), IxlaRiaAPI.New(255, 2, 2, 2)) });
            // The commit replaces the stored element list with the client's list, so Brick is gone
            // and only Stone remains.
            IxlaRiaAPI.CategoryCommit(stored, false);
            Assert.Equal(new[] { "Stone" }, IxlaRia.IxlaRiaDoc.GetCategory("Walls").Elements.Values.Select(e => e.Name));

            // undo of a commit with history gives the category its old elements back
            APICategory again = IxlaRiaAPI.CategoryGet(client, "Walls", true);
            again.UpdateElements(new List<APIElement> { IxlaRiaAPI.ElementNew(client, "Clay", new List<APIProperty>(), IxlaRiaAPI.New(255, 3, 3, 3)) });
            IxlaRiaAPI.CategoryCommit(again, true);
            // The commit passed true, so it made an undo step, and Undo returns the element list
            // to Stone.
            IxlaRia.IxlaRiaDoc.Undo();
            Assert.Equal(new[] { "Stone" }, IxlaRia.IxlaRiaDoc.GetCategory("Walls").Elements.Values.Select(e => e.Name));
            IxlaRiaAPI.PluginUnRegister(client);
        }

        [Fact]
        public void PropertyTypesNewGetAndCommit()
        {
            Host.NewDocument();
            Guid client = IxlaRiaAPI.PluginRegister("X6");
            APIPropertyType weight = IxlaRiaAPI.PropertyTypeNew(client, "Weight", APIPropertyBaseType.String);
            IxlaRiaAPI.PropertyTypeCommit(weight, false);
            // Deleting the committed client object does not remove the type from the document's
            // names.
            weight.Delete();
            Assert.Contains("Weight", IxlaRiaAPI.PropertyTypeGetNames(client, false));

            APIPropertyType stored = IxlaRiaAPI.PropertyTypeGet(client, "Weight", true);
            stored.UpdateBaseType(APIPropertyBaseType.Double);
            IxlaRiaAPI.PropertyTypeCommit(stored, false);
            // The stored base type is now Double, and this is the value the undo further down must
            // bring back.
            Assert.Equal(APIPropertyBaseType.Double, IxlaRiaAPI.PropertyTypeGet(client, "Weight", false).BaseType);

            // undo of a commit with history gives the type its old base type back
            APIPropertyType again = IxlaRiaAPI.PropertyTypeGet(client, "Weight", true);
            again.UpdateBaseType(APIPropertyBaseType.Integer);
            IxlaRiaAPI.PropertyTypeCommit(again, true);
            IxlaRia.IxlaRiaDoc.Undo();
            Assert.Equal(APIPropertyBaseType.Double, IxlaRiaAPI.PropertyTypeGet(client, "Weight", false).BaseType);
            IxlaRiaAPI.PluginUnRegister(client);
        }

        [Fact]
        public void CommitSchema()
        {
            Host.NewDocument();
            Guid box = Box();
            Guid client = IxlaRiaAPI.PluginRegister("X7");
            Schema(client, box).Commit(false);
            APIDataSet boxes = IxlaRiaAPI.DataSetGet(client, "Boxes", false);
            // The box's Volume is 24 within 6 decimal places, although the record was created with
            // null.
            Assert.Equal(24.0, Convert.ToDouble(boxes.GetRecords()[box].Values.First(v => v.Key.Name == "Volume").Value), 6);

            // a property type whose name is taken by another one stops the load with an error,
            // and the schema's property type made before it is taken back
            APISchema clash = Schema(client, box, "Clash");
            // "Kind" is committed on its own first, so the schema's own "Kind" clashes with it.
            IxlaRiaAPI.PropertyTypeCommit(IxlaRiaAPI.PropertyTypeNew(client, "Kind", APIPropertyBaseType.String), false);
            // "Fresh" is added before the clashing type, so its absence after the failure shows
            // that work done earlier in the commit is taken back.
            clash.PropertyTypesAdd(IxlaRiaAPI.PropertyTypeNew(client, "Fresh", APIPropertyBaseType.String));
            clash.PropertyTypesAdd(IxlaRiaAPI.PropertyTypeNew(client, "Kind", APIPropertyBaseType.String));
            Assert.Contains("'Kind' already exist", Assert.Throws<APIException>(() => clash.Commit(false)).Message);
            // The failed commit also leaves no "Clash" data set.
            Assert.False(IxlaRia.IxlaRiaDoc.ContainsDataSet("Clash"));
            Assert.False(IxlaRia.IxlaRiaDoc.ContainsPropertyType("Fresh"));

            // A record for an id with no document object makes the whole commit fail with a "could
            // not be added" message.
            var missing = Assert.Throws<APIException>(() => Schema(client, Guid.NewGuid(), "Missing").Commit(false));
            Assert.Contains("could not be added", missing.Message);

            // a merge adds its records and leaves the set unlocked
            Guid second = Box();
            Merge(client, second, false);
            Assert.Contains(second, IxlaRia.IxlaRiaDoc.GetDataSet("Boxes").ListRhinoIds());
            Assert.False(IxlaRia.IxlaRiaDoc.GetDataSet("Boxes").IsLocked);

            // a Category attribute stores the cell form of the command line's categorize
            APICategory parts = IxlaRiaAPI.CategoryNew(client, "Parts", IxlaRiaAPI.New(255, 1, 2, 3));
            APIElement wall = IxlaRiaAPI.ElementNew(client, "Wall", new List<APIProperty>(), IxlaRiaAPI.New(255, 4, 5, 6));
            parts.UpdateElements(new List<APIElement> { wall });
            // An attribute built from a category stores one of its elements per record.
            APIAttribute part = IxlaRiaAPI.AttributeNew(client, "Part", parts);
            APIDataSet walls = IxlaRiaAPI.DataSetNew(client, "Walls");
            walls.UpdateAttributes(new List<APIAttribute> { part });
            // The record's value is the element object itself, not its name.
            walls.UpdateRecords(new Dictionary<Guid, APIRecord> { { box, IxlaRiaAPI.RecordNew(box, new Dictionary<APIAttribute, object> { { part, wall } }) } });
            APISchema categorized = IxlaRiaAPI.SchemaNew(client);
            categorized.CategoryAdd(parts);
            categorized.DataSetAdd(walls);
            categorized.Commit(false);
            var category = IxlaRia.IxlaRiaDoc.GetCategory("Parts");
            // The stored cell is the category id, the element id and the element name joined by
            // underscores, the same form that AttributeTests sees ending in "_Oak".
            Assert.Equal($"{category.Id}_{category.Elements.Values.Single().Id}_Wall", IxlaRiaAPI.QueryExecute(client, "SELECT [Part] FROM [Walls]").Rows[0][0]);
            IxlaRiaAPI.PluginUnRegister(client);
        }

        [Fact]
        public void PanelSelectionNeedsThePanel()
        {
            Host.NewDocument();
            Guid client = IxlaRiaAPI.PluginRegister("X8");
            // no panel is open on this host: both look for the open panel and find none
            Assert.Throws<NullReferenceException>(() => IxlaRiaAPI.DataSetTrySelectTabItem(client, "Boxes"));
            Assert.Throws<NullReferenceException>(() => IxlaRiaAPI.CategoryTrySelect(client, "Walls"));
            IxlaRiaAPI.PluginUnRegister(client);
        }

        [Fact]
        public void QueryExecute()
        {
            Host.NewDocument();
            Guid box = Box();
            Guid client = IxlaRiaAPI.PluginRegister("X9");
            Schema(client, box).Commit(false);
            // The query names columns and the data set in square brackets, and each attribute
            // becomes a column of the returned table.
            var table = IxlaRiaAPI.QueryExecute(client, "SELECT [Name], [Volume] FROM [Boxes]");
            Assert.Equal("Box 1", table.Rows[0]["Name"]);
            Assert.Equal(24.0, Convert.ToDouble(table.Rows[0]["Volume"]), 6);
            IxlaRiaAPI.PluginUnRegister(client);
        }

        [Fact]
        public void FindRhinoObjectsAndGroups()
        {
            Host.NewDocument();
            Guid box = Box();
            Assert.True(IxlaRiaAPI.TryGetRhinoObject(box, out var rhinoObject));
            Assert.Equal(box, rhinoObject.Id);
            // Lookups of unknown ids or group names return false instead of throwing.
            Assert.False(IxlaRiaAPI.TryGetRhinoObject(Guid.NewGuid(), out _));
            Assert.False(IxlaRiaAPI.TryGetGroup("None", out _));
            Assert.False(IxlaRiaAPI.TryGetGroup(Guid.NewGuid(), out _));
        }

        [Fact]
        public void BakeAsOneUndoStep()
        {
            Host.NewDocument();
            Guid box = Box();
            Guid client = IxlaRiaAPI.PluginRegister("H1");
            APISchema schema = Schema(client, box);
            schema.PropertyTypesAdd(IxlaRiaAPI.PropertyTypeNew(client, "Kind", APIPropertyBaseType.String));
            schema.CategoryAdd(IxlaRiaAPI.CategoryNew(client, "Parts", IxlaRiaAPI.New(255, 1, 2, 3)));
            // Commit(true) runs the bake command, and Printed captures what it writes, which
            // includes "IxlaRia Bake".
            string output = Host.Printed(() => schema.Commit(true));
            Assert.Contains("IxlaRia Bake", output);
            Assert.True(IxlaRia.IxlaRiaDoc.ContainsDataSet("Boxes"));

            // Undo takes back what the bake made, Redo bakes it again
            Host.Run("Undo");
            // One Undo removes the data set, the category and the property type together, so the
            // bake was a single undo step.
            Assert.False(IxlaRia.IxlaRiaDoc.ContainsDataSet("Boxes"));
            Assert.False(IxlaRia.IxlaRiaDoc.ContainsCategory("Parts"));
            Assert.False(IxlaRia.IxlaRiaDoc.ContainsPropertyType("Kind"));
            Assert.True(IxlaRiaAPI.TryGetRhinoObject(box, out var boxObject));
            // The box itself survives, but the AFRecord user data that the plug-in keeps on it
            // lists no data sets anymore.
            Assert.Empty(((Kernel.Types.Records.AFRecord)boxObject.Attributes.UserData.Find(typeof(Kernel.Types.Records.AFRecord))).DataSets);
            Host.Run("Redo");
            // Redo restores the data set with its record, and the category and property type with
            // it.
            Assert.Equal("Box 1", IxlaRiaAPI.QueryExecute(client, "SELECT [Name] FROM [Boxes]").Rows[0][0]);
            Assert.True(IxlaRia.IxlaRiaDoc.ContainsCategory("Parts") && IxlaRia.IxlaRiaDoc.ContainsPropertyType("Kind"));

            // Undo of a merge takes back only the records it added
            Merge(client, Box(), true);
            Host.Run("Undo");
            // After that Undo only the first box remains in "Boxes", and the query returns one
            // row.
            Assert.Equal(new[] { box }, IxlaRia.IxlaRiaDoc.GetDataSet("Boxes").ListRhinoIds());
            Assert.Equal(1, IxlaRiaAPI.QueryExecute(client, "SELECT * FROM [Boxes]").Rows.Count);
            IxlaRiaAPI.PluginUnRegister(client);

            // AF_Bake takes its work from the static TransArgs; with it null, running the command
            // only prints a notice.
            RCIxlaRiaBake.TransArgs = null;
            Assert.Contains("No transaction arguments have be set. This Backe operation was pointless.", Host.Run("AF_Bake"));
        }

        [Fact]
        public void UndoOfABakeThatReplacedADataSetBringsItBack()
        {
            Host.NewDocument();
            // Three boxes are drawn in the same place: b1 and b2 for the first bake and l1 for the
            // second.
            Guid b1 = Box(), b2 = Box(), l1 = Box();
            Guid client = IxlaRiaAPI.PluginRegister("H1 replace");
            // Bake builds "Baked" from a map of records, takes the attributes from the first
            // record's keys, and commits with history, so each call is one undo step.
            void Bake(Dictionary<Guid, Dictionary<APIAttribute, object>> records)
            {
                APIDataSet baked = IxlaRiaAPI.DataSetNew(client, "Baked");
                baked.UpdateAttributes(records.Values.First().Keys.ToList());
                baked.UpdateRecords(records.ToDictionary(r => r.Key, r => IxlaRiaAPI.RecordNew(r.Key, r.Value)));
                APISchema schema = IxlaRiaAPI.SchemaNew(client);
                schema.DataSetAdd(baked);
                schema.Commit(true);
            }
            APIAttribute name = IxlaRiaAPI.AttributeNew(client, "Name", APIAttributeType.String), price = IxlaRiaAPI.AttributeNew(client, "Price", APIAttributeType.Double);
            Bake(new Dictionary<Guid, Dictionary<APIAttribute, object>> { { b1, new Dictionary<APIAttribute, object> { { name, "B1" }, { price, 1.5 } } }, { b2, new Dictionary<APIAttribute, object> { { name, "B2" }, { price, 2.5 } } } });
            // The second bake uses the same name with another attribute and a single record, so it
            // replaces the first set entirely.
            Bake(new Dictionary<Guid, Dictionary<APIAttribute, object>> { { l1, new Dictionary<APIAttribute, object> { { IxlaRiaAPI.AttributeNew(client, "Label", APIAttributeType.String), "L1" } } } });
            // Rows skips each row's first column, the ID, then joins the values with commas and
            // the rows with semicolons, so the first bake reads "B1,1.5;B2,2.5".
            string Rows() => string.Join(";", IxlaRiaAPI.QueryExecute(client, "SELECT * FROM [Baked]").Rows.Cast<System.Data.DataRow>().Select(r => string.Join(",", r.ItemArray.Skip(1))));

            // Each Undo and Redo is followed by saving to a new temporary file, so the restored
            // set must also save without a warning.
            string save = "Save " + System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".3dm");
            Kernel.Events.AFTransactionEventArgs undo = null;
            // Only undo events are kept, and the last one seen is the one checked below.
            Kernel.Events.AFEvent.DataEventHandler handler = (s, e) => undo = e.IsUndo ? e : undo;
            // The handler is detached in finally, so a failing assertion does not leave it
            // attached to the shared context.
            IxlaRia.IxlaRiaDoc.RhinoAppState.Context.IxlaRiaDataEvent += handler;
            try { Assert.DoesNotContain("Warning", Host.Run("Undo", save)); }
            finally { IxlaRia.IxlaRiaDoc.RhinoAppState.Context.IxlaRiaDataEvent -= handler; }
            Assert.Equal("B1,1.5;B2,2.5", Rows());
            // the panel lists again the set that Undo brought back
            Assert.Contains(IxlaRia.IxlaRiaDoc.GetDataSet("Baked").Id, undo.DataSetsToUpdate.Select(d => d.Id));
            // The ids are ordered by their position in the expected array, so the check does not
            // depend on the set's own order.
            Assert.Equal(new[] { b1, b2 }, IxlaRia.IxlaRiaDoc.GetDataSet("Baked").ListRhinoIds().OrderBy(id => Array.IndexOf(new[] { b1, b2 }, id)));
            Assert.DoesNotContain("Warning", Host.Run("Redo", save));
            // Redo brings back the second bake, leaving only the L1 row.
            Assert.Equal("L1", Rows());
            IxlaRiaAPI.PluginUnRegister(client);
        }
    }
}
