/*
 * Lists the aggregate expression kinds, each tagged with a Description whose text is "=" followed
 * by the member name, such as "=Sum" for Sum.
 */
using System;
using System.ComponentModel;

namespace IxlaRia.UI.Types
{
    [Serializable]
    public enum ExpressionType
    {
        [Description("=None")]
        None,
        [Description("=Error")]
        Error,
        [Description("=Average")]
        Average,
        [Description("=Count")]
        Count,
        [Description("=GeoMean")]
        GeoMean,
        [Description("=Min")]
        Min,
        [Description("=Max")]
        Max,
        [Description("=Sum")]
        Sum,
        [Description("=Var")]
        Var
    }
    
}
