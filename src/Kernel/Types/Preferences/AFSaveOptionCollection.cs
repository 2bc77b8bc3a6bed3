/*
 * A string list that starts out holding the two save targets, File and User.
 */
using System.Collections.Generic;

namespace IxlaRia.Kernel.Types.Preferences
{
  public class AFSaveOptionCollection : List<string>
  {
    public AFSaveOptionCollection()
    {
      this.Add("File");
      this.Add("User");
    }


  }
}
