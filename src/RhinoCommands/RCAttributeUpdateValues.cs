/*
 * Runs an attribute value update without prompting. The static NewValues and IsUIUpdate must be
 * set before the hidden command runs, because RunCommand reads them and passes them, along with
 * the shared data set and attribute selection, to IxlaRiaDoc.ExecuteCommand, then registers undo.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Grasshopper;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel;
using IxlaRia.Lang.Enum;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types;

namespace IxlaRia.RhinoCommands
{
    [CommandStyle(Style.Hidden)]
    [System.Runtime.InteropServices.Guid("59BD2144-1A82-4DF6-B7D6-27A0AC9B39B9")]
    public class RCAttributeUpdateValues : RCAbstract
    {
        private static RCAttributeUpdateValues instance;
        /// <summary>
        /// New values keyed by Guid; static, so whatever sets them shares them with the command,
        /// which passes them on as they are.
        /// </summary>
        internal static Dictionary<Guid, object> NewValues { get; set; }
        public static RCAttributeUpdateValues Instance => instance;
        public RCAttributeUpdateValues()
        {
            AFEnglishName = RCNames.AF_AttributeUpdateValues.ToString();
            instance = this;
        }
        /// <summary>
        /// Passed through to the arguments unchanged; false unless a caller sets it.
        /// </summary>
        internal static bool IsUIUpdate { get; set; } = false;
        protected override Result RunCommand(
          RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            try
            {
                AFCommandArguments args = new AFCommandArguments
                {
                    EventType = AFCommandTypes.AttributeUpdateValues,
                    DictNew = NewValues,
                    AttributeName = RCAbstract.SelectedAttributeName,
                    DataSetName = RCAbstract.SelectedDataSetName,
                    IsUIUpdate = IsUIUpdate
                };
                IxlaRia.IxlaRiaDoc.ExecuteCommand(args);
                RegisterUndoEvent();
                return Result.Success;
            }
            catch (AFException afe)
            {
                // Only AFException is handled: it is shown to the user and the command ends with
                // Failure.
                IxlaRiaUtilities.DisplayAFException(afe);
                return Result.Failure;
            }
        }
    }
}
