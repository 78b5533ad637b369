// Stand-in for the MsgPack ObjectPacker: packs an object's fields (public and private, not properties) into MessagePack and back, handed on to the MessagePack package.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using MessagePack;
using MessagePack.Formatters;
using MessagePack.Resolvers;

namespace MsgPack
{
    public class ObjectPacker
    {
        static readonly MessagePackSerializerOptions Options = MessagePackSerializerOptions.Standard.WithResolver(
            CompositeResolver.Create(BuiltinResolver.Instance, DynamicEnumResolver.Instance, DynamicGenericResolver.Instance, FieldsResolver.Instance));

        public byte[] Pack(object o)
        {
            return MessagePackSerializer.Serialize(o.GetType(), o, Options);
        }

        public T Unpack<T>(byte[] buf)
        {
            return MessagePackSerializer.Deserialize<T>(buf, Options);
        }

        /// <summary>Any other class or struct: a map from field name to value.</summary>
        class FieldsResolver : IFormatterResolver
        {
            public static readonly FieldsResolver Instance = new FieldsResolver();
            static readonly ConcurrentDictionary<Type, object> formatters = new ConcurrentDictionary<Type, object>();

            public IMessagePackFormatter<T> GetFormatter<T>()
            {
                return (IMessagePackFormatter<T>)formatters.GetOrAdd(typeof(T), _ => new FieldsFormatter<T>());
            }
        }

        class FieldsFormatter<T> : IMessagePackFormatter<T>
        {
            readonly FieldInfo[] fields = Fields(typeof(T));

            static FieldInfo[] Fields(Type type)
            {
                var list = new System.Collections.Generic.List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsDefined(typeof(NonSerializedAttribute), false)) list.Add(f);
                    }
                }
                return list.ToArray();
            }

            public void Serialize(ref MessagePackWriter writer, T value, MessagePackSerializerOptions options)
            {
                if (value == null) { writer.WriteNil(); return; }
                writer.WriteMapHeader(fields.Length);
                foreach (var f in fields)
                {
                    writer.Write(f.Name);
                    MessagePackSerializer.Serialize(f.FieldType, ref writer, f.GetValue(value), options);
                }
            }

            public T Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
            {
                if (reader.TryReadNil()) return default(T);
                object result = UnityEngine.FieldCopier.NewInstance(typeof(T));
                var count = reader.ReadMapHeader();
                for (int i = 0; i < count; i++)
                {
                    var name = reader.ReadString();
                    var field = Array.Find(fields, f => f.Name == name);
                    if (field == null) { reader.Skip(); continue; }
                    field.SetValue(result, MessagePackSerializer.Deserialize(field.FieldType, ref reader, options));
                }
                return (T)result;
            }
        }
    }
}
