/*
 * Forwards Rhino document activity into the plug-in's AFContext and the static IxlaRiaDoc. Rhino
 * object add, delete, undelete, replace, selection and attribute changes reach the context's
 * queues, and layer table changes reach IxlaRiaDoc's commands or history. Most object handlers
 * first copy the document's undo and redo flags onto IxlaRiaDoc, so later steps can tell a replay
 * from a fresh edit. Objects are routed by the AFRecord found in their own user data or in a group
 * they belong to. Nothing is received until Active subscribes the handlers to Rhino's static
 * events, and Inactive removes them.
 */
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.Records;
using IxlaRia.Kernel.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Runtime;
using System;
using IxlaRia.Kernel.Commands;
using static IxlaRia.IxlaRia;

namespace IxlaRia.Kernel.Events
{
  /// <summary>
  /// Bridges Rhino document events to the IxlaRia context and history. Plug-in exceptions raised
  /// while handling an event are shown to the user rather than propagated back into Rhino.
  /// </summary>
  public class AFListenState
  {
    /// <summary>
    /// Receives every queued object or selection change produced by the handlers below; set once in
    /// the constructor.
    /// </summary>
    private protected AFContext IxlaRiaContext;

    /// <summary>
    /// Each delegate is built once in the constructor and reused by Active and Inactive, so every
    /// removal matches the instance added earlier.
    /// </summary>
    private EventHandler<RhinoObjectEventArgs> AddRhinoObjectHandler;
    private EventHandler<RhinoObjectEventArgs> DeleteRhinoObjectHandler;
    private EventHandler<RhinoReplaceObjectEventArgs> ReplaceRhinoObjectHandler;
    private EventHandler<RhinoObjectEventArgs> UndeleteRhinoObjectHandler;
    private EventHandler<RhinoObjectEventArgs> PurgeRhinoObjectHandler;

    private EventHandler<RhinoObjectSelectionEventArgs> OnSelectRhinoObjectHandler;
    private EventHandler<RhinoObjectSelectionEventArgs> OnDeSelectRhinoObjectHandler;
    private EventHandler<RhinoDeselectAllObjectsEventArgs> OnDeSelectAllRhinoObjectHandler;

    private EventHandler<LayerTableEventArgs> OnLayerTableHandler;
    private EventHandler<UndoRedoEventArgs> OnUndoRedo;

    private EventHandler<RhinoModifyObjectAttributesEventArgs> OnRhinoObjectAttributeChangedHandler;

    /// <summary>
    /// Construct AFListenState
    /// </summary>
    public AFListenState(AFContext h)
    {
      IxlaRiaContext = h;

      AddRhinoObjectHandler = OnAddRhinoObject;
      DeleteRhinoObjectHandler = OnDeleteRhinoObject;
      UndeleteRhinoObjectHandler = OnUnDeleteRhinoObject;
      ReplaceRhinoObjectHandler = OnReplaceRhinoObject;
      PurgeRhinoObjectHandler = OnPurgeRhinoObject;
      OnSelectRhinoObjectHandler = OnSelectRhinoObject;
      OnDeSelectRhinoObjectHandler = OnDeSelectRhinoObject;
      OnDeSelectAllRhinoObjectHandler = OnDeSelectAllRhinoObject;

      OnRhinoObjectAttributeChangedHandler = OnRhinoObjectAttributeChanged;

      OnLayerTableHandler = OnLayerTableChanged;
      OnUndoRedo = OnUndoRedoEvent;
    }

    /// <summary>
    /// Only the start of undo recording is used: it stores the Rhino command id on IxlaRiaDoc, and
    /// other undo and redo notifications leave it unchanged.
    /// </summary>
    private void OnUndoRedoEvent(object sender, UndoRedoEventArgs e)
    {
      if (e.IsBeginRecording)
      {
        IxlaRiaDoc.CurrentCommandId = e.CommandId;
      }
    }

    private void OnLayerTableChanged(object sender, LayerTableEventArgs e)
    {
      try
      {
        // Added, Modified and Deleted each either step IxlaRiaDoc's history during a replay or
        // issue the matching command; Undeleted only steps history, and other event types do
        // nothing.
        switch (e.EventType)
        {
          case LayerTableEventType.Added:
            // While the document is replaying undo or redo, the change is mirrored by stepping
            // IxlaRiaDoc's own history instead of issuing a new command, so the replay is not
            // recorded as a fresh action.
            if (e.Document.UndoActive)
            {
              IxlaRiaDoc.Undo();
            }
            else if (e.Document.RedoActive)
            {
              IxlaRiaDoc.Redo();
            }
            else
            {
              // Skips the layer at index 0 whose name matches "Default" in any letter case; a
              // layer named "default" at index 1 still produces a DataSetLayerAdded command.
              if (e.LayerIndex == 0 && e.NewState.Name.Equals("Default", StringComparison.CurrentCultureIgnoreCase))
                return;

              // NewIndex passes the layer table index of the new layer, and InvokeHistory is set
              // on the command arguments.
              var args = new AFCommandArguments
              {
                EventType = AFCommandTypes.DataSetLayerAdded,
                NewIndex = e.LayerIndex,
                InvokeHistory = true,
              };
              IxlaRiaDoc.ExecuteCommand(args);
            }
            break;
          // Same undo, redo or command routing as Added, here issuing DataSetLayerUpdate for the
          // changed layer's index.
          case LayerTableEventType.Modified:
            if (e.Document.UndoActive)
            {
              IxlaRiaDoc.Undo();
            }
            else if (e.Document.RedoActive)
            {
              IxlaRiaDoc.Redo();
            }
            else
            {
              var args = new AFCommandArguments
              {
                EventType = AFCommandTypes.DataSetLayerUpdate,
                NewIndex = e.LayerIndex,
                InvokeHistory = true,
              };
              IxlaRiaDoc.ExecuteCommand(args);
            }
            break;
          // Same routing again, issuing DataSetLayerDelete with the index of the deleted layer.
          case LayerTableEventType.Deleted:
            if (e.Document.UndoActive)
            {
              IxlaRiaDoc.Undo();
            }
            else if (e.Document.RedoActive)
            {
              IxlaRiaDoc.Redo();
            }
            else
            {
              var args = new AFCommandArguments
              {
                EventType = AFCommandTypes.DataSetLayerDelete,
                NewIndex = e.LayerIndex,
                InvokeHistory = true,
              };
              IxlaRiaDoc.ExecuteCommand(args);
            }
            break;
          // Outside undo or redo an undeleted layer produces no command, so only replays reach
          // IxlaRiaDoc here.
          case LayerTableEventType.Undeleted:
            if (e.Document.UndoActive)
            {
              IxlaRiaDoc.Undo();
            }
            else if (e.Document.RedoActive)
            {
              IxlaRiaDoc.Redo();
            }
            break;
          default:
            break;
        }
      }
      catch (global::IxlaRia.Kernel.Types.Exceptions.AFException ex)
      {
        IxlaRiaUtilities.DisplayAFException(ex);
      }
    }

    /// <summary>
    /// Unlike most handlers here, this one has no try block, so an AFException raised here is not
    /// shown through DisplayAFException.
    /// </summary>
    private void OnRhinoObjectAttributeChanged(object sender, RhinoModifyObjectAttributesEventArgs e)
    {
      // The flags are copied before the layer check, so IxlaRiaDoc reflects replay state even when
      // the change is ignored.
      IxlaRiaDoc.UndoActive = e.RhinoObject.Document.UndoActive;
      IxlaRiaDoc.RedoActive = e.RhinoObject.Document.RedoActive;

      // Only a move to another layer counts while tracking: layer 2 to layer 5 is queued, while a
      // change that keeps the layer index does nothing.
      if (e.NewAttributes.LayerIndex != e.OldAttributes.LayerIndex && IxlaRiaDoc.IsTracking())
      {
        // Objects with a record go to the attribute-changed queue with that record; plain objects
        // go to the tracking filter.
        if (e.RhinoObject.Attributes.UserData.Find(typeof(AFRecord)) is AFRecord record)
        {
          IxlaRiaContext.AddRhObjsToAttributeChanged(e.RhinoObject, record);
        }
        else
        {
          IxlaRiaContext.AddRhObjsToTrackingFilter(e.RhinoObject);
        }
      }
    }

    private void OnAddRhinoObject(object sender, RhinoObjectEventArgs e)
    {
      try
      {
        IxlaRiaDoc.UndoActive = e.TheObject.Document.UndoActive;
        IxlaRiaDoc.RedoActive = e.TheObject.Document.RedoActive;

        // Objects already held as model components are ignored before any record is examined.
        if (IxlaRiaDoc.ModelComponents.ContainsComponent(e.TheObject))
          return;

        if (e.TheObject.Attributes.UserData.Find(typeof(AFRecord)) is AFRecord record)
        {
          // A record in any state other than Loaded is marked Copy and queued as a duplicate; a
          // Loaded record is queued as copy-paste.
          if (record.State != RecordState.Loaded)
          {
            record.State = RecordState.Copy;
            IxlaRiaContext.AddRhObjsToDuplicate(e.TheObject, record);
          }
          else
          {
            // Points the record at the newly added object's Id before it is queued.
            record.ComponentId = e.TheObject.Id;
            IxlaRiaContext.AddRhObjsToCopyPaste(e.TheObject, record);
          }
        }
        else
        {
          // Objects without a record are only considered while IxlaRiaDoc is tracking.
          if (IxlaRiaDoc.IsTracking())
          {
            IxlaRiaContext.AddRhObjsToTrackingFilter(e.TheObject);
          }
        }
      }
      catch (global::IxlaRia.Kernel.Types.Exceptions.AFException ex)
      {
        IxlaRiaUtilities.DisplayAFException(ex);
      }
    }

    /// <summary>
    /// Marks a record Deleted only when it holds at least one data set; a component without a
    /// record, or with zero data sets, is left alone.
    /// </summary>
    private void OnDeleteRhinoObject(object sender, RhinoObjectEventArgs e)
    {
      try
      {
        IxlaRiaDoc.UndoActive = e.TheObject.Document.UndoActive;
        IxlaRiaDoc.RedoActive = e.TheObject.Document.RedoActive;
        if (IxlaRiaDoc.ModelComponents.ContainsComponent(e.TheObject))
        {
          if (e.TheObject.Attributes.UserData.Find(typeof(AFRecord)) is AFRecord record)
          {
            if (record.DataSets.Count > 0)
            {
              record.State = RecordState.Deleted;
              IxlaRiaContext.AddComponentToDelete(e.TheObject);
            }
          }
        }
        else
        {
          // A non-component object is checked through each group it belongs to, and each group
          // whose record has data sets is queued for deletion, not the object.
          if (e.TheObject.GroupCount > 0)
          {
            int[] groups = e.TheObject.GetGroupList();
            if (groups != null)
            {
              for (int ii = 0; ii < groups.Length; ii++)
              {
                // Group indices that TryGetGroup cannot resolve are skipped without error.
                if (IxlaRiaUtilities.TryGetGroup(groups[ii], out Group group))
                {
                  if (group.UserData.Find(typeof(AFRecord)) is AFRecord record)
                  {
                    if (record.DataSets.Count > 0)
                    {
                      record.State = RecordState.Deleted;
                      IxlaRiaContext.AddComponentToDelete(group);
                    }
                  }
                }
              }
            }
          }
        }
      }
      catch (global::IxlaRia.Kernel.Types.Exceptions.AFException ex)
      {
        IxlaRiaUtilities.DisplayAFException(ex);
      }
    }

    /// <summary>
    /// A record on the object itself is restored whatever its data set count, and there is no model
    /// component check; group records need at least one data set.
    /// </summary>
    private void OnUnDeleteRhinoObject(object sender, RhinoObjectEventArgs e)
    {
      try
      {
        IxlaRiaDoc.UndoActive = e.TheObject.Document.UndoActive;
        IxlaRiaDoc.RedoActive = e.TheObject.Document.RedoActive;
        if (e.TheObject.Attributes.UserData.Find(typeof(AFRecord)) is AFRecord record)
        {
          record.State = RecordState.UnDeleted;
          IxlaRiaContext.AddRhObjsToUnDelete(e.TheObject, record);
        }
        else
        {
          if (e.TheObject.GroupCount > 0)
          {
            int[] groups = e.TheObject.GetGroupList();
            if (groups != null)
            {
              for (int ii = 0; ii < groups.Length; ii++)
              {
                if (IxlaRiaUtilities.TryGetGroup(groups[ii], out Group group))
                {
                  if (group.UserData.Find(typeof(AFRecord)) is AFRecord rec)
                  {
                    if (rec.DataSets.Count > 0)
                    {
                      rec.State = RecordState.UnDeleted;
                      IxlaRiaContext.AddRhObjsToUnDelete(group, rec);
                    }
                  }
                }
              }
            }
          }
        }
      }
      catch (global::IxlaRia.Kernel.Types.Exceptions.AFException ex)
      {
        IxlaRiaUtilities.DisplayAFException(ex);
      }
    }

    /// <summary>
    /// Only replacements of known model components are queued, as a pair of the old and new
    /// objects; the undo flags come from the event's document.
    /// </summary>
    private void OnReplaceRhinoObject(object sender, RhinoReplaceObjectEventArgs e)
    {
      try
      {
        IxlaRiaDoc.UndoActive = e.Document.UndoActive;
        IxlaRiaDoc.RedoActive = e.Document.RedoActive;

        if (IxlaRiaDoc.ModelComponents.ContainsComponent(e.OldRhinoObject))
        {
          IxlaRiaContext.AddRhObjsToReplace(e.OldRhinoObject, e.NewRhinoObject);
        }
      }
      catch (global::IxlaRia.Kernel.Types.Exceptions.AFException ex)
      {
        IxlaRiaUtilities.DisplayAFException(ex);
      }
    }

    private void OnPurgeRhinoObject(object sender, RhinoObjectEventArgs e)
    {
    }

    /// <summary>
    /// Subscribed to SelectObjects, so the Selected check keeps deselection arguments out of the
    /// select queue; every object in the event is passed at once.
    /// </summary>
    private void OnSelectRhinoObject(object sender, RhinoObjectSelectionEventArgs e)
    {
      try
      {
        if (e.Selected)
        {
          IxlaRiaContext.AddRhObjsToSelect(e.RhinoObjects);
        }
      }
      catch (global::IxlaRia.Kernel.Types.Exceptions.AFException ex)
      {
        IxlaRiaUtilities.DisplayAFException(ex);
      }
    }

    /// <summary>
    /// The mirror of the select handler: only events with Selected false reach the deselect queue.
    /// </summary>
    private void OnDeSelectRhinoObject(object sender, RhinoObjectSelectionEventArgs e)
    {
      try
      {
        if (!e.Selected)
        {
          IxlaRiaContext.AddRhObjsToDeSelect(e.RhinoObjects);
        }
      }
      catch (global::IxlaRia.Kernel.Types.Exceptions.AFException ex)
      {
        IxlaRiaUtilities.DisplayAFException(ex);
      }
    }

    /// <summary>
    /// Raises the context's selection event directly with Rhino's sender, bypassing the queues;
    /// there is no try block here.
    /// </summary>
    private void OnDeSelectAllRhinoObject(object sender, RhinoDeselectAllObjectsEventArgs e)
    {
      var args = new AFSelectionEventArgs
      {
        Type = AFSelectionEventType.DeSelectAll
      };
      IxlaRiaContext.IxlaRiaObjectSelectedEvent(sender, args);
    }

    /// <summary>
    /// Subscribes every handler to the static RhinoDoc and Command events, once however often it is called.
    /// </summary>
    internal void Active()
    {
      // Removing a handler that was never added does nothing, so the first call to Active is
      // unaffected by this step.
      Inactive();
      RhinoDoc.AddRhinoObject += AddRhinoObjectHandler;
      RhinoDoc.DeleteRhinoObject += DeleteRhinoObjectHandler;
      RhinoDoc.ReplaceRhinoObject += ReplaceRhinoObjectHandler;
      RhinoDoc.UndeleteRhinoObject += UndeleteRhinoObjectHandler;
      RhinoDoc.PurgeRhinoObject += PurgeRhinoObjectHandler;

      RhinoDoc.SelectObjects += OnSelectRhinoObjectHandler;
      RhinoDoc.DeselectObjects += OnDeSelectRhinoObjectHandler;
      RhinoDoc.DeselectAllObjects += OnDeSelectAllRhinoObjectHandler;

      RhinoDoc.ModifyObjectAttributes += OnRhinoObjectAttributeChangedHandler;

      RhinoDoc.LayerTableEvent += OnLayerTableHandler;
      // Undo and redo notices come from Command, not RhinoDoc, but follow the same pairing.
      Command.UndoRedo += OnUndoRedo;
    }

    /// <summary>
    /// Removes every subscription made by Active, after which no further events reach this
    /// instance's handlers; calling it while unsubscribed has no effect.
    /// </summary>
    internal void Inactive()
    {
      RhinoDoc.AddRhinoObject -= AddRhinoObjectHandler;
      RhinoDoc.DeleteRhinoObject -= DeleteRhinoObjectHandler;
      RhinoDoc.ReplaceRhinoObject -= ReplaceRhinoObjectHandler;
      RhinoDoc.UndeleteRhinoObject -= UndeleteRhinoObjectHandler;
      RhinoDoc.PurgeRhinoObject -= PurgeRhinoObjectHandler;

      RhinoDoc.SelectObjects -= OnSelectRhinoObjectHandler;
      RhinoDoc.DeselectObjects -= OnDeSelectRhinoObjectHandler;
      RhinoDoc.DeselectAllObjects -= OnDeSelectAllRhinoObjectHandler;

      RhinoDoc.ModifyObjectAttributes -= OnRhinoObjectAttributeChangedHandler;

      RhinoDoc.LayerTableEvent -= OnLayerTableHandler;
      Command.UndoRedo -= OnUndoRedo;
    }
  }
}
