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
    /// <summary>The public API for other plug-ins (JOBS.md X1–X10) and AF_Bake (H1).</summary>
    public class ApiTests
    {
        /// <summary>Draws a box and returns its id.</summary>
        private static Guid Box()
        {
            Guid id = Guid.Empty;
            EventHandler<Rhino.DocObjects.RhinoObjectEventArgs> added = (s, e) => id = e.TheObject.Id;
            Rhino.RhinoDoc.AddRhinoObject += added;
            Host.Run("Box 0,0,0 2,3,4");
            Rhino.RhinoDoc.AddRhinoObject -= added;
            return id;
        }

        /// <summary>What the action printed.</summary>
        private static string Printed(Action action)
        {
            var output = new System.IO.StringWriter();
            var old = Console.Out;
            Console.SetOut(output);
            try { action(); } finally { Console.SetOut(old); }
            return output.ToString();
        }

        /// <summary>A data set "Boxes" with a String and a Volume attribute and one record for the object.</summary>
        private static APISchema Schema(Guid client, Guid objectId, string dataSetName = "Boxes")
        {
            APIAttribute name = IxlaRiaAPI.AttributeNew(client, "Name", APIAttributeType.String);
            APIAttribute volume = IxlaRiaAPI.AttributeNew(client, "Volume", APIGeometricAttributeType.Volume);
            APIDataSet dataSet = IxlaRiaAPI.DataSetNew(client, dataSetName);
            dataSet.UpdateAttributes(new List<APIAttribute> { name, volume });
            dataSet.UpdateRecords(new Dictionary<Guid, APIRecord>
            {
                { objectId, IxlaRiaAPI.RecordNew(objectId, new Dictionary<APIAttribute, object> { { name, "Box 1" }, { volume, null } }) },
            });
            APISchema schema = IxlaRiaAPI.SchemaNew(client);
            schema.DataSetAdd(dataSet);
            return schema;
        }

        [Fact]
        public void X1_RegisterColourUnregister()
        {
            Host.NewDocument();
            Guid client = IxlaRiaAPI.PluginRegister("X1", IxlaRiaAPI.New(255, 1, 2, 3));
            Assert.Equal(client, IxlaRiaAPI.PluginRegister("X1", IxlaRiaAPI.New(255, 9, 9, 9)));
            Assert.True(IxlaRiaAPI.ClientColourChange(client, IxlaRiaAPI.New(System.Drawing.Color.Red)));
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), ((System.Drawing.Color)IxlaRia.IxlaRiaDoc.APIManager.GetIxlaRiaClient(client).Colour).ToArgb());
            Assert.True(IxlaRiaAPI.PluginUnRegister(client));

            var unknown = Assert.Throws<APIException>(() => IxlaRiaAPI.PluginUnRegister(client));
            Assert.Equal("Client is not registered.", unknown.Message);
            var refused = Assert.Throws<APIException>(() => IxlaRiaAPI.DataSetGetNames(client, true));
            Assert.Equal(APIExceptionCode.Warning, refused.Code);
            Assert.Equal("Client is not registered.", refused.Message);
        }

        [Fact]
        public void X2_EventsOnAndOff()
        {
            Host.NewDocument();
            Guid box = Box();
            Guid client = IxlaRiaAPI.PluginRegister("X2");
            var events = new List<APIEventType>();
            APIEvent.APIEventHandler handler = (s, e) => events.Add(e.EventType);
            IxlaRiaAPI.DataEventHandler += handler;
            var state = IxlaRia.IxlaRiaDoc.RhinoAppState.GetState();
            try
            {
                IxlaRiaAPI.IxlaRiaEventsDisable();
                Assert.Equal(Kernel.Events.AFEventState.SUSPEND, IxlaRia.IxlaRiaDoc.RhinoAppState.GetState());
                IxlaRiaAPI.IxlaRiaEventsEnable();
                Assert.Equal(Kernel.Events.AFEventState.LISTEN, IxlaRia.IxlaRiaDoc.RhinoAppState.GetState());

                Schema(client, box).Commit(false);
                Assert.Contains(APIEventType.SchemaLoad, events);
            }
            finally
            {
                IxlaRiaAPI.DataEventHandler -= handler;
                // back to the state found; a second Enable would subscribe the host events twice
                if (IxlaRia.IxlaRiaDoc.RhinoAppState.GetState() != state) IxlaRia.IxlaRiaDoc.RhinoAppState.SetState(state);
                IxlaRiaAPI.PluginUnRegister(client);
            }
        }

        [Fact]
        public void X3_DataSetsFindNewCheckOutRollbackCheckIn()
        {
            Host.NewDocument();
            Guid box = Box();
            Guid client = IxlaRiaAPI.PluginRegister("X3");
            var settings = IxlaRiaAPI.DataSetSettingsNew(client, Rhino.DocObjects.ObjectType.Brep, false, IxlaRiaAPI.New(255, 0, 0, 255));
            APIDataSet draft = IxlaRiaAPI.DataSetNew(client, "Draft", settings);
            Assert.Equal(24, draft.Settings.RowHeight);
            Assert.Contains("Draft", IxlaRiaAPI.DataSetGetNames(client, true));
            Assert.DoesNotContain("Draft", IxlaRiaAPI.DataSetGetNames(client, false));
            var missing = Assert.Throws<APIException>(() => IxlaRiaAPI.DataSetGet(client, "Nope", false));
            Assert.Equal("An IxlaRia DataSet with name 'Nope' could not be found.", missing.Message);

            Schema(client, box).Commit(false);
            APIDataSet boxes = IxlaRiaAPI.DataSetGet(client, "Boxes", true);
            Assert.True(IxlaRia.IxlaRiaDoc.GetDataSet("Boxes").IsLocked);
            APIRecord record = boxes.GetRecords()[box];
            APIAttribute name = record.Values.Keys.First(k => k.Name == "Name");
            boxes.UpdateRecords(new Dictionary<Guid, APIRecord>
            {
                { box, IxlaRiaAPI.RecordNew(box, new Dictionary<APIAttribute, object> { { name, "Changed" } }) },
            });
            Assert.Equal("Changed", boxes.GetRecords()[box].Values[name]);
            boxes.Rollback();
            Assert.Same(record, boxes.GetRecords()[box]);

            IxlaRiaAPI.DataSetCheckIn(boxes);
            Assert.False(IxlaRia.IxlaRiaDoc.GetDataSet("Boxes").IsLocked);
            IxlaRiaAPI.PluginUnRegister(client);
        }

        [Fact]
        public void X4_SchemaObjectsInMemory()
        {
            Host.NewDocument();
            Guid client = IxlaRiaAPI.PluginRegister("X4");
            APIAttribute price = IxlaRiaAPI.AttributeNew(client, "Price", typeof(double));
            APIAttribute area = IxlaRiaAPI.AttributeNew(client, "Area", APIGeometricAttributeType.Area);
            APIPropertyType text = IxlaRiaAPI.PropertyTypeNew(client, "Text", APIPropertyBaseType.String);
            APIElement element = IxlaRiaAPI.ElementNew(client, "E", new List<APIProperty> { IxlaRiaAPI.PropertyNew(client, "P", text, "v") }, IxlaRiaAPI.New(255, 1, 1, 1));
            APIRecord record = IxlaRiaAPI.RecordNew(Guid.NewGuid(), new Dictionary<APIAttribute, object> { { price, 1.5 } });
            record.UpdateValues(new Dictionary<APIAttribute, object> { { price, 2.5 } });

            Assert.Equal(APIAttributeType.Double, price.AttributeType);
            Assert.Equal(APIAttributeType.Geometric, area.AttributeType);
            Assert.Equal("v", element.Properties.Values.Single().Value);
            Assert.Equal(2.5, record.Values[price]);
            Assert.Empty(IxlaRiaAPI.DataSetGetNames(client, false));
            Assert.Empty(IxlaRiaAPI.PropertyTypeGetNames(client, false));
            IxlaRiaAPI.PluginUnRegister(client);
        }

        [Fact]
        public void X5_Categories()
        {
            Host.NewDocument();
            Guid client = IxlaRiaAPI.PluginRegister("X5");
            APICategory walls = IxlaRiaAPI.CategoryNew(client, "Walls", IxlaRiaAPI.New(255, 10, 20, 30));
            walls.UpdateElements(new List<APIElement> { IxlaRiaAPI.ElementNew(client, "Brick", new List<APIProperty>(), IxlaRiaAPI.New(255, 1, 1, 1)) });
            Assert.Contains("Walls", IxlaRiaAPI.CategoryGetNames(client, true));
            Assert.DoesNotContain("Walls", IxlaRiaAPI.CategoryGetNames(client, false));

            IxlaRiaAPI.CategoryCommit(walls, false);
            Assert.True(IxlaRia.IxlaRiaDoc.ContainsCategory("Walls"));
            walls.Delete();

            APICategory stored = IxlaRiaAPI.CategoryGet(client, "Walls", true);
            stored.UpdateElements(stored.GetElements().Concat(new[] { IxlaRiaAPI.ElementNew(client, "Stone", new List<APIProperty>(), IxlaRiaAPI.New(255, 2, 2, 2)) }).ToList());
            IxlaRiaAPI.CategoryCommit(stored, false);
            Assert.Equal(new[] { "Brick", "Stone" }, IxlaRia.IxlaRiaDoc.GetCategory("Walls").Elements.Values.Select(e => e.Name).OrderBy(n => n));
            IxlaRiaAPI.PluginUnRegister(client);
        }

        [Fact]
        public void X6_PropertyTypes()
        {
            Host.NewDocument();
            Guid client = IxlaRiaAPI.PluginRegister("X6");
            APIPropertyType weight = IxlaRiaAPI.PropertyTypeNew(client, "Weight", APIPropertyBaseType.String);
            IxlaRiaAPI.PropertyTypeCommit(weight, false);
            weight.Delete();
            Assert.Contains("Weight", IxlaRiaAPI.PropertyTypeGetNames(client, false));

            APIPropertyType stored = IxlaRiaAPI.PropertyTypeGet(client, "Weight", true);
            stored.UpdateBaseType(APIPropertyBaseType.Double);
            IxlaRiaAPI.PropertyTypeCommit(stored, false);
            Assert.Equal(APIPropertyBaseType.Double, IxlaRiaAPI.PropertyTypeGet(client, "Weight", false).BaseType);
            IxlaRiaAPI.PluginUnRegister(client);
        }

        [Fact]
        public void X7_CommitSchema()
        {
            Host.NewDocument();
            Guid box = Box();
            Guid client = IxlaRiaAPI.PluginRegister("X7");
            Schema(client, box).Commit(false);
            APIDataSet boxes = IxlaRiaAPI.DataSetGet(client, "Boxes", false);
            Assert.Equal(24.0, Convert.ToDouble(boxes.GetRecords()[box].Values.First(v => v.Key.Name == "Volume").Value), 6);

            // a property type whose name is taken by another one stops the load
            APISchema clash = Schema(client, box, "Clash");
            IxlaRiaAPI.PropertyTypeCommit(IxlaRiaAPI.PropertyTypeNew(client, "Kind", APIPropertyBaseType.String), false);
            clash.PropertyTypesAdd(IxlaRiaAPI.PropertyTypeNew(client, "Kind", APIPropertyBaseType.String));
            clash.Commit(false);
            Assert.False(IxlaRia.IxlaRiaDoc.ContainsDataSet("Clash"));

            var missing = Assert.Throws<APIException>(() => Schema(client, Guid.NewGuid(), "Missing").Commit(false));
            Assert.Contains("could not be added", missing.Message);
            IxlaRiaAPI.PluginUnRegister(client);
        }

        [Fact]
        public void X8_PanelSelectionNeedsThePanel()
        {
            Host.NewDocument();
            Guid client = IxlaRiaAPI.PluginRegister("X8");
            // no panel is open on this host: the tab lookup finds none
            Assert.Throws<NullReferenceException>(() => IxlaRiaAPI.DataSetTrySelectTabItem(client, "Boxes"));
            IxlaRiaAPI.PluginUnRegister(client);
        }

        [Fact]
        public void X9_QueryExecute()
        {
            Host.NewDocument();
            Guid box = Box();
            Guid client = IxlaRiaAPI.PluginRegister("X9");
            Schema(client, box).Commit(false);
            var table = IxlaRiaAPI.QueryExecute(client, "SELECT [Name], [Volume] FROM [Boxes]");
            Assert.Equal("Box 1", table.Rows[0]["Name"]);
            Assert.Equal(24.0, Convert.ToDouble(table.Rows[0]["Volume"]), 6);
            IxlaRiaAPI.PluginUnRegister(client);
        }

        [Fact]
        public void X10_FindRhinoObjectsAndGroups()
        {
            Host.NewDocument();
            Guid box = Box();
            Assert.True(IxlaRiaAPI.TryGetRhinoObject(box, out var rhinoObject));
            Assert.Equal(box, rhinoObject.Id);
            Assert.False(IxlaRiaAPI.TryGetRhinoObject(Guid.NewGuid(), out _));
            Assert.False(IxlaRiaAPI.TryGetGroup("None", out _));
            Assert.False(IxlaRiaAPI.TryGetGroup(Guid.NewGuid(), out _));
        }

        [Fact]
        public void H1_BakeAsOneUndoStep()
        {
            Host.NewDocument();
            Guid box = Box();
            Guid client = IxlaRiaAPI.PluginRegister("H1");
            string output = Printed(() => Schema(client, box).Commit(true));
            Assert.Contains("IxlaRia Bake", output);
            Assert.True(IxlaRia.IxlaRiaDoc.ContainsDataSet("Boxes"));
            IxlaRiaAPI.PluginUnRegister(client);

            RCIxlaRiaBake.TransArgs = null;
            Assert.Contains("No transaction arguments have be set. This Backe operation was pointless.", Host.Run("AF_Bake"));
        }
    }
}
