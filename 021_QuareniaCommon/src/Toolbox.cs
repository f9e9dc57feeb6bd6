/*
 * Reflection helpers that classify types, read and write members by name, check attributes and
 * delegate signatures, and generate random values for the types in the primitive list. The type
 * classifiers rest on PrimitiveTypes.Test, which treats strings, enums, the numeric types, the
 * date and time types, Guid, and their nullable forms as primitive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Security.Cryptography;

namespace Quarenia.Common
{
    public static class Toolbox
    {
        /// <summary>
        /// Requires a class that is not in the primitive list, so string counts as primitive rather
        /// than as a declared class.
        /// </summary>
        public static bool IsDeclaredClass(this Type type) => type.IsClass && !PrimitiveTypes.Test(type);

        /// <summary>
        /// Excludes only the non-generic ValueTuple, so a tuple such as (int, int) still counts as
        /// a declared struct.
        /// </summary>
        public static bool IsDeclaredStruct(this Type type) =>
            type.IsValueType && !PrimitiveTypes.Test(type) && !type.Equals(typeof(ValueTuple));

        /// <summary>
        /// Accepts any non-interface type that implements IEnumerable, except string; arrays and
        /// List&lt;T&gt; both qualify.
        /// </summary>
        public static bool IsDeclaredEnumerable(this Type type) =>
            !type.IsInterface && !type.Equals(typeof(string)) && typeof(System.Collections.IEnumerable).IsAssignableFrom(type);

        public static bool IsDeclaredPrimitive(this Type type) => PrimitiveTypes.Test(type);

        /// <summary>
        /// Covers anything that is neither enumerable nor primitive, including structs and
        /// interfaces.
        /// </summary>
        public static bool IsDeclaredComposite(this Type type) => !IsDeclaredEnumerable(type) && !IsDeclaredPrimitive(type);

        /// <summary>
        /// Builds the type name from the enum member's name: TypeCode.Int32 gives "System.Int32",
        /// which resolves to int.
        /// </summary>
        public static Type AsSystemType(this TypeCode code) => Type.GetType($"System.{Enum.GetName(typeof(TypeCode), code)}");

        /// <summary>
        /// Returns true when any public static method name contains "parse" in any letter case, as
        /// int does with Parse and TryParse. The method's signature is not checked.
        /// </summary>
        public static bool CanBeParsedFromString(this Type type)
        {
            foreach (var m in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (m.Name.ToLower().Contains("parse")) return true;
            }

            return false;
        }

        /// <summary>
        /// Checks the attribute on the object's runtime type, not on any of its members.
        /// </summary>
        public static bool HasAttribute<T>(this object @object, bool inherit = false) where T : Attribute =>
            @object.GetType().GetCustomAttribute<T>(inherit) != null;

        public static bool HasAttribute(this object @object, Type attributeType, bool inherit = false) =>
            @object.GetType().GetCustomAttribute(attributeType, inherit) != null;

        public static bool MemberHasAttribute<T>(this MemberInfo mi) => Attribute.IsDefined(mi, typeof(T));

        public static bool MemberHasAttribute<T>(this object @object, string memberName) =>
            @object.MemberHasAttribute(memberName, typeof(T));

        public static bool MemberHasAttribute(this MemberInfo mi, Type attributeType) => Attribute.IsDefined(mi, attributeType);

        /// <summary>
        /// Checks only the first member returned for this name, and returns false when the type has
        /// no member with that name.
        /// </summary>
        public static bool MemberHasAttribute(this object @object, string memberName, Type attributeType)
        {
            MemberInfo[] members = @object.GetType().GetMember(memberName);
            if (members.Length == 0) return false;

            return Attribute.IsDefined(members[0], attributeType);
        }

        internal static class PrimitiveTypes
        {
            /// <summary>
            /// Holds the primitive types plus Nullable&lt;T&gt; of each value type among them,
            /// built once in the static constructor.
            /// </summary>
            private static readonly Type[] list;

            static PrimitiveTypes()
            {
                var primitives = new[]
                {
                    typeof(Enum), typeof(string), typeof(char),
                    typeof(Guid),
                    typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(long), typeof(float),
                    typeof(double),
                    typeof(decimal), typeof(sbyte), typeof(ushort), typeof(uint), typeof(ulong),
                    typeof(DateTime), typeof(DateTimeOffset), typeof(TimeSpan)
                };

                // Enum and string are not value types, so neither gets a nullable form here;
                // nullable enums are handled in Test instead.
                var nullables = primitives
                    .Where(t => t.IsValueType)
                    .Select(t => typeof(Nullable<>).MakeGenericType(t));

                list = primitives.Concat(nullables).ToArray();
            }

            public static bool Test(Type type)
            {
                // IsAssignableFrom makes every enum type match typeof(Enum), and makes int? match
                // Nullable<int>.
                if (list.Any(x => x.IsAssignableFrom(type))) return true;

                // A nullable enum such as SomeEnum? matches nothing in the list, so it is accepted
                // here when its underlying type is an enum.
                Type underlyingType = Nullable.GetUnderlyingType(type);
                return underlyingType != null && underlyingType.IsEnum;
            }
        }

        public static bool IsMethodCompatibleWith<T>(this MethodInfo method) where T : Delegate =>
            method.IsMethodCompatibleWith(typeof(T));

        /// <summary>
        /// Requires the return type and each parameter type, in order, to be exactly equal. Out and
        /// ref parameters compare as by-ref types, and types that are assignable but different do
        /// not match.
        /// </summary>
        public static bool IsMethodCompatibleWith(this MethodInfo method, Type delegateType)
        {
            MethodInfo invokeMethod = delegateType.GetMethod("Invoke");
            bool parametersSignatureSequenceEqual = invokeMethod.GetParameters().Select(x => x.ParameterType)
                .SequenceEqual(method.GetParameters().Select(x => x.ParameterType));

            return invokeMethod.ReturnType == method.ReturnType && parametersSignatureSequenceEqual;
        }

        /// <summary>
        /// Returns true for the first public member with this name even when that member is neither
        /// a field nor a property, such as a method; memberInfoType then stays null.
        /// </summary>
        public static bool TryGetMemberType(this object @object, string memberName, out Type memberInfoType)
        {
            memberInfoType = null;

            foreach (MemberInfo mi in @object.GetType().GetMembers())
            {
                if (mi.Name == memberName)
                {
                    switch (mi.MemberType)
                    {
                        case MemberTypes.Field:
                            memberInfoType = (mi as FieldInfo).FieldType;
                            break;
                        case MemberTypes.Property:
                            memberInfoType = (mi as PropertyInfo).PropertyType;
                            break;
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tries a public field first. If there is no such field, or its value is null, it reads a
        /// public property of the same name, and it returns null when that is missing too.
        /// </summary>
        public static object GetMemberValue(this object @object, string memberName)
        {
            var fi = @object.GetType().GetField(memberName);
            var memberValue = fi?.GetValue(@object);

            if (memberValue == null)
            {
                var pi = @object.GetType().GetProperty(memberName);
                if (pi == null) return null;
                memberValue = pi.GetValue(@object);
            }

            return memberValue;
        }

        /// <summary>
        /// Falls back to a new instance of memberType when the member is missing or null, giving 0
        /// for int, for example. A reference type used here needs a parameterless constructor.
        /// </summary>
        public static object GetMemberValue(this object @object, string memberName, Type memberType)
        {
            return @object.GetMemberValue(memberName) ?? Activator.CreateInstance(memberType);
        }

        /// <summary>
        /// Writes only when the member's type equals memberInfoType exactly; a field must also be
        /// public, and a property must be writable. It stops at the first field or property with
        /// this name whether or not it wrote, and skips other member kinds.
        /// </summary>
        public static void SetMemberValue(this object @object, string memberName, Type memberInfoType, object value)
        {
            MemberInfo[] info = @object.GetType().GetMember(memberName);
            foreach (MemberInfo memberInfo in info)
            {
                switch (memberInfo.MemberType)
                {
                    case MemberTypes.Field:
                        var fi = memberInfo as FieldInfo;
                        if (fi.IsPublic && fi.FieldType.Equals(memberInfoType))
                            fi.SetValue(@object, value);
                        return;
                    case MemberTypes.Property:
                        var pi = memberInfo as PropertyInfo;
                        if (pi.CanWrite && pi.PropertyType.Equals(memberInfoType))
                            pi.SetValue(@object, value);
                        return;
                }
            }
        }

        /// <summary>
        /// Lists readable and writable non-indexer properties first, then public fields, reading
        /// each value at the moment of the call.
        /// </summary>
        public static IEnumerable<(string name, Type type, object value)> GetMemberDescriptions(this object @object)
        {
            var values = new List<(string, Type, object)>();

            foreach (PropertyInfo pi in @object.GetType().GetProperties())
            {
                if (pi.CanRead && pi.CanWrite && pi.GetIndexParameters().Length == 0)
                    values.Add((pi.Name, pi.PropertyType, pi.GetValue(@object)));
            }

            foreach (FieldInfo fi in @object.GetType().GetFields())
            {
                if (fi.IsPublic)
                    values.Add((fi.Name, fi.FieldType, fi.GetValue(@object)));
            }

            return values;
        }

        /// <summary>
        /// StreamWriter encodes as UTF-8 here, and Flush moves its buffered text into the stream.
        /// The writer is left undisposed because disposing it would also close the returned stream.
        /// </summary>
        public static Stream ToStream(this string @string)
        {
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(@string);
            writer.Flush();
            // Rewinds the stream so the caller reads from the first byte.
            stream.Position = 0;

            return stream;
        }

        /// <summary>
        /// Produces dates from the fixed start up to the day before construction. If today is 10
        /// days after the start, range is 10 and Next returns the start plus 0 to 9 days.
        /// </summary>
        public class RandomDateTime
        {
            private static readonly DateTime start = new DateTime(1995, 1, 1);
            private readonly int range;
            private readonly Random random = new Random();

            public RandomDateTime() => range = (DateTime.Today - start).Days;

            public DateTime Next() => start.AddDays(random.Next(range));
        }

        /// <summary>
        /// Checks T case by case and returns a random value for enums and the listed built-in
        /// types. Any other type yields default(T), for example null for a class.
        /// </summary>
        public static T GetRandomValue<T>()
        {
            var type = typeof(T);

            if (type.IsEnum)
            {
                // Picks one of the declared members, so flag combinations that are not declared
                // never appear.
                var values = Enum.GetValues(type);
                return (T) values.GetValue(new Random().Next(values.Length));
            }

            if (type.Equals(typeof(string)))
            {
                // Hashes 16 random bytes with MD5 and formats the 16-byte digest with
                // BitConverter.ToString, giving hex pairs joined by hyphens.
                using (var md5 = MD5.Create())
                using (var rnd = new RNGCryptoServiceProvider())
                {
                    var byteArray = new byte[16];
                    rnd.GetBytes(byteArray);
                    return (T) Convert.ChangeType(BitConverter.ToString(md5.ComputeHash(byteArray)), type);
                }
            }

            if (type.Equals(typeof(char))) return (T) (object) (char) new Random().Next('a', 'z');
            if (type.Equals(typeof(Guid))) return (T) (object) Guid.NewGuid();
            // Next(0, 2) yields 0 or 1, so both values are equally likely.
            if (type.Equals(typeof(bool))) return (T) (object) (new Random().Next(0, 1 + 1) != 0);
            if (type.Equals(typeof(byte))) return (T) (object) (byte) new Random().Next(byte.MinValue, byte.MaxValue);

            if (type.Equals(typeof(short)))
                return (T) (object) (short) new Random().Next(short.MinValue, short.MaxValue);

            if (type.Equals(typeof(int))) return (T) (object) new Random().Next(int.MinValue, int.MaxValue);

            // The long, uint and ulong cases come straight from cryptographic random bytes, so
            // every bit pattern of the type can occur.
            if (type.Equals(typeof(long)))
            {
                using (var rnd = new RNGCryptoServiceProvider())
                {
                    var byteArray = new byte[8];
                    rnd.GetBytes(byteArray);
                    return (T) (object) BitConverter.ToInt64(byteArray, 0);
                }
            }

            if (type.Equals(typeof(float))) return (T) (object) (float) GetRandomValue<double>();

            // Scales a value in [-1, 1) by 2^k, with k from -126 to 127. For example, y = 0.5 and
            // k = 3 give 4.0.
            if (type.Equals(typeof(double)))
            {
                var rand = new Random();
                var y = rand.NextDouble() * 2 - 1;
                var x = Math.Pow(2, rand.Next(-126, 128));
                return (T) (object) (y * x);
            }

            // Three random ints fill the 96-bit integer part, and a scale of 0 to 28 places the
            // decimal point; with scale 2, the integer is divided by 100.
            if (type.Equals(typeof(decimal)))
            {
                var rand = new Random();
                var scale = (byte) rand.Next(29);
                var sign = rand.Next(2) == 1;
                return (T) (object)
                    new decimal(GetRandomValue<int>(), GetRandomValue<int>(), GetRandomValue<int>(), sign, scale);
            }

            if (type.Equals(typeof(sbyte))) return (T) (object) (sbyte) new Random().Next(sbyte.MinValue, sbyte.MaxValue);

            if (type.Equals(typeof(ushort)))
                return (T) (object) (ushort) new Random().Next(ushort.MinValue, ushort.MaxValue);

            if (type.Equals(typeof(uint)))
            {
                using (var rnd = new RNGCryptoServiceProvider())
                {
                    var byteArray = new byte[4];
                    rnd.GetBytes(byteArray);
                    return (T) (object) BitConverter.ToUInt32(byteArray, 0);
                }
            }

            if (type.Equals(typeof(ulong)))
            {
                using (var rnd = new RNGCryptoServiceProvider())
                {
                    var byteArray = new byte[8];
                    rnd.GetBytes(byteArray);
                    return (T) (object) BitConverter.ToUInt64(byteArray, 0);
                }
            }

            if (type.Equals(typeof(DateTime))) return (T) (object) new RandomDateTime().Next();

            if (type.Equals(typeof(DateTimeOffset))) return (T) (object) (DateTimeOffset) new RandomDateTime().Next();

            // Returns a whole number of seconds from 0 to 86,399, which is always less than one
            // day.
            if (type.Equals(typeof(TimeSpan)))
                return (T) (object) new TimeSpan(0, 0, 0, new Random().Next(24 * 60 * 60));

            return default;
        }
    }
}
