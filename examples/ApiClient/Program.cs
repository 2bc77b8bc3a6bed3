// The example for the public API (IxlaRia.API.IxlaRiaAPI): a console program that starts the host
// stand-in's engine with the plug-in loaded, as stubs/Rhino does, makes a box, and then calls the API
// as another plug-in in the same host would, printing what it reads back.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IxlaRia.API;
using IxlaRia.API.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Runtime;

namespace ApiClient
{
    internal static class Program
    {
        private static int Main()
        {
            HostEngine.LoadPlugIn(typeof(global::IxlaRia.IxlaRiaPlugin).Assembly);
            HostEngine.SetInput(new System.IO.StringReader(string.Empty));

            // A box in the document, as a user would draw it.
            Guid boxId = Guid.Empty;
            RhinoDoc.AddRhinoObject += (s, e) => boxId = e.TheObject.Id;
            RhinoApp.RunScript("Box 0,0,0 2,3,4", false);
            Console.WriteLine($"Box {boxId}");

            Guid client = IxlaRiaAPI.PluginRegister("ApiClient", IxlaRiaAPI.New(255, 200, 60, 20));
            IxlaRiaAPI.DataEventHandler += (s, e) => Console.WriteLine($"Event {e.EventType} {e.Name}");
            IxlaRiaAPI.IxlaRiaEventsEnable();

            // A property type, a category with one element, and a data set with one record for the box.
            APIPropertyType material = IxlaRiaAPI.PropertyTypeNew(client, "Material", APIPropertyBaseType.String);
            APIProperty concrete = IxlaRiaAPI.PropertyNew(client, "Material", material, "Concrete");
            APIElement wall = IxlaRiaAPI.ElementNew(client, "Wall", new List<APIProperty> { concrete }, IxlaRiaAPI.New(255, 120, 120, 120));
            APICategory parts = IxlaRiaAPI.CategoryNew(client, "Parts", IxlaRiaAPI.New(255, 0, 128, 255));
            parts.UpdateElements(new List<APIElement> { wall });

            APIAttribute name = IxlaRiaAPI.AttributeNew(client, "Name", APIAttributeType.String);
            APIAttribute price = IxlaRiaAPI.AttributeNew(client, "Price", APIAttributeType.Double);
            APIAttribute part = IxlaRiaAPI.AttributeNew(client, "Part", parts);
            APIAttribute volume = IxlaRiaAPI.AttributeNew(client, "Volume", APIGeometricAttributeType.Volume);
            APIDataSet boxes = IxlaRiaAPI.DataSetNew(client, "Boxes");
            boxes.UpdateAttributes(new List<APIAttribute> { name, price, part, volume });
            APIRecord record = IxlaRiaAPI.RecordNew(boxId, new Dictionary<APIAttribute, object>
            {
                { name, "Box 1" }, { price, 12.5 }, { part, wall }, { volume, null },
            });
            boxes.UpdateRecords(new Dictionary<Guid, APIRecord> { { boxId, record } });

            APISchema schema = IxlaRiaAPI.SchemaNew(client);
            schema.PropertyTypesAdd(material);
            schema.CategoryAdd(parts);
            schema.DataSetAdd(boxes);
            schema.Commit(invokeHistory: true);

            // Read back what was committed.
            Console.WriteLine("Data sets: " + string.Join(", ", IxlaRiaAPI.DataSetGetNames(client, false)));
            APIDataSet read = IxlaRiaAPI.DataSetGet(client, "Boxes", false);
            Print(read);
            APICategory category = IxlaRiaAPI.CategoryGet(client, "Parts", false);
            Console.WriteLine($"Category {category.Name}: " + string.Join(", ", category.GetElementNames()));
            APIPropertyType propertyType = IxlaRiaAPI.PropertyTypeGet(client, "Material", false);
            Console.WriteLine($"Property type {propertyType.Name}: {propertyType.BaseType}");
            Print(IxlaRiaAPI.QueryExecute(client, "SELECT * FROM Boxes"));

            // Check the data set out, change the record's name and check it in: check-in rolls the
            // records back to the values of the check-out.
            IxlaRiaAPI.DataSetCheckOut(read);
            APIRecord changed = read.GetRecords()[boxId];
            var values = changed.Values.ToDictionary(v => v.Key, v => v.Value);
            values[values.Keys.First(k => k.Name == "Name")] = "Box 1 (changed)";
            changed.UpdateValues(values);
            read.UpdateRecords(new Dictionary<Guid, APIRecord> { { boxId, changed } });
            IxlaRiaAPI.DataSetCheckIn(read);
            Console.WriteLine("After check-in:");
            Print(IxlaRiaAPI.DataSetGet(client, "Boxes", false));

            IxlaRiaAPI.PluginUnRegister(client);
            try
            {
                IxlaRiaAPI.DataSetGetNames(client, false);
            }
            catch (APIException ex)
            {
                Console.WriteLine($"After unregistering: {ex.Code}: {ex.Message}");
            }
            return 0;
        }

        private static void Print(APIDataSet dataSet)
        {
            Console.WriteLine($"Data set {dataSet.Name}: " + string.Join(", ", dataSet.GetAttributes().Select(a => $"{a.Name} ({a.AttributeType})")));
            foreach (APIRecord r in dataSet.GetRecords().Values)
            {
                Console.WriteLine($"  Record {r.ComponentId}: " + string.Join(", ", r.Values.Select(v => $"{v.Key.Name}={(v.Value as APIElement)?.Name ?? v.Value}")));
            }
        }

        private static void Print(DataTable table)
        {
            Console.WriteLine("Query: " + string.Join(" | ", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
            foreach (DataRow row in table.Rows)
            {
                Console.WriteLine("  " + string.Join(" | ", row.ItemArray));
            }
        }
    }
}
