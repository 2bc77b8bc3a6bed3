using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using IxlaRia.Lang.Enum;

namespace IxlaRia.Kernel.Utilities
{
    /// <summary>
    /// Lets the binary formatter build only the plug-in's own types, enums, and the plain
    /// framework types and collections that the document data is made of. Any other type in the
    /// bytes read throws a SerializationException.
    /// </summary>
    internal sealed class AFSerializationBinder : SerializationBinder
    {
        private static readonly Assembly CoreLibrary = typeof(object).Assembly;

        private static readonly HashSet<Type> FrameworkTypes = new HashSet<Type>
        {
            typeof(string), typeof(Guid), typeof(DateTime), typeof(Nullable<>), typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>),
            typeof(System.Globalization.CompareInfo), typeof(System.Globalization.SortVersion),
            CoreLibrary.GetType("System.Collections.Generic.GenericEqualityComparer`1"),
            CoreLibrary.GetType("System.Collections.Generic.EnumEqualityComparer`1"),
            CoreLibrary.GetType("System.CultureAwareComparer"),
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // As the formatter itself does, an assembly of another version is found by its simple name.
            Type type = Type.GetType(typeName + ", " + assemblyName, false) ?? Type.GetType(typeName + ", " + new AssemblyName(assemblyName).Name, false);
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException(IxlaRia.GetTranslationString(AF_Lang_Exception.FileTypeNotAllowed, typeName));
            }
            return type;
        }

        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                return FrameworkTypes.Contains(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsAllowed);
            }
            return type.Assembly == typeof(AFSerializationBinder).Assembly || type.IsEnum || type.IsPrimitive || FrameworkTypes.Contains(type);
        }
    }
}
