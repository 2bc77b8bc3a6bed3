using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Rhino.Runtime;

namespace IxlaRia.Kernel.IO {
	[Serializable]
	// class in charge to save the document on write to file and reload
	public class AFPersistantDocument {
		// the serialized categories list
		public byte[] CategoriesList;

		// the serialized settings data
		public byte[] SettingsList;

		// the serialized property types list
		public byte[] PropertyTypesList;

		public AFPersistantDocument() {
			CategoriesList = Array.Empty<byte>();
			SettingsList = Array.Empty<byte>();
			PropertyTypesList = Array.Empty<byte>();
		}

		public void Clear() {
			try {
				if (CategoriesList != null) {
					Array.Clear(CategoriesList, 0, CategoriesList.Length);
				}

				if (SettingsList != null) {
					Array.Clear(SettingsList, 0, SettingsList.Length);
				}

				if (PropertyTypesList != null) {
					Array.Clear(PropertyTypesList, 0, PropertyTypesList.Length);
				}
			}
			catch (OverflowException e) {
				throw new AFException(e);
			}
		}
	}

	// helper to save and load the document.
	internal class OnLoadObject {
		internal List<WriteDataSet> DataSets;
		internal AFPersistantDocument PersistantData;

		internal OnLoadObject() {
			DataSets = new List<WriteDataSet>();
			PersistantData = new AFPersistantDocument();
		}

		internal OnLoadObject(AFPersistantDocument persistantData, List<WriteDataSet> dataSets) {
			PersistantData = persistantData;
			DataSets = dataSets;
		}

		internal void Clear() {
			DataSets.Clear();
			PersistantData.Clear();
		}
	}

	[Serializable]
	// class in charge to save the dataset on write to file and reload
	public class WriteDataSet {


		private byte[] name;
		private byte[] id;

		// prebuild the attributes so no need to rebuild the attributes when creating a dataset copy
		public byte[] Schema { get; internal set; }

		// list of related ids, to avoid double add to list
		public List<Guid> ComponentIds { get; internal set; }

		public AFDataSetSettings Settings { get; internal set; }

		public int LayerIndex { get; internal set; }

		public WriteDataSet() {
		}

		#region properties

		internal string Name {
			get {
				try {
					return IxlaRiaUtilities.GetString(name);
				}
				catch (AFException) {
					throw;
				}
			}
			set {
				try {
					name = IxlaRiaUtilities.GetBytes(value);
				}
				catch (AFException) {
					throw;
				}
			}
		}

		internal Guid Id {
			get {
				try {
					return new Guid(id);
				}
				catch (Exception e) {
					throw new AFException(e);
				}
			}
			set {
				id = value.ToByteArray();
			}
		}

		internal Dictionary<string, AFAttribute> AttributeStore {
			get {
				var stream = new MemoryStream();
				try {
					var formatter = new BinaryFormatter() { Binder = new AFSerializationBinder() };
					stream.Write(Schema, 0, Schema.Length);
					stream.Seek(0, SeekOrigin.Begin);
					return (Dictionary<string, AFAttribute>)formatter.Deserialize(stream);
				}
				catch (Exception e) {
					throw new AFException(e);
				}
				finally {
					stream.Dispose();
				}
			}
		}

		#endregion
	}
}
