/*
 * Defines a hidden command that applies the pending transaction held in the static TransArgs field
 * to IxlaRiaDoc and records it as one Rhino undo step.
 */
using System;
using System.Runtime.InteropServices;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.UI.Panels;
using IxlaRia.Kernel.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using IxlaRia.Lang.Enum;

namespace IxlaRia.RhinoCommands
{
  [Guid("6F141299-6C8E-4F94-882A-AEABA74514DF")]
  [CommandStyle(Style.Hidden)]
  public class RCIxlaRiaBake : RCAbstract
  {
    #region Constructors

    public RCIxlaRiaBake()
    {
      AFEnglishName = RCNames.AF_Bake.ToString();
    }

    #endregion

    #region Properties

    public override string EnglishName
    {
      get { return AFEnglishName; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// With no pending TransArgs it prints a failure prompt and returns Failure; otherwise it
    /// executes, prints and then registers undo, so the undo record always follows an applied
    /// change.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      try
      {
        if (TransArgs != null)
        {
          IxlaRia.IxlaRiaDoc.ExecuteTransaction(TransArgs);
          RhinoApp.WriteLine(
            IxlaRia.GetTranslationString(
              RC_Lang_CommandPrompt.IxlaRiaBake));
          RegisterUndoEvent();
          return Result.Success;
        }
        RhinoApp.WriteLine(
          IxlaRia.GetTranslationString(
            RC_Lang_CommandPrompt.IxlaRiaBakeFailed));
        return Result.Failure;
      }
      catch (AFException afException)
      {
        // An AFException from the transaction or from RegisterUndoEvent is shown and reported as
        // Failure; if registration failed, the transaction has already run.
        IxlaRiaUtilities
          .DisplayAFException(afException);
        return Result.Failure;
      }
    }

    #endregion

    #region Fields

    /// <summary>
    /// Set outside this class before the command runs; being static, one pending transaction is
    /// shared by every instance.
    /// </summary>
    internal static AFTransactionEventArgs TransArgs;

    #endregion
  }
}
