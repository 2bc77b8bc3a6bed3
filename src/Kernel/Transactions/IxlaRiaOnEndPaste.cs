/*
 * Turns pasted dataset descriptions into copy transaction arguments. PrepairArguments sorts each
 * incoming set into one of four groups: its id already exists in the document, its name exists
 * with a matching schema, its name exists with a different schema, or it is new. The
 * different-schema group goes first because it asks the user through a dialog and can stop the
 * other groups from being prepared. The remaining helpers then run in a fixed order, each adding
 * record pairs and datasets to the same arguments object, and later helpers look up that shared
 * pair dictionary before pairing a component.
 */
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.IO;
using IxlaRia.Kernel.Types.IxlaRiaData;
using IxlaRia.Kernel.Types.IxlaRiaObjects;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.Records;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using IxlaRia.UI.Types;
using IxlaRia.UI.ViewModels;
using IxlaRia.UI.Views;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Linq;
using static IxlaRia.IxlaRia;

namespace IxlaRia.Kernel.Transactions
{
  public static class IxlaRiaOnEndPaste
  {
    //Filters what datasets are already exists and which are new
    public static AFTransactionEventArgs PrepairArguments(List<WriteDataSet> onCopyPaste, AFDataSetMap map)
    {
      try
      {
        // A null list or map throws ArgumentNullException, which the general handler below wraps
        // in an AFException.
        if (onCopyPaste == null)
        {
          throw new ArgumentNullException(nameof(onCopyPaste), GetTranslationString(AF_Lang_Exception.ArgumentNullException));
        }

        if (map == null)
        {
          throw new ArgumentNullException(nameof(map), GetTranslationString(AF_Lang_Exception.ArgumentNullException));
        }

        var dataSetsSameFile = new List<WriteDataSet>();
        var dataSetsNewFile = new List<WriteDataSet>();
        var pairsSameSchemaNewComps = new Dictionary<AFDataSet, WriteDataSet>();
        var pairsDiffSchemaNewComps = new Dictionary<AFDataSet, WriteDataSet>();
        var dataSetEmpty = new List<AFDataSet>();

        #region Separate filtered Objects from Copy Paste Transaction
        foreach (var set in onCopyPaste)
        {
          // Id is checked before name, so a set whose id the document already holds is treated as
          // same-file even if its schema differs.
          if (IxlaRiaDoc.ContainsDataSet(set.Id))
          {
            dataSetsSameFile.Add(set);
          }
          else if (IxlaRiaDoc.ContainsDataSet(set.Name))
          {
            var dataSet = IxlaRiaDoc.GetDataSet(set.Name);
            if (IxlaRiaUtilities.CompareStores(set, dataSet))
            {
              // Two pasted sets that resolve to the same document dataset make these Add calls
              // throw, which ends up as an AFException.
              pairsSameSchemaNewComps.Add(dataSet, set);
            }
            else
            {
              pairsDiffSchemaNewComps.Add(dataSet, set);
            }
          }
          else
          {
            dataSetsNewFile.Add(set);
          }
        }
        #endregion

        #region Prepaire Transaction Args
        var args = new AFTransactionEventArgs()
        {
          RecordPairs = new Dictionary<ModelComponent, AFRecord>(),
          Ids = new List<Guid>(),
          DataSets = new List<AFDataSet>(),
          EventType = AFDataEventType.TransactionDataSetCopyTo,
          InvokeHistory = true,
        };
        // When the different-schema merge returns false, no other group is prepared and the
        // arguments go back as they are, for example with EventType None after a cancel.
        bool doPrepareAddDataSet = true;

        if (pairsDiffSchemaNewComps.Count > 0)
        {
          doPrepareAddDataSet = PrepareMergeDiffStore(pairsDiffSchemaNewComps, onCopyPaste, ref args);
        }

        if (doPrepareAddDataSet)
        {
          // Same-file pairs are added first; the later steps look up existing pairs by component
          // id and extend them instead of adding a second pair.
          if (dataSetsSameFile.Count > 0)
            PrepareMergeSameFile(map, dataSetsSameFile, ref args);
          if (pairsSameSchemaNewComps.Count > 0)
            PrepareMergeSameStore(pairsSameSchemaNewComps, ref args);
          if (dataSetsNewFile.Count > 0)
            PrepareNewDataSets(dataSetsNewFile, ref args);
        }
        return args;
        #endregion
      }
      catch (AFException)
      {
        throw;
      }
      catch (Exception e)
      {
        throw new AFException(e);
      }
    }

    ///Merges datasets by Name and Id
    ///Only ModelComponents present in doc are Paired
    static void PrepareMergeSameFile(AFDataSetMap map, List<WriteDataSet> dataSets, ref AFTransactionEventArgs args)
    {
      try
      {
        // Every pair from the copy-paste event list is copied in first; a key already present
        // makes Add throw an ArgumentException, which is rethrown as an AFException.
        foreach (var pair in IxlaRiaDoc.RhinoAppState.Context.CopyPasteRhinoObjectEventList)
          args.RecordPairs.Add(pair.Key, pair.Value);

        foreach (var set in dataSets)
        {
          var dataSet = map.GetDataSet(set.Id);

          foreach (var pair in args.RecordPairs)
          {
            // A record is matched when its OldObjectId appears among the set's component ids; it
            // is then marked Pasted, given the new component's id and joined to the dataset.
            if (set.ComponentIds.Contains(pair.Value.OldObjectId))
            {
              if (!pair.Equals(default(KeyValuePair<ModelComponent, AFRecord>)))
              {
                pair.Value.State = RecordState.Pasted;
                pair.Value.ComponentId = pair.Key.Id; //Re-Assign new Guid
                pair.Value.AddDataSet(dataSet);
                if (!args.RecordPairs.ContainsKey(pair.Key))
                  args.RecordPairs.Add(pair.Key, pair.Value);
              }
            }
          }
          // The dataset is added even when none of the pasted records matched it.
          args.DataSets.Add(dataSet);
        }
      }
      catch (ArgumentException e)
      {
        throw new AFException(e);
      }
      catch (OverflowException e)
      {
        throw new AFException(e);
      }
    }

    ///Only ModelComponents present in doc are Paired
    static void PrepareMergeSameStore(Dictionary<AFDataSet, WriteDataSet> dict, ref AFTransactionEventArgs args)
    {
      try
      {
        //Add RhObjs from former datasets
        var tmpDic = new Dictionary<AFDataSet, Dictionary<ModelComponent, AFRecord>>();
        foreach (var pair in dict)
        {
          var rhPairs = new Dictionary<ModelComponent, AFRecord>();
          // An id that finds a document object with an AFRecord is paired with that object;
          // otherwise a group with that id and an AFRecord is used, so an object wins when both
          // exist.
          foreach (var id in pair.Value.ComponentIds)
          {
            RhinoObject robj = IxlaRiaDoc.RhinoDocument.Objects.FindId(id);
            Group rgroup = IxlaRiaDoc.RhinoDocument.Groups.FindId(id);
            if (robj != null && robj.Attributes.UserData.Find(typeof(AFRecord)) is AFRecord rec)
            {
              rec.ComponentId = robj.Id;
              rhPairs.Add(robj, rec);
            }
            else
            {
              if (rgroup != null && rgroup.UserData.Find(typeof(AFRecord)) is AFRecord grec)
              {
                grec.ComponentId = rgroup.Id;
                rhPairs.Add(rgroup, grec);
              }
            }
          }
          // Datasets none of whose ids resolve to a record are left out of the arguments entirely.
          if (rhPairs.Count > 0)
            tmpDic.Add(pair.Key, rhPairs);
        }

        //Add them to the datasets
        foreach (var entry in tmpDic)
        {
          foreach (var pair in entry.Value)
          {
            pair.Value.AddDataSet(entry.Key);
            // A component already paired, by another set or by the same-file merge, keeps its
            // pair and only gains this set.
            if (!args.RecordPairs.Keys.Any(r => r.Id == pair.Key.Id))
              args.RecordPairs.Add(pair.Key, pair.Value);
          }

          // Datasets are compared by id so a set already added by the same-file merge is not
          // listed twice.
          if (!args.DataSets.Any(d => d.Id == entry.Key.Id))
            args.DataSets.Add(entry.Key);
        }
      }
      catch (ArgumentException e)
      {
        throw new AFException(e);
      }
    }

    //No need for Object Test. All objects added outside of Doc should be initialized
    static void PrepareNewDataSets(List<WriteDataSet> dataSets, ref AFTransactionEventArgs args)
    {
      try
      {
        foreach (var set in dataSets)
        {
          var dataSet = new AFDataSet(set)
          {
            IsImport = true
          };

          foreach (var componentId in set.ComponentIds)
          {
            // A component already paired by an earlier step keeps its pair and only gains the new
            // dataset.
            if (args.RecordPairs.Keys.Any(r => r.Id == componentId))
            {
              var rec = args.RecordPairs
              .FirstOrDefault(r => r.Key.Id == componentId).Value;
              rec.AddDataSet(dataSet);
            }
            else
            {
              RhinoObject robj = IxlaRiaDoc.RhinoDocument.Objects.FindId(componentId);
              Group rgroup = IxlaRiaDoc.RhinoDocument.Groups.FindId(componentId);
              // For an unpaired id, an object's record gains the dataset and is paired; failing
              // that, a group's record is paired after its ComponentId is set to the group id.
              AFRecord rec = robj?.Attributes.UserData.Find(typeof(AFRecord)) as AFRecord;
              if (rec != null)
              {
                rec.AddDataSet(dataSet);
                args.RecordPairs.Add(robj, rec);
              }
              else
              {
                if (rgroup != null && rgroup.UserData.Find(typeof(AFRecord)) is AFRecord grec)
                {
                  grec.ComponentId = rgroup.Id;
                  args.RecordPairs.Add(rgroup, grec);
                }
              }
            }
          }
          args.DataSets.Add(dataSet);
        }
      }
      catch (AFException) { throw; }
      catch (ArgumentNullException e) { throw new AFException(e); }
      catch (OverflowException e) { throw new AFException(e); }
    }

    /// <summary>
    /// Asks the user whether pasted sets whose names match document datasets with a different
    /// schema should be merged. On Ok each entry becomes a new dataset with the document set's name
    /// and id, its attributes plus the pasted ones it lacks, and pairs for the pasted components;
    /// the method returns false only when the first dialog ends with Cancel or an unhandled result.
    /// </summary>
    static bool PrepareMergeDiffStore(Dictionary<AFDataSet, WriteDataSet> dict, List<WriteDataSet> onCopyPaste, ref AFTransactionEventArgs args)
    {
      bool doAddDataSets = true;
      var mergeForm = MergeDataSetsForm.Instance;
      mergeForm.ViewModel.DataSetNames = new ObservableCollection<string>(dict.Select(p => p.Key.Name));

      AFDialogResult result;
      // Under test the dialog is not shown and the result comes from
      // IxlaRiaUtilities.MessageBoxResult.
      if (IxlaRiaUtilities.IsTesting)
        result = IxlaRiaUtilities.MessageBoxResult;
      else
      {
        mergeForm.ShowModal();
        result = mergeForm.ViewModel.Result;
      }
      switch (result)
      {
        case AFDialogResult.Ok:

          foreach (var pair in dict)
          {
            //Put attribute store into a new dataset
            var dataSet = new AFDataSet(pair.Key.Name, pair.Key.Id, false, false);
            // The document set's attributes are copied into a new dictionary, so attributes added
            // below go into that copy and not into the document set's own store.
            dataSet.AttributeData.AttributeStore = new Dictionary<string, AFAttribute>(pair.Key.AttributeData.AttributeStore);

            #region If the Attribute schema is different, prompt the user to keep or delete the dataset
            foreach (var atr in pair.Value.AttributeStore)
            {
              if (pair.Key.ContainsAttribute(atr.Key))
              {
                var docAtr = pair.Key.GetAttribute(atr.Key);
                // A pasted attribute whose name exists in the document with another AttributeType
                // opens a second prompt on the same form, replacing its name list with this
                // dataset's name.
                if (!(atr.Value.AttributeType == docAtr.AttributeType))
                {
                  mergeForm = MergeDataSetsForm.Instance;
                  mergeForm.ViewModel.Message = GetTranslationString(AF_Lang_Information.AttributeTypeDifferentFromCopiedData, docAtr.Name);
                  mergeForm.ViewModel.ListBoxLabel = GetTranslationString(AF_Lang_Information.DataImportCanceledForIxlaRiaDataSet, docAtr.Name);
                  mergeForm.ViewModel.Question = GetTranslationString(AF_Lang_Information.DoYouWantToKeepAssociatedRhinoObjects);
                  mergeForm.ViewModel.DataSetNames.Clear();
                  mergeForm.ViewModel.DataSetNames.Add(pair.Key.Name);

                  mergeForm.ShowModal();
                  switch (mergeForm.ViewModel.Result)
                  {
                    case AFDialogResult.Ok:
                      break;
                    // Cancel deletes every pasted component of this set from the document; Ok
                    // keeps them, and in both cases merging stops.
                    case AFDialogResult.Cancel:
                      {
                        var ids = pair.Value.ComponentIds;
                        //Remove the Rh objs from the entire drop if one of the objects schema is different from the doc
                        foreach (var id in ids)
                          IxlaRiaDoc.RhinoDocument.Objects.Delete(id, true);
                      }
                      break;
                  }
                  doAddDataSets = false;
                }
              }
              if (!doAddDataSets) { break; }
            }
            // Breaking out ends the merge of all remaining entries, while entries finished earlier
            // keep their pairs and datasets in the arguments.
            if (!doAddDataSets) { break; }
            #endregion

            #region Set the modified atr store and add the datasets
            foreach (var atr in pair.Value.AttributeStore)
            {
              // Every pasted attribute is flagged as imported before the new ones are added.
              atr.Value.IsImport = true;
              // An attribute the set already has (same name and type) is kept, not added again.
              if (!pair.Key.ContainsAttribute(atr.Key))
                dataSet.AttributeData.AttributeStore.Add(atr.Key, atr.Value);
            }

            foreach (var id in pair.Value.ComponentIds)
            {
              // Components are paired as in PrepareNewDataSets: an object's record gains the
              // dataset, otherwise a group's record is paired with the group.
              RhinoObject robj = IxlaRiaDoc.RhinoDocument.Objects.FindId(id);
              Group rgroup = IxlaRiaDoc.RhinoDocument.Groups.FindId(id);
              AFRecord rec = robj?.Attributes.UserData.Find(typeof(AFRecord)) as AFRecord;
              if (rec != null)
              {
                rec.AddDataSet(dataSet);
                args.RecordPairs.Add(robj, rec);
              }
              else
              {
                if (rgroup != null && rgroup.UserData.Find(typeof(AFRecord)) is AFRecord grec)
                {
                  grec.ComponentId = rgroup.Id;
                  args.RecordPairs.Add(rgroup, grec);
                }
              }
            }

            args.DataSets.Add(dataSet);
            #endregion
          }
          return true;
        case AFDialogResult.Cancel:
          // Cancelling the first dialog sets EventType to None, for which
          // AFTransactionBuilder.Build returns null, and returning false keeps PrepairArguments
          // from preparing the other groups.
          args.EventType = AFDataEventType.None;
          args.InvokeHistory = true;
          return false;

        // Any other dialog result also stops the other groups but leaves EventType at
        // TransactionDataSetCopyTo.
        default:
          return false;
      }
    }
  }
}
