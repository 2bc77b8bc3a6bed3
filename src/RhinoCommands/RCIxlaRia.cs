/*
 * Defines the plug-in's main command. Constructing it initializes the plug-in and registers the
 * main and categories docking panels. Running it opens the main panel and binds the plug-in
 * document to the Rhino document the command ran in.
 */
using System;
using System.Runtime.InteropServices;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.UI.Panels;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using IxlaRia.Lang.Enum;

namespace IxlaRia.RhinoCommands
{
    [Guid("44f7521b-284a-49ee-bcf6-1c80c75db821")]
    public class RCIxlaRia : Command
    {
    #region Constructors

    /// <summary>
    /// IxlaRia.Init runs before the panels are registered, and their titles come from
    /// GetTranslationString.
    /// </summary>
    public RCIxlaRia()
    {
      // Stored first so that Instance, which AFCommandIds.Get reads, is set as soon as
      // construction starts.
      instance = this;

      // Initialize.
      IxlaRia.Init();

      // Register main docking panel.
      Panels.RegisterPanel(PlugIn,
        typeof(AFPanel),
        IxlaRia.GetTranslationString(AF_Lang_Constant.IXLARIA),
        Properties.Resources.IxlaRia);

     // Register categories editing panel. 
      Panels.RegisterPanel(PlugIn,
        typeof(AFCPanel),
        IxlaRia.GetTranslationString(AF_Lang_Constant.CATEGORIES),
        Properties.Resources.IxlaRia);

      // Name command.
      AFEnglishName = RCNames.IxlaRia.ToString();

    }

    #endregion

    #region Properties

    public static RCIxlaRia Instance
    {
      get { return instance; }
    }

    
    public override string EnglishName
    {
      get { return AFEnglishName; }
    }

    /// <summary>
    /// Returns the English name whatever the language setting is.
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

    /// <summary>
    /// Binding RhinoDocument here matters for undo, because RCAbstract.RegisterUndoEvent adds its
    /// record to IxlaRia.IxlaRiaDoc.RhinoDocument.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Display panel.
      Panels.OpenPanel(AFPanel.PanelId);

      // Update Rhino document.
      IxlaRia.IxlaRiaDoc.RhinoDocument = doc;

      return Result.Success;
    }


    #endregion

    #region Fields

    /// <summary>Instance of this command. </summary>
    static RCIxlaRia instance;

    /// <summary>Command name. </summary>
    string AFEnglishName;

    #endregion
  }

}
