/*
 * Writes the document's active property types, its categories with their elements and properties,
 * and a given list of data sets into XML nodes, and reads such nodes back into IxlaRia.IxlaRiaDoc.
 * Writers build nested nodes with indexed element names such as PT_0, CAT_0, ELEM_0 and PROP_0.
 * Readers walk child elements in order and ignore those names. At every level, items are matched
 * by NAME, and each item read is appended to transArgs.ImportElements with a flag saying whether
 * it already existed. ReadProperties looks up property types in the document, so ReadPropertyTypes
 * must run before ReadCategories for types the file introduces.
 */
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace IxlaRia.Kernel.Utilities
{
    /// <summary>
    /// Serialises and restores property types, categories, elements, properties and data sets of
    /// IxlaRia.IxlaRiaDoc to and from XML nodes. On import, an item whose name already exists is
    /// kept as it is and recorded as existing rather than overwritten.
    /// </summary>
    internal class IxlaRiaXML
    {
        /// <summary>
        /// Emits one PT_n child per active property type. The counter i only keeps element names
        /// unique, because ReadPropertyTypes and the XPath lookup in ReadProperties both ignore the
        /// element name. An empty type list gives an empty PROPERTY_TYPES node.
        /// </summary>
        internal static XmlNode WritePropertyTypes(XmlDocument doc)
        {
            try
            {
                int i = 0;

                XmlNode propertyTypesNode = doc.CreateElement("PROPERTY_TYPES");

                foreach (AFPropertyType propertyType in IxlaRia.IxlaRiaDoc.ListAllActivePropertyTypes())
                {
                    // The index is formatted with IxlaRia.CI so the element name does not depend
                    // on the machine culture.
                    XmlNode typeNode = doc.CreateElement("PT_" + i.ToString(IxlaRia.CI));

                    XmlAttribute nameAtt = doc.CreateAttribute("NAME");
                    nameAtt.Value = propertyType.Name;
                    typeNode.Attributes.Append(nameAtt);

                    XmlAttribute idAtt = doc.CreateAttribute("ID");
                    // The ID written here is the value that PROP_n nodes refer to through
                    // PROPERTY_TYPE_ID.
                    idAtt.Value = propertyType.Id.ToString();
                    typeNode.Attributes.Append(idAtt);

                    XmlAttribute baseTypeAtt = doc.CreateAttribute("BASETYPE");
                    // The base type is stored as its enum name, so ReadPropertyTypes can turn it
                    // back with Enum.Parse, ignoring case.
                    baseTypeAtt.Value = propertyType.BaseType.ToString();
                    typeNode.Attributes.Append(baseTypeAtt);

                    propertyTypesNode.AppendChild(typeNode);

                    i++;
                }

                return propertyTypesNode;
            }
            catch (AFException)
            {
                // An AFException is rethrown unchanged so that the general catch below does not
                // wrap it a second time.
                throw;
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Matching is by NAME only: an existing type with the same name is kept even when its ID
        /// or base type differ from the file. The types created are listed in transArgs.
        /// </summary>
        internal static void ReadPropertyTypes(XmlNode node, ref AFTransactionEventArgs transArgs)
        {
            try
            {
                int index = 0;
                foreach (XmlElement element in node)
                {
                    string name = element.GetAttribute("NAME");
                    // A name that already exists is skipped entirely and nothing is recorded for
                    // it in transArgs. Categories, elements and properties, by contrast, record
                    // existing items with true.
                    if (!IxlaRia.IxlaRiaDoc.ContainsPropertyType(name))
                    {
                        // A malformed ID, or a BASETYPE that is not an AFPropertyBaseType name,
                        // throws here; the general catch then wraps it in AFException.
                        Guid id = Guid.Parse(element.GetAttribute("ID"));
                        AFPropertyBaseType baseType = (AFPropertyBaseType)Enum.Parse(typeof(AFPropertyBaseType), element.GetAttribute("BASETYPE"), true);
                        // The new type is recorded with false, meaning it did not exist before the
                        // import.
                        transArgs.ImportElements.Add(new Tuple<object, bool>(IxlaRia.IxlaRiaDoc.NewPropertyType(name, id, baseType), false));
                    }
                    index++;
                }
            }
            catch (AFException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Each CAT_n node carries NAME, ID and a hex COLOUR and holds ELEM_n children, which in
        /// turn hold PROP_n children. This nesting is the shape ReadCategories, ReadElements and
        /// ReadProperties walk.
        /// </summary>
        internal static XmlNode WriteCategories(XmlDocument doc)
        {
            try
            {
                int i = 0;
                XmlNode categoriesNode = doc.CreateElement("CATEGORIES");
                foreach (AFCategory category in IxlaRia.IxlaRiaDoc.ListAllActiveCategories())
                {
                    XmlNode catNode = doc.CreateElement("CAT_" + i.ToString(IxlaRia.CI));

                    XmlAttribute nameAtt = doc.CreateAttribute("NAME");
                    nameAtt.Value = category.Name;
                    catNode.Attributes.Append(nameAtt);

                    XmlAttribute idAtt = doc.CreateAttribute("ID");
                    idAtt.Value = category.Id.ToString();
                    catNode.Attributes.Append(idAtt);

                    XmlAttribute colorAtt = doc.CreateAttribute("COLOUR");
                    // The colour is written as hex text, which ReadCategories parses back with
                    // ColorTranslator.FromHtml.
                    colorAtt.Value = category.Colour.ToHex();
                    catNode.Attributes.Append(colorAtt);

                    WriteElements(doc, catNode, category);

                    categoriesNode.AppendChild(catNode);
                    i++;
                }
                return categoriesNode;
            }
            catch (AFException)
            {
                // Only AFException is caught here. WriteElements and WriteProperties turn
                // ArgumentException into AFException themselves, and any other exception
                // propagates unchanged.
                throw;
            }
        }

        /// <summary>
        /// Numbering restarts at ELEM_0 for each category, so the same element names repeat under
        /// different CAT_n nodes.
        /// </summary>
        private static void WriteElements(XmlDocument doc, XmlNode parent, AFCategory category)
        {
            try
            {
                int i = 0;
                foreach (AFElement element in category.Elements.Values)
                {
                    XmlNode elemNode = doc.CreateElement("ELEM_" + i.ToString(IxlaRia.CI));

                    XmlAttribute nameAtt = doc.CreateAttribute("NAME");
                    nameAtt.Value = element.Name;
                    elemNode.Attributes.Append(nameAtt);

                    XmlAttribute idAtt = doc.CreateAttribute("ID");
                    idAtt.Value = element.Id.ToString();
                    elemNode.Attributes.Append(idAtt);

                    XmlAttribute colorAtt = doc.CreateAttribute("COLOUR");
                    colorAtt.Value = element.Colour.ToHex();
                    elemNode.Attributes.Append(colorAtt);

                    WriteProperties(doc, elemNode, element);

                    parent.AppendChild(elemNode);
                    i++;
                }
            }
            catch (ArgumentException e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Each property is written with its type's ID rather than its name. ReadProperties turns
        /// that ID back into a name through the PROPERTY_TYPES section of the same XML document.
        /// </summary>
        private static void WriteProperties(XmlDocument doc, XmlNode parent, AFElement element)
        {
            try
            {
                int i = 0;
                foreach (AFProperty property in element.Properties.Values)
                {
                    XmlNode propNode = doc.CreateElement("PROP_" + i.ToString(IxlaRia.CI));

                    XmlAttribute nameAtt = doc.CreateAttribute("NAME");
                    nameAtt.Value = property.Name;
                    propNode.Attributes.Append(nameAtt);

                    XmlAttribute idAtt = doc.CreateAttribute("ID");
                    idAtt.Value = property.Id.ToString();
                    propNode.Attributes.Append(idAtt);

                    XmlAttribute typeAtt = doc.CreateAttribute("PROPERTY_TYPE_ID");
                    typeAtt.Value = property.PropertyType.Id.ToString();
                    propNode.Attributes.Append(typeAtt);

                    XmlAttribute valueAtt = doc.CreateAttribute("VALUE");
                    if (property.Value != null)
                    {
                        // The base type of the property's type decides the text form. ParseValue
                        // uses the same base type to convert the text back.
                        switch (property.PropertyType.BaseType)
                        {
                            case AFPropertyBaseType.Colour:
                                AFColour col = (AFColour)property.Value;
                                // Components are written as decimal A_R_G_B: alpha 255, red 10,
                                // green 20 and blue 30 give "255_10_20_30". ParseValue splits on
                                // '_' and passes the parts to AFColour in that same order.
                                string colourValue = col.A.ToString(IxlaRia.CI) + "_" + col.R.ToString(IxlaRia.CI) + "_" + col.G.ToString(IxlaRia.CI) + "_" + col.B.ToString(IxlaRia.CI);
                                valueAtt.Value = colourValue;
                                break;
                            case AFPropertyBaseType.DateTime:
                                break;
                            default:
                                // Other base types use the value's own ToString.
                                valueAtt.Value = property.Value.ToString();
                                break;
                        }
                    }
                    else
                    {
                        // A null value is written as an empty VALUE. On reading, an empty string
                        // becomes null for every base type except String, where it stays an empty
                        // string.
                        valueAtt.Value = "";
                    }
                    propNode.Attributes.Append(valueAtt);

                    parent.AppendChild(propNode);
                    i++;
                }
            }
            catch (ArgumentException e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Creates the category if its name is new, or fetches the existing one, then reads the
        /// file's elements into it either way, so an existing category can still gain elements. The
        /// category is recorded only after its elements and their properties, so children appear in
        /// ImportElements before their parent.
        /// </summary>
        internal static void ReadCategories(XmlNode parent, ref AFTransactionEventArgs transArgs)
        {
            try
            {
                foreach (XmlElement categoryNode in parent)
                {
                    AFCategory category;
                    bool existing = false;
                    string catName = categoryNode.GetAttribute("NAME");

                    if (!IxlaRia.IxlaRiaDoc.ContainsCategory(catName))
                    {
                        Guid id = Guid.Parse(categoryNode.GetAttribute("ID"));
                        // COLOUR is the hex text written by WriteCategories.
                        AFColour colour = new AFColour(ColorTranslator.FromHtml(categoryNode.GetAttribute("COLOUR")));
                        category = IxlaRia.IxlaRiaDoc.NewCategory(catName, id, colour);
                        existing = false;
                    }
                    else
                    {
                        category = IxlaRia.IxlaRiaDoc.GetCategory(catName);
                        existing = true;
                    }

                    ReadElements(categoryNode, category, ref transArgs);

                    transArgs.ImportElements.Add(new Tuple<object, bool>(category, existing));
                }
            }
            catch (AFException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Works one level below ReadCategories. Elements are matched by name within the category
        /// and created with the file's ID and COLOUR when missing. Properties are then read into
        /// the element whether it is new or existing.
        /// </summary>
        private static void ReadElements(XmlElement parent, AFCategory category, ref AFTransactionEventArgs transArgs)
        {
            try
            {
                foreach (XmlElement elemNode in parent)
                {
                    AFElement element;
                    bool existing = false;

                    string elementName = elemNode.GetAttribute("NAME");
                    if (!category.ContainsElement(elementName))
                    {
                        Guid id = Guid.Parse(elemNode.GetAttribute("ID"));
                        AFColour niceColor = new AFColour(ColorTranslator.FromHtml(elemNode.GetAttribute("COLOUR")));
                        // The element is created with the ID from the file, not a new Guid, so IDs
                        // stay the same across export and import.
                        element = category.ElementAdd(elementName, id, niceColor);
                    }
                    else
                    {
                        if (category.TryGetElement(elementName, out element))
                        {
                            existing = true;
                        }
                    }

                    ReadProperties(elemNode, element, ref transArgs);

                    // An element is recorded as a pair of its category and its ID, not as the
                    // element object.
                    Tuple<AFCategory, Guid> elementTuple = new Tuple<AFCategory, Guid>(category, element.Id);
                    transArgs.ImportElements.Add(new Tuple<object, bool>(elementTuple, existing));
                }
            }
            catch (AFException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Creates each property that is missing from the element, resolving its type and parsing
        /// VALUE by that type's base type. A property whose name already exists keeps its current
        /// value and type. Only AFException, ArgumentNullException and FormatException are caught,
        /// and the last two are wrapped.
        /// </summary>
        private static void ReadProperties(XmlElement parent, AFElement element, ref AFTransactionEventArgs transArgs)
        {
            try
            {
                foreach (XmlElement propNode in parent)
                {
                    AFProperty property;
                    bool existing = false;

                    string propName = propNode.GetAttribute("NAME");
                    if (!element.ContainsProperty(propName))
                    {
                        Guid id = Guid.Parse(propNode.GetAttribute("ID"));
                        string value = propNode.GetAttribute("VALUE");

                        // The XPath below searches the whole owner document, so it finds the
                        // PROPERTY_TYPES section only when that section sits in the same
                        // XmlDocument as the categories.
                        Guid typeId = Guid.Parse(propNode.GetAttribute("PROPERTY_TYPE_ID"));
                        // The file's type of that ID gives the name, and the document's type of
                        // that name is used, as ReadPropertyTypes matches types by name. A type the
                        // file does not list is looked up by ID.
                        XmlElement typeNode = (XmlElement)propNode.OwnerDocument.SelectSingleNode("//PROPERTY_TYPES/*[@ID='" + typeId + "']");
                        AFPropertyType type = typeNode == null ? IxlaRia.IxlaRiaDoc.GetPropertyType(typeId) : IxlaRia.IxlaRiaDoc.GetPropertyType(typeNode.GetAttribute("NAME"));

                        // For Boolean, Double and Integer, unparseable text gives null, and the
                        // property is then added with a null value. Colour text with four parts
                        // throws instead if a part is not a number or does not fit in a byte.
                        object parsedValue = ParseValue(value, type.BaseType);
                        property = element.PropertyAdd(propName, id, type, parsedValue);
                    }
                    else
                    {
                        if (element.TryGetProperty(propName, out property))
                        {
                            existing = true;
                        }
                    }

                    // A property is recorded as a pair of its element and its ID, together with
                    // the existing flag.
                    Tuple<AFElement, Guid> propertyTuple = new Tuple<AFElement, Guid>(element, property.Id);
                    transArgs.ImportElements.Add(new Tuple<object, bool>(propertyTuple, existing));
                }
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
            catch (FormatException e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Converts VALUE text back according to the base type. Boolean, Double and Integer use
        /// TryParse and fall back to null, String returns the text unchanged, and DateTime and any
        /// other type return null. For example, "true" as Boolean gives true, while "abc" as
        /// Integer gives null.
        /// </summary>
        private static object ParseValue(string value, AFPropertyBaseType baseType)
        {
            try
            {
                switch (baseType)
                {
                    case AFPropertyBaseType.Boolean:
                        if (bool.TryParse(value, out bool b))
                        {
                            return b;
                        }
                        break;
                    case AFPropertyBaseType.Colour:
                        var split = value.Split('_');
                        // Text that does not split into exactly four parts, including an empty
                        // string, gives null rather than an exception.
                        if (split.Length == 4)
                        {
                            // "255_10_20_30" gives bytes 255, 10, 20 and 30. "300_0_0_0" passes
                            // ToInt32 but fails ToByte with OverflowException, which the catch
                            // below wraps in AFException.
                            var colour = new AFColour(Convert.ToByte(Convert.ToInt32(split[0], IxlaRia.CI))
                                        , Convert.ToByte(Convert.ToInt32(split[1], IxlaRia.CI))
                                        , Convert.ToByte(Convert.ToInt32(split[2], IxlaRia.CI))
                                        , Convert.ToByte(Convert.ToInt32(split[3], IxlaRia.CI)));
                            return colour;
                        }
                        break;
                    case AFPropertyBaseType.DateTime:
                        break;
                    case AFPropertyBaseType.Double:
                        // Double and int are parsed with the current culture, not IxlaRia.CI,
                        // while they were written by ToString, also in the current culture.
                        if (double.TryParse(value, out double d))
                        {
                            return d;
                        }
                        break;
                    case AFPropertyBaseType.Integer:
                        if (int.TryParse(value, out int i))
                        {
                            return i;
                        }
                        break;
                    case AFPropertyBaseType.String:
                        // String is the only base type for which an empty VALUE comes back as an
                        // empty string instead of null.
                        return value;
                    default:
                        break;
                }
                return null;
            }
            catch (FormatException e)
            {
                throw new AFException(e);
            }
            catch (OverflowException e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Writes each supplied data set as a DS_n node holding a SETTINGS node and an ATTRIBUTES
        /// node, in that order. SETTINGS gets one attribute per public property of
        /// AFDataSetSettings, named by the upper-cased property name, which GetDataSetSettings
        /// matches by comparing upper-cased names. Each ATTER_n node carries NAME, ID, TYPE, extras
        /// for some types, and COLUMNWIDTH.
        /// </summary>
        internal static XmlNode WriteDataSets(XmlDocument doc, List<AFDataSet> dataSets)
        {
            try
            {
                int i = 0;

                XmlNode dataSetsNode = doc.CreateElement("DATASETS");
                foreach (AFDataSet dataSet in dataSets)
                {
                    XmlNode dataSetNode = doc.CreateElement("DS_" + i.ToString(IxlaRia.CI));

                    XmlAttribute nameAtt = doc.CreateAttribute("NAME");
                    nameAtt.Value = dataSet.Name;
                    dataSetNode.Attributes.Append(nameAtt);

                    XmlAttribute idAtt = doc.CreateAttribute("ID");
                    idAtt.Value = dataSet.Id.ToString();
                    dataSetNode.Attributes.Append(idAtt);

                    XmlNode settingsNode = doc.CreateElement("SETTINGS");

                    // Because the settings are read by reflection, a new public property on
                    // AFDataSetSettings is written without changes here. It is read back only if
                    // GetDataSetSettings has a converter for its type.
                    PropertyInfo[] dsP = typeof(AFDataSetSettings).GetProperties();

                    Dictionary<string, double> columnWidthDict = new Dictionary<string, double>();

                    foreach (PropertyInfo info in dsP)
                    {
                        XmlAttribute seAtt;
                        switch (info.Name.ToUpperInvariant())
                        {
                            // ColumnWidthDict is not written as a settings attribute; widths go
                            // out per attribute as COLUMNWIDTH instead.
                            case "COLUMNWIDTHDICT":
                                break;
                            case "COLOUR":
                                seAtt = doc.CreateAttribute(info.Name.ToUpperInvariant());
                                // Colour is written as hex so that GetDataSetSettings can read it
                                // with ColorTranslator.FromHtml.
                                seAtt.Value = dataSet.Settings.Colour.ToHex();
                                settingsNode.Attributes.Append(seAtt);
                                break;
                            default:
                                seAtt = doc.CreateAttribute(info.Name.ToUpperInvariant());
                                // Every other property is written with ToString. For example, a
                                // bool gives "True", which Convert.ToBoolean accepts on reading.
                                seAtt.Value = info.GetValue(dataSet.Settings).ToString();
                                settingsNode.Attributes.Append(seAtt);
                                break;
                        }

                    }
                    dataSetNode.AppendChild(settingsNode);

                    XmlNode attributesNode = doc.CreateElement("ATTRIBUTES");
                    int o = 0;
                    foreach (AFAttribute attrb in dataSet.AttributeData.AttributeStore.Values)
                    {
                        XmlNode attNode = doc.CreateElement("ATTER_" + o.ToString(IxlaRia.CI));
                        XmlAttribute attNameAtt = doc.CreateAttribute("NAME");
                        attNameAtt.Value = attrb.Name;
                        attNode.Attributes.Append(attNameAtt);

                        XmlAttribute attIdAtt = doc.CreateAttribute("ID");
                        attIdAtt.Value = attrb.Id.ToString();
                        attNode.Attributes.Append(attIdAtt);

                        XmlAttribute attTypeAtt = doc.CreateAttribute("TYPE");
                        attTypeAtt.Value = attrb.AttributeType.ToString();

                        // Only Boolean, ObjectProperty, Category and Integer attributes get an
                        // extra attribute: DEFAULTFORBOOL ("NULL" for no default), GEOTYPE,
                        // CATEGORY_ID or ISSEQUENTIAL. GetAttributes reads these same names.
                        switch (attrb.AttributeType)
                        {
                            case AFAttributeType.Boolean:
                                XmlAttribute attNullableForBoolAtt = doc.CreateAttribute("DEFAULTFORBOOL");
                                if (!attrb.DefaultForBoolean.HasValue)
                                {
                                    attNullableForBoolAtt.Value = "NULL";
                                }
                                else
                                {
                                    attNullableForBoolAtt.Value = attrb.DefaultForBoolean.Value.ToString(IxlaRia.CI);
                                }
                                attNode.Attributes.Append(attNullableForBoolAtt);
                                break;
                            case AFAttributeType.ObjectProperty:
                                XmlAttribute attObjPropAtt = doc.CreateAttribute("GEOTYPE");
                                attObjPropAtt.Value = attrb.ObjectProperty.ObjectPropertyType.ToString();
                                attNode.Attributes.Append(attObjPropAtt);
                                break;
                            case AFAttributeType.Category:
                                XmlAttribute attCatAtt = doc.CreateAttribute("CATEGORY_ID");
                                attCatAtt.Value = attrb.CategoryId.ToString();
                                attNode.Attributes.Append(attCatAtt);
                                break;
                            case AFAttributeType.Integer:
                                XmlAttribute attIntAtt = doc.CreateAttribute("ISSEQUENTIAL");
                                attIntAtt.Value = attrb.IsAutoIncrement.ToString(IxlaRia.CI);
                                attNode.Attributes.Append(attIntAtt);
                                break;
                        }
                        // TYPE is appended after the type-specific attribute. GetAttributes reads
                        // attributes by name, so their order in the node does not matter.
                        attNode.Attributes.Append(attTypeAtt);

                        XmlAttribute attWidthAtt = doc.CreateAttribute("COLUMNWIDTH");
                        if (columnWidthDict.ContainsKey(attrb.Name) && columnWidthDict[attrb.Name] > 0)
                        {
                            attWidthAtt.Value = columnWidthDict[attrb.Name].ToString(IxlaRia.CI);
                        }
                        else
                        {
                            attWidthAtt.Value = 100d.ToString(IxlaRia.CI);
                        }

                        attNode.Attributes.Append(attWidthAtt);

                        attributesNode.AppendChild(attNode);

                        o++;
                    }

                    dataSetNode.AppendChild(attributesNode);

                    dataSetsNode.AppendChild(dataSetNode);

                    i++;
                }
                return dataSetsNode;
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Creates a data set if its name is new, adds it to map and lists it in
        /// transArgs.DataSets. Otherwise it fetches the existing data set and lists it in
        /// DataSetsToUpdate. In both cases the SETTINGS and ATTRIBUTES children are then applied to
        /// the data set.
        /// </summary>
        internal static void ReadDataSets(XmlElement parent, AFDataSetMap map, ref AFTransactionEventArgs transArgs)
        {
            try
            {
                foreach (XmlElement dataSetNode in parent)
                {
                    string dataSetName = dataSetNode.GetAttribute("NAME");

                    AFDataSet dataSet;
                    if (!IxlaRia.IxlaRiaDoc.ContainsDataSet(dataSetName))
                    {
                        Guid id = Guid.Parse(dataSetNode.GetAttribute("ID"));
                        // The data set keeps the ID from the file.
                        dataSet = new AFDataSet(dataSetName, id, true, false);

                        transArgs.ImportElements.Add(new Tuple<object, bool>(dataSet, false));

                        map.AddDataSet(dataSet);

                        transArgs.DataSets.Add(dataSet);
                    }
                    else
                    {
                        // Dataset already exists, but we still need to handle the update for attribute/value; names and IDs should match and will not be updated
                        dataSet = IxlaRia.IxlaRiaDoc.GetDataSet(dataSetName);
                        transArgs.ImportElements.Add(new Tuple<object, bool>(dataSet, true));

                        transArgs.DataSetsToUpdate.Add(dataSet);
                    }

                    foreach (XmlElement dataSetElement in dataSetNode)
                    {
                        // Child names are compared case-insensitively, and children other than
                        // SETTINGS and ATTRIBUTES are ignored.
                        if (dataSetElement.Name.Equals("SETTINGS", StringComparison.CurrentCultureIgnoreCase))
                        {
                            // This replaces the whole Settings object, even on an existing data
                            // set. SETTINGS therefore has to come before ATTRIBUTES, as
                            // WriteDataSets writes it. Otherwise the column widths GetAttributes
                            // stores in Settings.ColumnWidthDict would be discarded by this
                            // assignment.
                            dataSet.Settings = GetDataSetSettings(dataSetElement);
                        }
                        else if (dataSetElement.Name.Equals("ATTRIBUTES", StringComparison.CurrentCultureIgnoreCase))
                        {
                            GetAttributes(dataSet, dataSetElement, ref transArgs);
                        }
                    }
                }
            }
            catch (AFException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Starts from a default AFDataSetSettings. For every XML attribute whose upper-cased name
        /// equals an upper-cased property name, it converts the text according to the property's
        /// type. Properties absent from the XML keep their defaults, and attributes that match no
        /// property are ignored. A property type missing from the actions table makes the lookup
        /// throw KeyNotFoundException, which is wrapped in AFException like any conversion failure.
        /// </summary>
        private static AFDataSetSettings GetDataSetSettings(XmlElement elements)
        {
            try
            {
                AFDataSetSettings settings = new AFDataSetSettings();

                PropertyInfo[] propInfos = typeof(AFDataSetSettings).GetProperties();

                foreach (XmlAttribute attrib in elements.Attributes)
                {
                    foreach (PropertyInfo propInfo in propInfos)
                    {
                        if (propInfo.Name.ToUpperInvariant() == attrib.Name.ToUpperInvariant() && propInfo.Name.ToUpperInvariant() != "COLUMNWIDTHDICT")
                        {
                            // The table is rebuilt for each match, so its lambdas capture the
                            // current propInfo and attrib.
                            var actions = new Dictionary<Type, Action>
                            {
                                { typeof(bool), () => propInfo.SetValue(settings, Convert.ToBoolean(attrib.Value, IxlaRia.CI)) },
                                { typeof(double), () => propInfo.SetValue(settings, Convert.ToDouble(attrib.Value, IxlaRia.CI)) },
                                { typeof(int), () => propInfo.SetValue(settings, Convert.ToInt32(attrib.Value, IxlaRia.CI)) },
                                { typeof(string), () => propInfo.SetValue(settings, Convert.ToString(attrib.Value, IxlaRia.CI)) },
                                { typeof(Guid), () => propInfo.SetValue(settings, Guid.Parse(Convert.ToString(attrib.Value, IxlaRia.CI))) },
                                { typeof(AFColour), () => propInfo.SetValue(settings, new AFColour(ColorTranslator.FromHtml(attrib.Value))) },
                                { typeof(ObjectType), ()=> propInfo.SetValue(settings, (ObjectType)Enum.Parse(typeof(ObjectType), attrib.Value)) }
                            };
                            // The ObjectType conversion uses a case-sensitive Enum.Parse, unlike
                            // the BASETYPE parse in ReadPropertyTypes.
                            actions[propInfo.PropertyType]();
                            // Leaves the inner loop once the attribute has been applied to its
                            // property.
                            break;
                        }
                    }
                }
                return settings;
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Adds each ATTER node as an attribute of the data set unless its NAME is already among
        /// the data set's attribute names. An existing attribute is recorded with true, and none of
        /// its values change, including its column width. A node without an ID gets a new Guid.
        /// </summary>
        private static void GetAttributes(AFDataSet dataSet, XmlElement elements, ref AFTransactionEventArgs transArgs)
        {
            try
            {
                string attName;

                foreach (XmlElement attribute in elements)
                {
                    attName = attribute.GetAttribute("NAME");

                    Guid id;
                    if (attribute.HasAttribute("ID"))
                    {
                        id = Guid.Parse(attribute.GetAttribute("ID"));
                    }
                    else
                    {
                        id = Guid.NewGuid();
                    }

                    if (!dataSet.GetAttributeNames().Contains(attName))
                    {
                        AFAttributeType attType;
                        AFObjectPropertyType geoType;
                        Guid categoryId;
                        bool? nullableDefAsBool;
                        bool defAsSequential;
                        // TYPE must be an exact AFAttributeType name. Enum.Parse throws
                        // ArgumentException otherwise, and the catch below wraps it.
                        attType = (AFAttributeType)Enum.Parse(typeof(AFAttributeType), attribute.GetAttribute("TYPE"));
                        // These defaults stand for the types that carry no extra data: no geometry
                        // type, an empty category ID, false as the bool default, and not
                        // sequential.
                        geoType = AFObjectPropertyType.None;
                        categoryId = Guid.Empty;
                        nullableDefAsBool = false;
                        defAsSequential = false;
                        switch (attType)
                        {
                            case AFAttributeType.Category:
                                categoryId = Guid.Parse(attribute.GetAttribute("CATEGORY_ID"));
                                break;
                            case AFAttributeType.ObjectProperty:
                                geoType = (AFObjectPropertyType)Enum.Parse(typeof(AFObjectPropertyType), attribute.GetAttribute("GEOTYPE"));
                                break;
                            case AFAttributeType.Boolean:
                                if (attribute.HasAttribute("DEFAULTFORBOOL"))
                                {
                                    string value = attribute.GetAttribute("DEFAULTFORBOOL");
                                    // "NULL" maps to no default, and any other text goes through
                                    // bool.Parse, so "True" gives true. A missing DEFAULTFORBOOL
                                    // gives false.
                                    if (value.Equals("NULL", StringComparison.CurrentCulture))
                                    {
                                        nullableDefAsBool = null;
                                    }
                                    else
                                    {
                                        nullableDefAsBool = bool.Parse(value);
                                    }
                                }
                                else
                                {
                                    nullableDefAsBool = false;
                                }
                                break;
                            case AFAttributeType.Integer:
                                if (attribute.HasAttribute("ISSEQUENTIAL"))
                                {
                                    // ISSEQUENTIAL holds the text written from IsAutoIncrement. A
                                    // missing ISSEQUENTIAL leaves the attribute non-sequential.
                                    defAsSequential = bool.Parse(attribute.GetAttribute("ISSEQUENTIAL"));
                                }
                                else
                                {
                                    defAsSequential = false;
                                }
                                break;
                        }
                        double columnWidth = Convert.ToDouble(attribute.GetAttribute("COLUMNWIDTH"), IxlaRia.CI);
                        // The width is stored in the data set's current settings, replacing any
                        // width already kept under that name.
                        if (dataSet.Settings.ColumnWidthDict.ContainsKey(attName))
                        {
                            dataSet.Settings.ColumnWidthDict[attName] = columnWidth;
                        }
                        else
                        {
                            dataSet.Settings.ColumnWidthDict.Add(attName, columnWidth);
                        }

                        AFAttribute newAttribute = dataSet.AttributeAdd(attName, id, attType, geoType, categoryId, nullableDefAsBool, defAsSequential);

                        Tuple<AFDataSet, AFAttribute> attributeTuple = new Tuple<AFDataSet, AFAttribute>(dataSet, newAttribute);
                        // A new attribute is recorded as a pair of its data set and the attribute
                        // object, flagged false.
                        transArgs.ImportElements.Add(new Tuple<object, bool>(attributeTuple, false));
                    }
                    else
                    {
                        AFAttribute existingAttrib = dataSet.GetAttribute(attName);
                        Tuple<AFDataSet, AFAttribute> attributeTuple = new Tuple<AFDataSet, AFAttribute>(dataSet, existingAttrib);
                        transArgs.ImportElements.Add(new Tuple<object, bool>(attributeTuple, true));
                    }
                }
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentException e)
            {
                throw new AFException(e);
            }
            catch (FormatException e)
            {
                throw new AFException(e);
            }
            catch (OverflowException e)
            {
                throw new AFException(e);
            }
        }
    }
}
