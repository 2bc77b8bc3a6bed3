using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Rhino.Collections;
using Rhino.DocObjects.Custom;
using Rhino.FileIO;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Events;
using static IxlaRia.IxlaRia;


namespace IxlaRia.Kernel.Types.Records
{
  /// <summary>
  /// Rhino finds user data of this type in a 3dm file by this Guid, so changing it leaves records
  /// saved under the old value unread.
  /// </summary>
  [
  Serializable,
  System.Runtime.InteropServices.Guid("062BE31B-CD09-4E06-8A2A-1FD6DD27C9B5")
  ]
  public class AFRecord : UserData, IAFRecord
  {
    #region Properties
    public Guid Id
    {
      get;
      private set;
    }
    public Guid ParentId
    {
      get;
      private set;
    }
    public Guid ComponentId
    {
      get;
      internal set;
    }
    public Guid OldObjectId
    {
      get;
      internal set;
    }
    internal RecordState State;
    [NonSerialized]
    private ArchivableDictionary serializedRecordData;
    internal Dictionary<AFDataSet, bool> DataSets { get; private set; }
    public Type InstanceType()
    {
      return GetType();
    }
    public ArchivableDictionary SerializedRecordData
    {
      get { return serializedRecordData; }
      set { serializedRecordData = value; }
    }
    #endregion

    #region Variables
    public event AFEvent.RecordEventHandler OnIxlaRiaRecordEvent;
    protected int Major = 0;
    protected int Minor = 0;
    private List<Guid> CopyList;
    #endregion

    #region Constructors

    public AFRecord()
    {
      try
      {
        // A record always starts with no parent and State Current; OnDuplicate and Read replace Id
        // and State afterwards.
        Id = GuidQueue.Get();
        IxlaRiaDoc.RhinoAppState.Context.RecordSubscribe(this);
        
        State = RecordState.Current;
        DataSets = new Dictionary<AFDataSet, bool>();
        ParentId = Guid.Empty;
      }
      catch (AFException) { throw; }
    }

    #endregion

    // Description of the UserData.
    public override string Description
    {
      get { return "IxlaRia Data Object"; }
    }

    public List<Guid> GetCopyList
    {
      get
      {
        // Once a save dictionary exists its keys win over CopyList and DataSets; Write fills it
        // from the dataset names, which are looked up here for their ids, first in the record's own
        // sets, which it keeps while an undo has taken them out of the document.
        if(SerializedRecordData == null)
        {
          if(CopyList == null)
          {
            return DataSets.Keys.Select(d => d.Id).ToList();
          } else
          {
            return CopyList;
          }
        } else
        {
          return SerializedRecordData.Keys.ToList().ConvertAll(name => (DataSets.Keys.FirstOrDefault(d => d.Name == name) ?? IxlaRiaDoc.GetDataSet(name)).Id);
        }
      }
    }

    // ToString method helps when debugging.
    public override string ToString()
    {
      return Description;
    }

    internal bool UnDelete(AFDataSet dataSet)
    {
      try
      {
        // Matches by dataset Id rather than instance, so a different AFDataSet object with the
        // same Id still finds the entry.
        var ds = DataSets.Keys.FirstOrDefault(d => d.Id == dataSet.Id);
        if(ds != null)
        {
          // Returns true only when the flag was set and has now been cleared; an unknown or
          // unflagged dataset returns false.
          if(DataSets[ds])
          {
            DataSets[ds] = false;
            return true;
          }
          return false;
        }
        return false;
      }
      catch(Exception ex) { throw new AFException(ex); }
    }

    // Used to add a dataset reference to a Component.
    internal void AddDataSet(AFDataSet dataSet)
    {
      try
      {
        // Duplicate Ids are ignored, so adding the same dataset twice keeps its existing modified
        // flag.
        if(!DataSets.Keys.Any(d => d.Id == dataSet.Id))
        {
          DataSets.Add(dataSet, false);
        }
      }
      catch(ArgumentNullException ex) { throw new AFException(ex); }
      catch(ArgumentException ex) { throw new AFException(ex); }
    }

    // Used to remove a dataset refence from a Component.
    internal bool TryRemoveDataSet(AFDataSet dataSet)
    {
      try
      {
        // Unlike AddDataSet this looks up by instance, so an equal-Id but different AFDataSet
        // object is not removed.
        if (!DataSets.ContainsKey(dataSet))
        {
          return false;
        }
        return DataSets.Remove(dataSet);
      }
      catch (ArgumentNullException ex) { throw new AFException(ex); }
    }

    // Used to set the flag that a Component is modified in a given AFDataset
    internal bool FlagItem(AFDataSet dataSet)
    {
      try
      {
        if (DataSets.ContainsKey(dataSet))
        {
          DataSets[dataSet] = true;
          return true;
        }
        return false;
      }
      catch(ArgumentNullException ex) { throw new AFException(ex); }
    }

    internal List<Guid> ListDataSetIDs()
    {
      try
      {
        switch (State)
        {
          case RecordState.Current:
            {
              //current list of all datasets containing this record 
              // - only in current doc will this state be registered
              return DataSets.Keys.Select(d => d.Id).ToList();
            }

          case RecordState.Modified:
            {
              //current list of all datasets containing this record
              // - only in current doc will this state be registered
              return DataSets.Keys.Select(d => d.Id).ToList();
            }
          // Copied, loaded and deleted records report CopyList when it is set and fall back to
          // DataSets when it is null.
          case RecordState.Copy:
          case RecordState.Loaded:
          case RecordState.Deleted:
            {
              //original datasets, coming from loading, copy or undo working on unmodified objects
              //whatever happens to these objects they still come from their original datasets
              //orhanded on object replacement events the receiver has to reload releated componentes if orgid is written
              //just IxlaRia should reloading be necesary after these events
              if(CopyList != null)
              {
                return CopyList;
              }

              return DataSets.Keys.Select(d => d.Id).ToList(); 
            }
          default:
            {
              return GetCopyList; 
            }
        }
      }
      catch(ArgumentNullException ex) { throw new AFException(ex); }
    }

    internal void AfterDuplicate(Guid id)
    {
      ComponentId = id;

      //after duplication the ID entry does not have the correct value
      //update Dictionary where necessary
      var dict = SerializedRecordData;
      // Only entries that are themselves dictionaries are touched, and only their first "ID" key
      // is rewritten; the break also stops enumerating before the collection could be changed
      // again.
      if(SerializedRecordData != null && dict != null)
      {
        //iterate Componentdata
        //rewrite the ID field with the correct id of the new entry which can only be known at this point
        for(int i = 0; i < dict.Values.Length; i++)
        {
          var componentData = dict.Values[i] as ArchivableDictionary;
          if(componentData != null)
          {
            foreach(var d in componentData)
            {
              if(d.Key.Equals("ID"))
              {
                componentData.Set(d.Key, ComponentId.ToString());
                break;
              }
            }
          }
        }
      }
    }

    // Called when this object gets duplicated.
    protected override void OnDuplicate(UserData source)
    {
      //https://developer.rhino3d.com/guides/opennurbs/interacting-with-objects/#interacting-with-objects-copy-and-replace
      //Rhino sees duplicated records 

      AFRecord src = source as AFRecord;

      if (src != null)
      {
        Id = src.Id;
        // DataSets is shared by reference with the source, so flag changes on either record show
        // on both.
        DataSets = src.DataSets;
        SerializedRecordData = src.SerializedRecordData;
        Major = src.Major;
        Minor = src.Minor;
        CopyList = src.CopyList;
        State = RecordState.Copy;

        // The copy keeps the source's component id as OldObjectId until AfterDuplicate sets its
        // own ComponentId.
        OldObjectId = src.ComponentId;

        var eventArgs = new AFRecordEventArgs()
        {
          Record = this,
          Type = AFRecordEventType.ObjectCopied
        };

        //A new Component is created
        OnIxlaRiaRecordEvent?.Invoke(source, eventArgs);
      }
    }

    public override bool ShouldWrite
    {
      // Always true, so every record is offered to Write when the document saves.
      get {return true; }
    }

    internal void GenSaveDict()
    {
      try
      {
        // The dictionary is rebuilt from scratch on every save, and the first missing dataset or
        // row throws, so a partly filled dictionary may remain.
        serializedRecordData = new ArchivableDictionary();

        foreach (var ds in DataSets.Keys)
        {
          Dictionary<Guid, DataRow> tblDict;
          if (IxlaRiaDoc.RhinoAppState.DatabaseSnapshot.TryGetValue(ds.Id, out tblDict))
          {
            DataRow row;
            if (tblDict.TryGetValue(ComponentId, out row))
            {
              var dict = IxlaRiaUtilities.ConvertRowtoDict(row);
              serializedRecordData.Set(ds.Name, dict);
            }
            else
            {
              var str = "DataRow for Component with id '" + ComponentId.ToString() + "' is Empty or NULL";
              throw new AFException(AFExceptionCode.Warning, str);
            }
          }
          else
          {
            var str = "IxlaRia DataSet with id '" + ds.ToString() + "' could not be found in AFRecord '" + ToString() + "'";
            throw new AFException(AFExceptionCode.Warning, str);
          }
        }
      }
      catch (ArgumentNullException) { throw; }
      catch(KeyNotFoundException) { throw; }
      catch(AFException) { throw; }
    }

    // Called when serialiging this object Write 3dm file.
    protected override bool Write(BinaryArchiveWriter archive)
    {
      try
      {
        // Runs before the archive null check, so its failures are reported and Write returns false
        // before anything is written.
        GenSaveDict();

        if(archive != null)
        {
          //Just storing the version into the 3dm file
          archive.Write3dmChunkVersion(Major, Minor);
          
          // write parameters
          archive.WriteGuid(Id);
          archive.WriteGuid(ComponentId);
          // Write order is version, Id, ComponentId, dictionary; Read depends on exactly this
          // order.
          archive.WriteDictionary(serializedRecordData);

          //if an error occured during write return false
          return !archive.WriteErrorOccured;
        }
        throw new ArgumentNullException("archive", IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Exception.ArgumentNullException));
      }
      catch (AFException ex) { IxlaRiaUtilities.DisplayAFException(ex); return false; }
      catch(ArgumentNullException ex) { IxlaRiaUtilities.DisplaySystemException(ex); return false; }
      catch(KeyNotFoundException ex) { IxlaRiaUtilities.DisplaySystemException(ex); return false; }
    }

    // Called when deserializing this object from a 3dm file.
    protected override bool Read(BinaryArchiveReader archive)
    {
      try
      {
        if(archive != null)
        {
          archive.Read3dmChunkVersion(out int major, out int minor);
          if(CheckVersion(major, minor))
          {
            Id = archive.ReadGuid();
            // The stored ComponentId is read back as OldObjectId, because the loaded object's new
            // component id is only known later.
            OldObjectId = archive.ReadGuid();
            SerializedRecordData = archive.ReadDictionary();
            State = RecordState.Loaded;
            return !archive.ReadErrorOccured;

          } else { return (archive.ReadErrorOccured = true); }
        }
        throw new ArgumentNullException("archive", IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Exception.ArgumentNullException));
      }
      catch (ArgumentNullException ex) { IxlaRiaUtilities.DisplaySystemException(ex); return false; }
    }

    /// <summary>
    /// Accepts a file only when neither its major nor its minor is below this record's values; with
    /// both at 0 every version passes.
    /// </summary>
    private bool CheckVersion(int major, int minor)
    {
      if(Major > major)
      {
        return false;
      } else
      {
        if (Minor > minor)
        {
          return false;
        }
        else
          return true;
      }
    }    
  }
}
