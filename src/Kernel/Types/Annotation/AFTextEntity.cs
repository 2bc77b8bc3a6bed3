using System;
using Grasshopper.Kernel.Geometry.Extent;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace IxlaRia.Kernel.Types.Annotation
{
  /// <summary>
  /// This class is a temporal class to let us create and maintain
  /// legacy text entity types
  /// </summary>
  [Serializable]
  public class AFTextEntity : TextEntity
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AFTextEntity"/> class.
    /// </summary>
    public AFTextEntity()
      :base()
    {

    }

    /// <summary>
    /// The serialization constructor passes straight to TextEntity so that [Serializable]
    /// round-trips work.
    /// </summary>
    protected AFTextEntity(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
     : base(info, context)
    {
    }


  }
}
