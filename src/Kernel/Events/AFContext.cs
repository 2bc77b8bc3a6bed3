/*
 * Relays host, data, escape-key and selection events to subscribers, and holds the Rhino
 * components gathered for each kind of object event until they are cleared. The internal Add
 * methods fill these collections. Selection events empty the matching lists before subscribers
 * run. Records subscribed through RecordSubscribe add themselves to a private copy list when they
 * raise a TreeCopy event. ClearRhinoObjEvents empties every pending collection, and CleanContext
 * also drops the copied records.
 */
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.Records;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxlaRia.Kernel.Events {
	public class AFContext {
		/// <summary>
		/// These are the pending components for each kind of object event. Each dictionary pairs a
		/// component with its record, except the replace map, which pairs an old component with its
		/// new one.
		/// </summary>
		internal Dictionary<ModelComponent, AFRecord> DuplicateRhinoObjectEventList;
		internal Dictionary<ModelComponent, AFRecord> CopyPasteRhinoObjectEventList;
		internal Dictionary<ModelComponent, ModelComponent> ReplaceRhinoObjectEventList;
		internal List<ModelComponent> TrackingRhinoObjectEventList;
		internal Dictionary<ModelComponent, AFRecord> AttributeChangeRhinoObjectEventList;
		/// <summary>
		/// This map is keyed by component Id, not by component, so two instances that share an Id
		/// count as one pending delete.
		/// </summary>
		internal Dictionary<Guid, ModelComponent> DeleteRhinoObjectEventList;
		internal Dictionary<ModelComponent, AFRecord> UnDeleteRhinoObjectEventList;
		internal List<ModelComponent> SelectRhinoEventList;
		internal List<ModelComponent> DeSelectRhinoEventList;
		/// <summary>
		/// This list holds the records collected from TreeCopy events. Only CleanContext empties
		/// it; ClearRhinoObjEvents leaves it as it is.
		/// </summary>
		readonly List<IAFRecord> RecordCopy;

		public event AFEvent.HostEventHandler IxlaRiaHostEvent;
		public event AFEvent.DataEventHandler IxlaRiaDataEvent;
		public event AFEvent.RhinoObjectSelectionEventHandler AFObjectSelected;
		public event AFEvent.RhinoEscapeKeyEventHandler RhinoEscapeKeyEvent;

		public AFContext() {
			RecordCopy = new List<IAFRecord>();
			DuplicateRhinoObjectEventList = new Dictionary<ModelComponent, AFRecord>();
			CopyPasteRhinoObjectEventList = new Dictionary<ModelComponent, AFRecord>();
			SelectRhinoEventList = new List<ModelComponent>();
			DeSelectRhinoEventList = new List<ModelComponent>();
			ReplaceRhinoObjectEventList = new Dictionary<ModelComponent, ModelComponent>();
			DeleteRhinoObjectEventList = new Dictionary<Guid, ModelComponent>();
			UnDeleteRhinoObjectEventList = new Dictionary<ModelComponent, AFRecord>();
			TrackingRhinoObjectEventList = new List<ModelComponent>();
			AttributeChangeRhinoObjectEventList = new Dictionary<ModelComponent, AFRecord>();
		}

		/// <summary>
		/// With no subscriber, the null-conditional call makes this a no-op.
		/// </summary>
		public void HostEvent(object sender, AFHostEventArgs e) {
			IxlaRiaHostEvent?.Invoke(sender, e);
		}

		public void DataEvent(object sender, AFTransactionEventArgs e) {
			IxlaRiaDataEvent?.Invoke(sender, e);
		}

		public void EscapeKeyEvent(object sender, EventArgs e) {
			RhinoEscapeKeyEvent?.Invoke(sender, e);
		}

		/// <summary>
		/// With no subscriber, nothing is cleared or raised. A null e is thrown and caught below,
		/// so callers get an AFException. Select empties only the select list, DeSelect empties
		/// only the deselect list, and DeSelectAll empties both. Any other type does nothing.
		/// </summary>
		public void IxlaRiaObjectSelectedEvent(object sender, AFSelectionEventArgs e) {
			try {
				if (e != null) {
					if (AFObjectSelected != null) {
						switch (e.Type) {
							case AFSelectionEventType.Select:
								// clear all old selections
								SelectRhinoEventList.Clear();
								AFObjectSelected?.Invoke(sender, e);
								break;
							case AFSelectionEventType.DeSelect:
								// clear all old deselections
								DeSelectRhinoEventList.Clear();
								AFObjectSelected?.Invoke(sender, e);
								break;
							case AFSelectionEventType.DeSelectAll:
								// clear all old selections and deselections
								SelectRhinoEventList.Clear();
								DeSelectRhinoEventList.Clear();
								AFObjectSelected?.Invoke(sender, e);
								break;
						}
					}
				}
				else {
					throw new ArgumentNullException("e", IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Exception.ArgumentNullException));
				}
			}
			catch (ArgumentNullException ex) {
				throw new AFException(ex);
			}
		}

		/// <summary>
		/// Subscribing the same record twice attaches the handler twice, so each of its TreeCopy
		/// events is stored twice in RecordCopy.
		/// </summary>
		public void RecordSubscribe(IAFRecord record) {
			if (record != null) {
				record.OnIxlaRiaRecordEvent += OnRecordEvents;
			}
			else {
				throw new AFException(AFExceptionCode.Warning, IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Exception.RecordIsNullNoSubscription));
			}
		}

		/// <summary>
		/// Only TreeCopy events are kept; all other record event types are ignored.
		/// </summary>
		void OnRecordEvents(object sender, AFRecordEventArgs RE) {
			switch (RE.Type) {
				case AFRecordEventType.TreeCopy:
					RecordCopy.Add(RE.Record);
					break;
				default:
					break;
			}
		}

		internal void AddRhObjsToSelect(RhinoObject[] rhObjs) {
			try {
				SelectRhinoEventList.AddRange(rhObjs);
			}
			catch (Exception e) {
				throw new AFException(e);
			}
		}

		internal void AddRhObjsToDeSelect(RhinoObject[] rhObjs) {
			try {
				DeSelectRhinoEventList.AddRange(rhObjs);
			}
			catch (Exception e) {
				throw new AFException(e);
			}
		}

		/// <summary>
		/// When the Id is already pending, this keeps the first entry and returns false, so callers
		/// can tell a new delete from a repeated one.
		/// </summary>
		internal bool AddComponentToDelete(ModelComponent component) {
			try {
				if (!DeleteRhinoObjectEventList.ContainsKey(component.Id)) {
					DeleteRhinoObjectEventList.Add(component.Id, component);
					return true;
				}
				else {
					return false;
				}
			}
			catch (ArgumentNullException e) {
				throw new AFException(e);
			}
			catch (ArgumentException e) {
				throw new AFException(e);
			}
		}

		internal bool AddRhObjsToUnDelete(ModelComponent component, AFRecord record) {
			try {
				// The duplicate test scans the keys by Id in a linear pass, because the dictionary
				// is keyed by component rather than by Id.
				if (!UnDeleteRhinoObjectEventList.Keys.Any(c => c.Id == component.Id)) {
					UnDeleteRhinoObjectEventList.Add(component, record);
					return true;
				}
				else {
					return false;
				}
			}
			catch (Exception e) {
				throw new AFException(e);
			}
		}

		internal void AddRhObjsToReplace(RhinoObject oldObj, RhinoObject newObj) {
			try {
				// Dictionary.Add throws when the old object is already present; the catch wraps
				// that into an AFException.
				ReplaceRhinoObjectEventList.Add(oldObj, newObj);
			}
			catch (Exception e) {
				throw new AFException(e);
			}
		}

		internal void AddRhObjsToDuplicate(RhinoObject rhObj, AFRecord record) {
			try {
				DuplicateRhinoObjectEventList.Add(rhObj, record);
			}
			catch (Exception e) {
				throw new AFException(e);
			}
		}

		internal void AddRhObjsToCopyPaste(RhinoObject rhObj, AFRecord record) {
			try {
				// Only null and overflow exceptions are wrapped here, so a duplicate key's
				// ArgumentException reaches the caller unwrapped.
				CopyPasteRhinoObjectEventList.Add(rhObj, record);
			}
			catch (ArgumentNullException e) {
				throw new AFException(e);
			}
			catch (OverflowException e) {
				throw new AFException(e);
			}
		}

		internal void AddRhObjsToTrackingFilter(RhinoObject rhObj) {
			// This is a list, so the same object can be tracked more than once.
			TrackingRhinoObjectEventList.Add(rhObj);
		}

		internal void AddRhObjsToAttributeChanged(RhinoObject rhObj, AFRecord record) {
			try {
				AttributeChangeRhinoObjectEventList.Add(rhObj, record);
			}
			catch (ArgumentNullException e) {
				throw new AFException(e);
			}
			catch (OverflowException e) {
				throw new AFException(e);
			}
		}

		/// <summary>
		/// Empties every pending event collection but keeps RecordCopy and all event subscriptions.
		/// </summary>
		internal void ClearRhinoObjEvents() {
			DeSelectRhinoEventList.Clear();
			SelectRhinoEventList.Clear();
			ReplaceRhinoObjectEventList.Clear();
			DeleteRhinoObjectEventList.Clear();
			UnDeleteRhinoObjectEventList.Clear();
			DuplicateRhinoObjectEventList.Clear();
			CopyPasteRhinoObjectEventList.Clear();
			TrackingRhinoObjectEventList.Clear();
			AttributeChangeRhinoObjectEventList.Clear();
		}

		/// <summary>
		/// Full reset: the pending object events plus the records gathered from TreeCopy.
		/// </summary>
		internal void CleanContext() {
			ClearRhinoObjEvents();
			RecordCopy.Clear();
		}
	}

	public class AFHostEventArgs : EventArgs {
		public AFHostEventType EventType { get; set; }
	}
}
