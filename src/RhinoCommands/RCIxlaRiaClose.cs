/*
 * Defines the command that closes the plug-in's main panel, returning Success after closing it or
 * Cancel when the panel is not open.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.RhinoCommands;
using IxlaRia.UI.Panels;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using IxlaRia.Lang.Enum;

namespace IxlaRia.RhinoCommands
{
  /// <summary>
  /// Derives from RCAbstract but registers no undo record; AF_Close has no arm in Description, so
  /// its description is the UnknownCommand text.
  /// </summary>
  [System.Runtime.InteropServices.Guid("84F0C300-1BDF-4B7B-B729-305F0167468E")]
  public class RCIxlaRiaClose : RCAbstract
  {
    #region Constructors

    public RCIxlaRiaClose()
    {
      // The static Instance always refers to the most recently constructed command.
      Instance = this;

      AFEnglishName = RCNames.AF_Close.ToString();
    }

    #endregion

    #region Properties

    public static RCIxlaRiaClose Instance { get; private set; }

    public override string EnglishName
    {
      get { return AFEnglishName; }
    }

    /// <summary>
    /// Like RCIxlaRia, returns the English name whatever the language setting is.
    /// </summary>
    public override string LocalName

    {
      get
      {
        var id = Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier;
        
        return AFEnglishName;
      }
    }

    #endregion

    #region Methods

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Close the panel if it is open.
      if (Panels.GetOpenPanelIds().Any(i => i == AFPanel.PanelId))
      {
        Panels.ClosePanel(AFPanel.PanelId);
        return Result.Success;
      }
      else return Result.Cancel;
    }

    #endregion

  }
}
