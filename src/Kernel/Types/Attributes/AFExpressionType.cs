/*
 * Two serializable enums whose members carry Description attributes: aggregate function names for
 * expressions, and filter operators paired with their symbols.
 */
using System;
using System.ComponentModel;

namespace IxlaRia.Kernel.Types.Attributes
{
    [Serializable]
    public enum AFExpressionType
    {
        [Description("None")]
        None,
        [Description("Average")]
        Average,
        [Description("GeoMean")]
        GeoMean,
        [Description("Min")]
        Min,
        [Description("Max")]
        Max,
        [Description("Sum")]
        Sum,
        [Description("Var")]
        Var
    }

    /// <summary>
    /// Filter comparisons; each Description holds the operator symbol, with % for LIKE.
    /// </summary>
    [Serializable]
    internal enum AFFilterExpressionType
    {
        [Description("%")]
        LIKE,
        [Description("=")]
        EQUALS,
        [Description("<")]
        SMALLER,
        [Description(">")]
        GREATER
    }
}
