/*
 * Static helpers behind the API context. They turn document lookups into client-owned wrappers,
 * create in-memory data sets, categories and property types, and drop a client's data set table.
 * Kernel AFExceptions become APIExceptions, and APIExceptions pass through unchanged.
 */
using IxlaRia.API.Types;
using IxlaRia.Kernel.Types.IxlaRiaData;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.RhinoCommands;
using System;
using System.Data;

namespace IxlaRia.API
{
    internal class APITransactions
    {
        internal static APIDataSet DataSetGet(Guid clientId, string name)
        {
            try
            {
                // Looks the data set up by name in the active document and wraps it for the given
                // client.
                return new APIDataSet(clientId, IxlaRia.IxlaRiaDoc.GetDataSet(name));
            }
            catch (AFException ex)
            {
                throw new APIException(ex);
            }
        }

        internal static APIDataSet DataSetCreate(Guid clientId, string name, APIDataSetSettings settings)
        {
            try
            {
                // The table is named after the data set and attached after construction, so a new
                // data set starts with an empty table.
                DataTable dataSetDataTable = new DataTable(name);
                APIDataSet dataSet = new APIDataSet(clientId, name, settings);
                dataSet.DataSetDataTable = dataSetDataTable;
                return dataSet;
            }
            catch (APIException)
            {
                throw;
            }
        }

        internal static void DataSetDelete(APIDataSet dataSet)
        {
            try
            {
                // The key joins the name and the client id with an underscore: the name "Rooms"
                // gives "Rooms_" followed by the client's Guid. Data sets with the same name from
                // different clients therefore map to different tables.
                string key = APIManager.NewName(dataSet.ClientId, dataSet.Name);
                AFDataConnection.Instance.DropTable(key);
            }
            catch (AFException ex)
            {
                // Wrapped with the Failed code, keeping the original message and the inner
                // exception.
                throw new APIException(APIExceptionCode.Failed, ex.Message, ex);
            }
        }              

        internal static void CommitToIxlaRia(Guid clientId, string name)
        {
            try
            {

            }
            catch
            {
            }
        }

        internal static APICategory CategoryGet(Guid clientId, string name)
        {
            try
            {
                // Uses the same lookup-and-wrap pattern as DataSetGet, for categories.
                return new APICategory(clientId, IxlaRia.IxlaRiaDoc.GetCategory(name));
            }
            catch (AFException ex)
            {
                throw new APIException(ex);
            }
        }
        internal static APICategory CategoryCreate(Guid clientId, string name, APIColour colour)
        {
            try
            {
                return new APICategory(clientId, name, colour);
            }
            catch (APIException)
            {
                throw;
            }
        }

        internal static APIPropertyType PropertyTypeGet(Guid clientId, string name)
        {
            try
            {
                // If the lookup returns null, the APIPropertyType constructor throws an
                // APIException, which is rethrown.
                return new APIPropertyType(clientId, IxlaRia.IxlaRiaDoc.GetPropertyType(name));
            }
            catch (APIException)
            {
                throw;
            }
        }

        internal static APIPropertyType PropertyTypeCreate(Guid clientId, string name, APIPropertyBaseType baseType)
        {
            try
            {
                // The result is virtual and locked. Its constructor reads the client's colour, so
                // the client must already be registered.
                return new APIPropertyType(clientId, name, baseType);
            }
            catch (APIException)
            {
                throw;
            }
        }
    }
}
