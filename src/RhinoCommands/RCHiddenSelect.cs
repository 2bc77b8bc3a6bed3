using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;

namespace IxlaRia.RhinoCommands
{
    /// <summary>
    /// Hidden command that selects queued model objects; being hidden keeps it off normal command
    /// lists.
    /// </summary>
    [Guid("A3834458-E805-438C-8FC0-7987B71B0DA2"), CommandStyle(Style.Hidden)]

    public class RCHiddenSelect : Command
    {
        /// <summary>
        /// Filled by other code before the command runs; empty until then.
        /// </summary>
        public static ConcurrentQueue<Guid> ObjectsToSelect { get; set; } = new ConcurrentQueue<Guid>();

        static RCHiddenSelect _instance;

        public RCHiddenSelect()
        {
            _instance = this;
        }

        ///<summary>The only instance of the RCHiddenSelect command.</summary>
        public static RCHiddenSelect Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The command name as it appears on the Rhino command line.
        /// </summary>
        public override string EnglishName
        {
            get { return RCNames.AF_HiddenSelect.ToString(); }
        }

        public override string LocalName
        {
            get
            {
                var currentLanguageId = Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier;
                return RCNames.AF_HiddenSelect.ToString();
            }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                List<Guid> selectObjs = new List<Guid>();
                // Enumerating leaves the queue unchanged, so the same ids are selected again on
                // every run until another part of the code dequeues them.
                foreach (var id in ObjectsToSelect)
                {
                    // Only ids the IxlaRia document knows as model components are selected; other
                    // ids are skipped.
                    if (IxlaRia.IxlaRiaDoc.ModelComponents.ContainsComponentId(id))
                    {
                        selectObjs.Add(id);
                    }
                }
                doc.Objects.Select(selectObjs, true);
                return Result.Success;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
