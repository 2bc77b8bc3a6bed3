using IxlaRia.API;
using IxlaRia.API.Types;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.IxlaRiaData;
using IxlaRia.Kernel.Types.IxlaRiaObjects;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.Records;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace IxlaRia.Kernel.Transactions {
	internal class LoadAPISchema : AbstractAFTransaction {
		internal LoadAPISchema(AFDataSetMap AFDataSetMap, AFTransactionEventArgs CmdArgs, RhinoDoc doc)
			: base(AFDataSetMap, CmdArgs, doc) { }

		// what the last Execute made, which UnExecute takes back: the property types, categories and
		// data sets it created, each object it added to a data set, with its record, and each data
		// set it replaced, with its rows
		private List<AFPropertyType> newPropertyTypes;
		private List<AFCategory> newCategories;
		private List<AFDataSet> createdDataSets;
		private List<Tuple<AFDataSet, ModelComponent, AFRecord>> addedObjects;
		private List<Tuple<AFDataSet, System.Data.DataTable>> replacedDataSets;

		internal override AFTransactionEventArgs Execute() {
			TransArgs.Schema = new AFSchema(TransArgs.APISchema.PropertyTypes.Select(item => item.Value.Name).ToList(),
				TransArgs.APISchema.Categories.Select(item => item.Value.Name).ToList(),
				TransArgs.APISchema.DataSets.Select(item => item.Value.Name).ToList());

			// check the merge bool value and verify that the update of dataSets will be possible
			bool dataSetFailed = false;
			string failure = null;

			#region create Propertytypes and Categories or verify that they exist
			// check and create imported propertyTypes
			newPropertyTypes = new List<AFPropertyType>();
			var updatePropertyTypes = new List<AFPropertyType>();
			// there is no categoryId i.e. the propertyType is not part of a category
			foreach (var item in TransArgs.APISchema.PropertyTypes) {
				// if there is a propertyType mismatch break the for loop
				if (!CheckPropertyType(item.Value, ref newPropertyTypes, ref updatePropertyTypes, Guid.Empty)) {
					dataSetFailed = true;
					failure = IxlaRia.GetTranslationString(AF_Lang_Exception.PropertyTypeNameAlreadyExist, item.Value.Name);
					break;
				}
			}

			// check and create imported categories
			newCategories = new List<AFCategory>();
			var updateCategories = new List<AFCategory>();

			if (!dataSetFailed) {
				foreach (var item in TransArgs.APISchema.Categories) {
					// if there is a Categories mismatch break the for loop
					if (!CheckCategory(item.Value, ref newCategories, ref updateCategories, Guid.Empty)) {
						dataSetFailed = true;
						failure = IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryNameAlreadyExist, item.Value.Name);
						break;
					}
				}
			}
			#endregion

			// a mismatch takes back what the checks created and fails the load
			if (dataSetFailed) {
				newCategories.ForEach(c => IxlaRia.IxlaRiaDoc.DeleteCategory(c.Id));
				newPropertyTypes.ForEach(p => IxlaRia.IxlaRiaDoc.DeletePropertyType(p.Id));
				throw new AFException(AFExceptionCode.Failed, failure);
			}

			// a list for all new DataSets
			var newDataSets = new List<AFDataSet>();
			// a list for all new virtual DataSets
			var newVirtualDataSets = new List<AFDataSet>();
			createdDataSets = new List<AFDataSet>();
			addedObjects = new List<Tuple<AFDataSet, ModelComponent, AFRecord>>();
			replacedDataSets = new List<Tuple<AFDataSet, System.Data.DataTable>>();

			if (!dataSetFailed) {
				// a list for all new data rows for the DataSets(Tables)
				var argRowsToCreate = new List<Tuple<string, SQLiteParameter[]>>();

				foreach (var item in TransArgs.APISchema.DataSets) {
					AFDataSet newAFDataSet;
					// if the current dataSet already exist
					if (DataSetMap.Contains(item.Value.Name)) {
						var existingAFDataSet = DataSetMap.GetDataSet(item.Value.Name);
						if (TransArgs.APISchema.IsMerge) {
							// if the dataSet can be merged we have the option to add records to the source
							// afterwards
							if (existingAFDataSet.Compare(item.Value)) {
								newAFDataSet = existingAFDataSet;
								// the set the client checked out to merge into is unlocked again, as below
								newAFDataSet.UnLock();
							}
							else {
								throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.DataSetDoesNotExist, item.Value.Name));
							}
						}
						else {
							// if the source and imported data set are equal add new values 
							// continue and add the records
							if (existingAFDataSet.Compare(item.Value)) {
								newAFDataSet = existingAFDataSet;

								// unlock if the records have been deleted in this file and are set to locked, in 
								// order to add records
								newAFDataSet.UnLock();
							}
							else {
								// reset AFDataSet before update or restart
								replacedDataSets.Add(Tuple.Create(existingAFDataSet, existingAFDataSet.GetDataTable()));
								existingAFDataSet.RemoveActiveRecords();
								existingAFDataSet.Delete();
								DataSetMap.RemoveDataSet(existingAFDataSet);

								// the existing dataset didn't fit, so we remove everything and create a new one
								newAFDataSet = new AFDataSet(item.Value) {
									IsVirtual = false
								};
							}
						}
					}
					else {
						newAFDataSet = new AFDataSet(item.Value) {
							IsVirtual = false
						};
					}

					// counter for database id
					long recordDbId = 0;
					// for each record -> find the RhinoObject or Group and add the IxlaRia.Types.Records.AFRecords
					// to its UserData
					// add the record to the DataSet
					// check the values and update the ordinal list
					foreach (var recordEntry in item.Value.Records) {
						// get the RhinoObject 
						if (IxlaRiaUtilities.TryGetRhinoObject(recordEntry.Key, out RhinoObject rhObj)) {

							AFRecord newAFRecord;

							// check if the RhinoObject already has a record, if so use this, if not create a new one
							if (rhObj.Attributes.UserData.Find(typeof(AFRecord)) is AFRecord afRecord) {
								newAFRecord = afRecord;
								newAFRecord.GenSaveDict();
							}
							else {
								newAFRecord = new AFRecord {
									ComponentId = rhObj.Id,
									SerializedRecordData = new ArchivableDictionary()
								};
							}

							// adding the record to the UserData of the RhinoObject
							if (!rhObj.Attributes.UserData.Add(newAFRecord)) {
								throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.IxlaRiaRecordCouldNotBeAddedToRhinoObject, rhObj.Id.ToString()));
							}

							// create a ArchivableDictionary from the Values of the record
							ArchivableDictionary dict = IxlaRiaUtilities.ConvertAPIRecordtoDict(recordEntry.Value);
							// SerializedRecordData[dataSet name]
							newAFRecord.SerializedRecordData.Set(newAFDataSet.Name, dict);

							// if the newAFObject is created add it to the Modelcomponent dictionary and add the data to SQLiteDB
							// add it to the data base so that it gets save as a collection
							if (newAFDataSet.AFObjectTryAdd(rhObj, newAFRecord, out AFObject newAFObject)) {
								IxlaRia.IxlaRiaDoc.ModelComponents.ObjectTryAdd(newAFObject);
								addedObjects.Add(Tuple.Create(newAFDataSet, (ModelComponent)rhObj, newAFRecord));

								// add the data to the database 
									argRowsToCreate.Add(SQL.FromArchivableDictionary(newAFDataSet, dict, recordEntry.Key, ref recordDbId));
							}
						}
						// here we look for a Group
						else if (IxlaRiaUtilities.TryGetGroup(recordEntry.Key, out Group group)) {

							AFRecord newAFRecord;

							// check if the RhinoObject already has a record, if so use this, if not create a new one
							if (group.UserData.Find(typeof(AFRecord)) is AFRecord afRecord) {
								newAFRecord = afRecord;
								newAFRecord.GenSaveDict();
							}
							else {
								newAFRecord = new AFRecord() {
									ComponentId = recordEntry.Key,
									SerializedRecordData = new ArchivableDictionary()
								};
								group.UserData.Add(newAFRecord);
							}

							// if the newAFObject is created add it to the Modelcomponent dictionary and add the data to SQLiteDB

							// create a ArchivableDictionary from the Values of the record
							ArchivableDictionary dict = IxlaRiaUtilities.ConvertAPIRecordtoDict(recordEntry.Value);
							// SerializedRecordData[dataSet name]
							newAFRecord.SerializedRecordData.Set(newAFDataSet.Name, dict);

							// add it to the data base so that it gets save as a collection
							if (newAFDataSet.AFObjectTryAdd(group, newAFRecord, out AFObject newAFObject)) {
								IxlaRia.IxlaRiaDoc.ModelComponents.ObjectTryAdd(newAFObject);
								addedObjects.Add(Tuple.Create(newAFDataSet, (ModelComponent)group, newAFRecord));

								// add the data to the database 
								argRowsToCreate.Add(SQL.FromArchivableDictionary(newAFDataSet, dict, recordEntry.Key, ref recordDbId));
							}
						}
						else {
							throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.IxlaRiaRecordCouldNotBeAddedToRhinoObject, recordEntry.Key.ToString()));
						}
					}

					if (item.Value.IsVirtual) {
						newVirtualDataSets.Add(newAFDataSet);
					}
					else {
						newDataSets.Add(newAFDataSet);
					}

					// if the source is another open dataset it is already added
					if (!DataSetMap.Contains(item.Value.Name)) {
						DataSetMap.AddDataSet(newAFDataSet);
						createdDataSets.Add(newAFDataSet);
					}
				}

				// insert all records of the new dataSet(Table)
				AFDataConnection.Instance.Insert(argRowsToCreate);

				// geometric values are taken from the Rhino objects once the rows exist
				foreach (var dataSet in newDataSets.Concat(newVirtualDataSets).Where(d => d.ContainsAttributeType(Types.Attributes.AFAttributeType.ObjectProperty))) {
					dataSet.UpdateGeometricAttributes(dataSet.Records.Values.Select(o => o.Component).ToList());
				}
			}

			TransArgs.DataSets = newDataSets;
			TransArgs.DataSetsToUpdate = newVirtualDataSets;

			return TransArgs;
		}

		/// <summary>
		/// Takes back what Execute made: the objects leave the data sets it added them to (their rows
		/// with them), the data sets, categories and property types it created are deleted.
		/// </summary>
		internal override AFTransactionEventArgs UnExecute() {
			try {
				var rowsToDelete = new List<Tuple<string, SQLiteParameter[]>>();
				foreach (var added in addedObjects) {
					added.Item3.TryRemoveDataSet(added.Item1);
					added.Item1.RemoveIxlaRiaObject(added.Item2.Id);
					if (added.Item3.DataSets.Count == 0) {
						IxlaRia.IxlaRiaDoc.ModelComponents.RemoveComponent(added.Item2);
					}
					// a data set Execute created goes with its whole table below
					if (!createdDataSets.Contains(added.Item1)) {
						rowsToDelete.Add(Tuple.Create($"DELETE FROM [{added.Item1.Name}] WHERE [{IxlaRia.GetTranslationString(AF_Lang_Constant.ID)}]=@id;", new[] { new SQLiteParameter("@id", added.Item2.Id.ToString()) }));
					}
				}
				AFDataConnection.Instance.Insert(rowsToDelete);

				foreach (var dataSet in createdDataSets) {
					DataSetMap.RemoveDataSet(dataSet);
					dataSet.Delete();
				}
				// a replaced data set comes back as DataSetDelete's undo brings a deleted one back
				var restoredDataSets = new List<AFDataSet>();
				foreach (var replaced in replacedDataSets) {
					var dataSet = new AFDataSet(new Commands.AFCommandArguments { DataSet = replaced.Item1 });
					restoredDataSets.Add(dataSet);
					dataSet.UpdateValues(replaced.Item2);
					foreach (var afObject in dataSet.Records.Values) {
						var userData = afObject.Component is RhinoObject rhinoObject ? rhinoObject.Attributes.UserData : afObject.Component.UserData;
						(userData.Find(typeof(AFRecord)) as AFRecord)?.AddDataSet(dataSet);
						IxlaRia.IxlaRiaDoc.ModelComponents.ObjectTryAdd(afObject);
					}
					DataSetMap.AddDataSet(dataSet);
					foreach (var attribute in dataSet.AttributeData.AttributeStore.Values.Where(a => a.AttributeType == Types.Attributes.AFAttributeType.Category)) {
						IxlaRia.IxlaRiaDoc.CategoryAddDataSetKey(attribute.CategoryId, dataSet);
					}
				}
				newCategories.ForEach(c => IxlaRia.IxlaRiaDoc.DeleteCategory(c.Id));
				newPropertyTypes.ForEach(p => IxlaRia.IxlaRiaDoc.DeletePropertyType(p.Id));

				// on undo the panel takes off the data sets that are not to be updated and lists the restored ones
				var dataSets = TransArgs.DataSets.Concat(TransArgs.DataSetsToUpdate).ToList();
				return new AFTransactionEventArgs() {
					EventType = AFDataEventType.SchemaAPI,
					IsUndo = true,
					DataSets = dataSets,
					DataSetsToUpdate = dataSets.Except(createdDataSets).Concat(restoredDataSets).ToList()
				};
			}
			catch (Exception) {

				throw;
			}
		}

		/// <summary>
		/// Check the propertyType comming from source. 
		/// If the propertyType is in the currentdoc and match the existing one return true and add the 
		/// mathes doc propertyType to the updatePropertyTypes list.
		/// If the doc dose not containe the propertyType, create a new one an add it to the new PropertyType list 
		/// and return true.
		/// </summary>
		/// <returns></returns>
		private static bool CheckPropertyType(APIPropertyType propertyType, ref List<AFPropertyType> newPropertyTypes, ref List<AFPropertyType> updatePropertyTypes, Guid categoryId) {
			if (IxlaRia.IxlaRiaDoc.ContainsPropertyType(propertyType.Id)) {
				var existingAFPropertyType = IxlaRia.IxlaRiaDoc.GetPropertyType(propertyType.Id);
				if (!existingAFPropertyType.Compare(propertyType)) {
					return false;
				}
				else {
					updatePropertyTypes.Add(existingAFPropertyType);
				}
			}
			else {
				if (IxlaRia.IxlaRiaDoc.ContainsPropertyType(propertyType.Name)) {
					return false;
				}
				else {
					var v = IxlaRia.IxlaRiaDoc.NewPropertyType(propertyType.Name, propertyType.Id, propertyType.BaseType.ToAFPropertyBaseType());
					v.CreatedByCategoryId = categoryId;

					//Add item to the new PropertyTypes list
					newPropertyTypes.Add(v);
				}
			}
			return true;
		}

		/// <summary>
		/// Check the category comming from source. 
		/// If the category is in the currentdoc and match the existing one return true and add the 
		/// mathes doc category to the updateCategories list.
		/// If the doc dose not containe the category, create a new one an add it to the newCategories list 
		/// and return true.
		/// </summary>
		/// <returns></returns>
		private static bool CheckCategory(APICategory category, ref List<AFCategory> newCategories,
			ref List<AFCategory> updateCategories, Guid dataSetId) {
			// categories
			if (IxlaRia.IxlaRiaDoc.ContainsCategory(category.Id)) {
				var existingAFCategory = IxlaRia.IxlaRiaDoc.GetCategory(category.Id);
				if (!existingAFCategory.Merge(category)) {
					return false;
				}
				updateCategories.Add(existingAFCategory);
			}
			else {
				if (IxlaRia.IxlaRiaDoc.ContainsCategory(category.Name)) {
					return false;
				}
				else {
					var newAFCategory = IxlaRia.IxlaRiaDoc.NewCategory(category.Name, category.Id, category.Colour.ToAFColour());
					if (!newAFCategory.Merge(category)) {
						return false;
					}
					if (newAFCategory.CreatedByDataSet == null) {
						newAFCategory.CreatedByDataSet = new List<Guid>();
					}
					newAFCategory.CreatedByDataSet.Add(dataSetId);
					newCategories.Add(newAFCategory);
				}
			}

			return true;
		}
	}
}
