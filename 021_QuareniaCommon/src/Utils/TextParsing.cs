/*
 * Maps types to string parsers built from TryParse-shaped delegates that take a string, output a
 * value and return success. ParsingWrapper<T> either receives such a delegate or finds one by
 * reflection, and exposes it through the untyped IParser. That lets a ParsingCollection hold
 * parsers for many types in one dictionary. Callers fill a collection, for example with
 * GenerateBuiltInParsers, check CanParse, and then fetch a parser with the indexer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Quarenia.Common.Utils
{
    public static class TextParsing
    {
        public interface IParser
        {
            bool TryParse(string @string, out object value);
        }

        public class ParsingWrapper<T> : IParser
        {
            /// <summary>
            /// Serves only as the signature to match. An out T parameter appears in reflection as a
            /// by-ref T, so int.TryParse(string, out int) matches while int.Parse(string) does not.
            /// </summary>
            private delegate bool SpecializedParsingDelegate(string @string, out T value);

            private readonly ParsingDelegate<T> @delegate;

            public ParsingWrapper()
            {
                // GetMethods() with no flags returns T's public instance and static methods. The
                // first method with the exact signature and a name containing "parse" in any case
                // is bound, and if nothing matches, the delegate stays null.
                var methodInfos = typeof(TextParsing).GetMethods(BindingFlags.Public | BindingFlags.Static)
                    .Union(typeof(T).GetMethods());

                foreach (var mi in methodInfos)
                {
                    if (!mi.IsMethodCompatibleWith<SpecializedParsingDelegate>()) continue;
                    if (!mi.Name.ToLower().Contains("parse")) continue;

                    @delegate = (ParsingDelegate<T>) mi.CreateDelegate(typeof(ParsingDelegate<T>));
                    return;
                }
            }

            public ParsingWrapper(ParsingDelegate<T> @delegate) => this.@delegate = @delegate;

            public bool TryParse(string @string, out object value)
            {
                // On failure the boxed default is returned, for example 0 for int or null for a
                // reference type.
                value = default(T);
                if (!@delegate(@string, out T val)) return false;

                value = val;
                return true;
            }
        }

        public class ParsingCollection
        {
            private readonly Dictionary<Type, IParser> parsers = new Dictionary<Type, IParser>();

            /// <summary>
            /// Throws KeyNotFoundException for a type that is not registered, so check CanParse
            /// first.
            /// </summary>
            public IParser this[Type type] => parsers[type];

            /// <summary>
            /// Maps each TypeCode to its System type, and ExtendWith drops types with no public
            /// static method whose name contains "parse", such as Object. String has no such method
            /// either, so it is added afterwards with a delegate that returns the input unchanged.
            /// </summary>
            public void GenerateBuiltInParsers()
            {
                foreach (TypeCode code in Enum.GetValues(typeof(TypeCode)))
                {
                    ExtendWith(code.AsSystemType());
                }

                this.ExtendWith<string>((string s, out string val) =>
                {
                    val = s;
                    return true;
                });

                // Guid, TimeSpan and DateTimeOffset have no TypeCode of their own, so they are
                // registered by type.
                this.ExtendWith<Guid>();
                this.ExtendWith<TimeSpan>();
                this.ExtendWith<DateTimeOffset>();
            }

            public bool CanParse(Type type) => parsers.ContainsKey(type);

            public bool CanParse<T>() => parsers.ContainsKey(typeof(T));

            /// <summary>
            /// As with the other ExtendWith methods, the first parser registered for a type wins;
            /// only Override replaces an existing one.
            /// </summary>
            public void ExtendWith(Type type)
            {
                if (!type.CanBeParsedFromString()) return;
                if (parsers.ContainsKey(type)) return;

                // Builds the wrapper through its parameterless constructor, which finds the type's
                // parse method by reflection.
                parsers[type] = (IParser) Activator.CreateInstance(typeof(ParsingWrapper<>).MakeGenericType(type));
            }

            public void ExtendWith<T>() => ExtendWith(typeof(T));

            public void ExtendWith<T>(ParsingDelegate<T> @delegate)
            {
                if (parsers.ContainsKey(typeof(T))) return;
                parsers[typeof(T)] = new ParsingWrapper<T>(@delegate);
            }

            public void ExtendWithEnum<T>() where T : struct, Enum
            {
                if (parsers.ContainsKey(typeof(T))) return;

                // Enum.TryParse accepts member names and numeric strings, and it matches names
                // case-sensitively.
                parsers[typeof(T)] = new ParsingWrapper<T>((string s, out T val) => Enum.TryParse(s, out val));
            }

            public void Override<T>(ParsingDelegate<T> @delegate) => parsers[typeof(T)] = new ParsingWrapper<T>(@delegate);
        }

        public delegate bool ParsingDelegate<T>(string @string, out T value);
    }
}
