/*
 * Finds every MessagePack contract in the contracts assembly by reflection and checks that a
 * filled sample survives a round trip. Each sample is serialized, deserialized and serialized
 * again, and the test requires the same runtime type and byte-identical output. Sample and
 * MakeList build the values recursively, setting every writable member and stopping at depth 4 so
 * that self-referencing types end. Failures are collected instead of thrown, so one run reports
 * every broken type with its message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MessagePack;
using Brisalia.Commons.VBUS.Api;
using NUnit.Framework;

namespace Brisalia.Tests.Contracts
{
    [TestFixture]
    public class MessagePackRoundTripTests
    {
        [Test]
        public void EveryMessagePackContractSurvivesARoundTrip()
        {
            // Every contract is looked up in the assembly that holds Account.
            var assembly = typeof(Brisalia.ppdf.Contracts.Account).Assembly;
            // Counts samples rather than types, because a union contributes one sample per
            // subtype.
            var checkedTypes = 0;
            var failures = new List<string>();
            // The contracts: [MessagePackObject] types that can be built, unions, and what the VBus interfaces send and answer.
            var contracts = assembly.GetTypes().Where(t => !t.ContainsGenericParameters
                    && (t.GetCustomAttributes<UnionAttribute>(false).Any()
                        || t.GetCustomAttribute<MessagePackObjectAttribute>(false) != null && !t.IsAbstract && t.GetConstructors().Any()))
                .Concat(assembly.GetTypes()
                    .Where(t => t.IsInterface && (t.IsDefined(typeof(VBusRequestInterfaceAttribute)) || t.IsDefined(typeof(VBusPublishInterfaceAttribute))))
                    .SelectMany(t => t.GetMethods())
                    .SelectMany(m => m.GetParameters().Select(p => p.ParameterType).Append(m.ReturnType))
                    .Select(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.Threading.Tasks.Task<>) ? t.GetGenericArguments()[0] : t)
                    .Where(t => t.Assembly == assembly && t != typeof(ChannelSuffix) || t.IsGenericType && t.GetGenericArguments().Any(a => a.Assembly == assembly)))
                .Distinct();
            foreach (var type in contracts)
            {
                // A union is serialized as its base type once for each subtype sample, so every
                // union key is written and read back; other types use themselves as the only
                // sample.
                var unions = type.GetCustomAttributes<UnionAttribute>(false).Select(u => u.SubType).ToList();
                var sampleTypes = unions.Count > 0 ? unions : new List<Type> { type };
                foreach (var sampleType in sampleTypes)
                {
                    checkedTypes++;
                    try
                    {
                        var sample = Sample(sampleType, 0);
                        var bytes = MessagePackSerializer.Serialize(type, sample);
                        var back = MessagePackSerializer.Deserialize(type, bytes);
                        // Comparing the second serialization with the first avoids needing Equals
                        // on each contract. A member that is dropped or defaulted on reading
                        // changes the bytes, and a wrong union subtype fails the type check.
                        if (back?.GetType() != sample.GetType() || !bytes.SequenceEqual(MessagePackSerializer.Serialize(type, back)))
                            failures.Add(type.FullName + " (" + sampleType.Name + "): changed in the round trip");
                    }
                    catch (Exception e)
                    {
                        // GetBaseException unwraps reflection's TargetInvocationException so the
                        // recorded message names the underlying error.
                        failures.Add(type.FullName + " (" + sampleType.Name + "): " + e.GetBaseException().Message);
                    }
                }
            }
            // More than 100 checks guards against the discovery query matching almost nothing and
            // the test passing with little to check.
            Assert.That(checkedTypes, Is.GreaterThan(100));
            Assert.That(failures, Is.Empty, string.Join(Environment.NewLine, failures));
        }

        // A value of the type with every member set, so a member lost in the round trip changes the bytes.
        private static object Sample(Type type, int depth)
        {
            // A Nullable<T> is sampled as a T, so the member is never left null.
            var nullable = Nullable.GetUnderlyingType(type);
            if (nullable != null) return Sample(nullable, depth);
            // Object members get a string, and the depth in the text makes nested samples differ
            // from one another.
            if (type == typeof(string) || type == typeof(object)) return "s" + depth;
            if (type == typeof(bool)) return true;
            if (type == typeof(Guid)) return new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");
            if (type == typeof(DateTime)) return new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            if (type == typeof(TimeSpan)) return TimeSpan.FromMinutes(90);
            if (type == typeof(DateTimeOffset)) return new DateTimeOffset(2024, 5, 6, 7, 8, 9, TimeSpan.FromHours(2));
            if (type == typeof(Uri)) return new Uri("https://example.org/x");
            if (type == typeof(byte[])) return new byte[] { 1, 2, 3 };
            if (type.IsEnum)
            {
                // Takes the second declared value so the sample differs from the first one. For
                // example, an enum of A, B and C gives B; an enum with a single member falls back
                // to its default.
                var values = Enum.GetValues(type);
                return values.Length > 1 ? values.GetValue(1) : Activator.CreateInstance(type);
            }
            // Convert.ChangeType turns 7 into any primitive or decimal, for example byte 7 or
            // double 7.0.
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(7, type);
            // An array gets exactly one slot, which MakeList fills at index 0.
            if (type.IsArray) return MakeList(type.GetElementType(), depth, Array.CreateInstance(type.GetElementType(), 1));
            if (type.IsGenericType)
            {
                var definition = type.GetGenericTypeDefinition();
                var args = type.GetGenericArguments();
                if (definition == typeof(KeyValuePair<,>))
                    return Activator.CreateInstance(type, Sample(args[0], depth), Sample(args[1], depth));
                // Dictionary interfaces are built as a concrete Dictionary; one entry is added
                // only below depth 4, so nested dictionaries end empty.
                if (definition == typeof(Dictionary<,>) || definition == typeof(IDictionary<,>) || definition == typeof(IReadOnlyDictionary<,>))
                {
                    var dictionary = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(args));
                    if (depth < 4) dictionary.Add(Sample(args[0], depth + 1), Sample(args[1], depth + 1));
                    return dictionary;
                }
                // Interface collections and List<T> are built as List<T>. Other single-argument
                // enumerable generics are created directly and filled through their Add method,
                // which they must provide along with a parameterless constructor.
                if (typeof(IEnumerable).IsAssignableFrom(type) && args.Length == 1 && (type.IsInterface || definition == typeof(List<>)))
                    return MakeList(args[0], depth, (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(args)));
                if (typeof(IEnumerable).IsAssignableFrom(type) && args.Length == 1)
                {
                    var collection = Activator.CreateInstance(type);
                    if (depth < 4) type.GetMethod("Add").Invoke(collection, new[] { Sample(args[0], depth + 1) });
                    return collection;
                }
            }
            // A member typed as a union is sampled as its first listed subtype.
            var union = type.GetCustomAttributes<UnionAttribute>(false).FirstOrDefault();
            if (union != null) return depth < 4 ? Sample(union.SubType, depth) : null;
            // From depth 4 onward classes become null, which ends recursion through types that
            // contain themselves; interfaces and abstract types without a union have nothing to
            // instantiate.
            if (depth >= 4 || type.IsInterface || type.IsAbstract) return null;

            // A parameterless constructor, even a non-public one, is preferred; otherwise the
            // public constructor with the most parameters is called with sampled arguments, and
            // structs come from Activator.
            var constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                              ?? type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            var value = type.IsValueType || constructor == null
                ? Activator.CreateInstance(type)
                : constructor.Invoke(constructor.GetParameters().Select(p => Sample(p.ParameterType, depth + 1)).ToArray());
            // Members are set after construction, overwriting constructor values, and ignored or
            // obsolete members are skipped. A field needs to be writable and either public or
            // marked with Key; a property needs a setter and no index, and its setter must be
            // public or the property marked with Key.
            foreach (var member in type.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (member.GetCustomAttribute<IgnoreMemberAttribute>() != null || member.GetCustomAttribute<ObsoleteAttribute>() != null) continue;
                if (member is FieldInfo field && !field.IsInitOnly && (field.IsPublic || field.GetCustomAttribute<KeyAttribute>() != null))
                    field.SetValue(value, Sample(field.FieldType, depth + 1));
                else if (member is PropertyInfo property && property.GetIndexParameters().Length == 0 && property.SetMethod != null
                         && (property.SetMethod.IsPublic || property.GetCustomAttribute<KeyAttribute>() != null))
                    property.SetValue(value, Sample(property.PropertyType, depth + 1));
            }
            return value;
        }

        private static object MakeList(Type element, int depth, IList list)
        {
            // At depth 4 the item is null: an array keeps its null slot, while a growable list
            // stays empty.
            var item = depth < 4 ? Sample(element, depth + 1) : null;
            if (list.IsFixedSize) list[0] = item;
            else if (item != null) list.Add(item);
            return list;
        }
    }
}
