/*
 * Sets the value of one property on an element, converting the incoming data to the property's
 * base type, and restores the previous value on undo. Execute finds the category, element and
 * property by id, converts CmdArgs.NewData through TryParse and applies the result with
 * ChangeValue. UnExecute finds the same property and applies CmdArgs.OldData as it is, without
 * conversion. Both return a PropertyUpdateValue event that also passes on CmdArgs.IsUIUpdate. A
 * failed lookup or a failed conversion throws AFException and leaves the value unchanged.
 */
using IxlaRia.Kernel.IxlaRiaDocument;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;
using System;

namespace IxlaRia.Kernel.Commands
{
    internal class PropertyUpdateValue : IxlaRiaAbstractCommand
    {
        #region Constructors

        internal PropertyUpdateValue(AFDataSetMap dataSetMap, IAFCommandArguments cmdArgs, Rhino.RhinoDoc doc) : base(dataSetMap, cmdArgs, doc)
        {
        }
        #endregion //Constructors

        #region Methods

        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                var category = IxlaRia.IxlaRiaDoc.GetCategory(CmdArgs.CategoryId);
                if (category != null)
                {
                    if (category.TryGetElement(CmdArgs.ElementId, out var element))
                    {
                        if (element.TryGetProperty(CmdArgs.PropertyId, out var prop))
                        {
                            // The target type comes from the property's own type, so the same
                            // input can succeed on one property and fail on another. For example,
                            // "2" becomes the integer 2 for an Integer property, but it fails for
                            // a Boolean property, where only 0 and 1 are mapped.
                            if (TryParse(CmdArgs.NewData, prop.PropertyType.BaseType, out var newValue))
                            {
                                prop.ChangeValue(newValue);
                                return new AFTransactionEventArgs
                                {
                                    IsUIUpdate = CmdArgs.IsUIUpdate,
                                    EventType = AFDataEventType.PropertyUpdateValue,
                                    Id1 = category.Id,
                                    Id2 = element.Id,
                                    DataSetName = prop.Name
                                };
                            }
                            else
                            {
                                // A null NewData never reaches this point, because TryParse treats
                                // null as a valid cleared value.
                                throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                                    AF_Lang_Exception.PropertyValueOfWrongType, new string[2] { CmdArgs.NewData.ToString(), prop.Name }));
                            }
                        }
                        else
                        {
                            throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                                         AF_Lang_Exception.PropertyIdNotInElement, new string[2] { CmdArgs.PropertyId.ToString(), element.Name }));
                        }
                    }
                    else
                    {
                        throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                          AF_Lang_Exception.ElementWithIdNotInCategory, new string[2] { CmdArgs.ElementId.ToString(), category.Name }));
                    }
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                     AF_Lang_Exception.CategoryIdDoesNotExist, new string[1] { CmdArgs.CategoryId.ToString() }));
                }
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (AFException)
            {
                throw;
            }
        }

        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                var category = IxlaRia.IxlaRiaDoc.GetCategory(CmdArgs.CategoryId);
                if (category != null)
                {
                    if (category.TryGetElement(CmdArgs.ElementId, out var element))
                    {
                        if (element.TryGetProperty(CmdArgs.PropertyId, out var prop))
                        {
                            // OldData skips TryParse, so whatever object it holds, including null,
                            // becomes the value directly.
                            prop.ChangeValue(CmdArgs.OldData);
                            return new AFTransactionEventArgs
                            {
                                IsUIUpdate = CmdArgs.IsUIUpdate,
                                EventType = AFDataEventType.PropertyUpdateValue,
                                Id1 = category.Id,
                                Id2 = element.Id,
                                DataSetName = prop.Name
                            };
                        }
                        else
                        {
                            throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                                         AF_Lang_Exception.PropertyIdNotInElement, new string[2] { CmdArgs.PropertyId.ToString(), element.Name }));
                        }
                    }
                    else
                    {
                        throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                          AF_Lang_Exception.ElementWithIdNotInCategory, new string[2] { CmdArgs.ElementId.ToString(), category.Name }));
                    }
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                     AF_Lang_Exception.CategoryIdDoesNotExist, new string[1] { CmdArgs.CategoryId.ToString() }));
                }
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Converts value to the .NET type that matches type and reports whether that worked. A
        /// null value yields null and true for every base type, so a property can always be
        /// cleared. The integer, double and date cases parse value.ToString() with the current
        /// culture, as the .NET TryParse overloads without a format provider do.
        /// </summary>
        private static bool TryParse(object value, Types.Categories.AFPropertyBaseType type, out object newValue)
        {
            if (value != null)
            {
                switch (type)
                {
                    case Types.Categories.AFPropertyBaseType.Boolean:
                        // Accepts "true" or "false" in any casing, and as a fallback the integers
                        // 0 and 1. "1" gives true, while "2" parses as an int but matches neither
                        // branch and falls through to failure.
                        if (bool.TryParse(value.ToString(), out bool bResult))
                        {
                            newValue = bResult;
                            return true;
                        }
                        else if (int.TryParse(value.ToString(), out int nResult))
                        {
                            if (nResult == 0)
                            {
                                newValue = false;
                                return true;
                            }
                            else if (nResult == 1)
                            {
                                newValue = true;
                                return true;
                            }
                        }
                        break;
                    case Types.Categories.AFPropertyBaseType.Colour:
                        // An AFColour object is taken as it is. Only a string is handed to
                        // AFColour.TryParse, so other types, such as an int, fail without any
                        // attempt at conversion.
                        if (value is AFColour aFColour)
                        {
                            newValue = aFColour;
                            return true;
                        }
                        else if (value is string colString && AFColour.TryParse(colString, out AFColour col))
                        {
                            newValue = col;
                            return true;
                        }
                        break;
                    case Types.Categories.AFPropertyBaseType.DateTime:
                        if (DateTime.TryParse(value.ToString(), out DateTime dTime))
                        {
                            newValue = dTime;
                            return true;
                        }
                        break;
                    case Types.Categories.AFPropertyBaseType.Double:
                        if (double.TryParse(value.ToString(), out double dbl))
                        {
                            newValue = dbl;
                            return true;
                        }
                        break;
                    case Types.Categories.AFPropertyBaseType.Integer:
                        // "2.5" fails here because int.TryParse rejects a fractional part. Values
                        // outside the Int32 range, such as "3000000000", fail as well.
                        if (int.TryParse(value.ToString(), out int integer))
                        {
                            newValue = integer;
                            return true;
                        }
                        break;
                    case Types.Categories.AFPropertyBaseType.String:
                        // An empty string is stored as null rather than as "". This case always
                        // returns true.
                        if (!string.IsNullOrEmpty(value.ToString()))
                        {
                            newValue = value.ToString();
                            return true;
                        }
                        newValue = null;
                        return true;
                    // A base type without its own case makes the conversion fail, which Execute
                    // reports as a value of the wrong type.
                    default:
                        break;
                }
                // Every case that breaks out of the switch ends here as a failed conversion.
                newValue = null;
                return false;
            }
            newValue = null;
            return true;
        }
        #endregion //Methods
    }
}
