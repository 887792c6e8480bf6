// Stand-in for nHapi's NHapi.Base (nHapi is not served by the NuGet registry here): the message model
// behind the V24 and V231 classes, with its HL7 ER7 (pipe) encoding in the message's ToString().
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NHapi.Base.Model
{
    /// <summary>
    /// IMessage declares no members in this stub, whereas nHapi's IMessage exposes members such as
    /// Version.
    /// </summary>
    public interface IMessage
    {
    }

    /// <summary>
    /// A field or component. Delimiters are MSH-1 then MSH-2: field, component, repetition, escape, subcomponent.
    /// </summary>
    public abstract class DataType
    {
        protected readonly IMessage message;

        protected DataType(IMessage message)
        {
            this.message = message;
        }

        internal abstract string Encode(string delimiters, int depth);

        internal static string Join(char separator, IEnumerable<string> parts)
        {
            return string.Join(separator.ToString(), parts).TrimEnd(separator);
        }
    }

    public class Primitive : DataType
    {
        public Primitive(IMessage message) : base(message) { }

        public string Value { get; set; }

        internal override string Encode(string delimiters, int depth)
        {
            var text = new StringBuilder();
            foreach (char c in Value ?? "")
            {
                int i = delimiters.IndexOf(c);
                text.Append(i < 0 ? c.ToString() : delimiters[3] + "FSRET".Substring(i, 1) + delimiters[3]);
            }
            return text.ToString();
        }
    }

    public class DateTimePrimitive : Primitive
    {
        public DateTimePrimitive(IMessage message) : base(message) { }

        public void SetLongDate(DateTime value)
        {
            Value = value.ToString("yyyyMMddHHmm");
        }

        public void SetLongDateWithSecond(DateTime value)
        {
            Value = value.ToString("yyyyMMddHHmmss");
        }
    }

    public abstract class Composite : DataType
    {
        private readonly SortedDictionary<int, DataType> components = new SortedDictionary<int, DataType>();

        protected Composite(IMessage message) : base(message) { }

        protected T Get<T>(int position) where T : DataType
        {
            if (!components.ContainsKey(position))
                components[position] = (T)Activator.CreateInstance(typeof(T), message);
            return (T)components[position];
        }

        internal override string Encode(string delimiters, int depth)
        {
            int last = components.Count == 0 ? 0 : components.Keys.Max();
            return Join(delimiters[depth == 0 ? 1 : 4], Enumerable.Range(1, last)
                .Select(n => components.TryGetValue(n, out var component) ? component.Encode(delimiters, depth + 1) : ""));
        }
    }

    public abstract class SegmentBase
    {
        private readonly IMessage message;
        private readonly SortedDictionary<int, List<DataType>> fields = new SortedDictionary<int, List<DataType>>();

        protected SegmentBase(IMessage message)
        {
            this.message = message;
        }

        protected T Field<T>(int position, int repetition = 0) where T : DataType
        {
            if (!fields.ContainsKey(position))
                fields[position] = new List<DataType>();
            // Asking for a repetition beyond the next free one fills the gap with blank
            // repetitions here, whereas nHapi's segments throw an HL7Exception.
            while (fields[position].Count <= repetition)
                fields[position].Add((T)Activator.CreateInstance(typeof(T), message));
            return (T)fields[position][repetition];
        }

        protected int RepetitionsUsed(int position)
        {
            return fields.ContainsKey(position) ? fields[position].Count : 0;
        }

        protected void Set(int position, params DataType[] repetitions)
        {
            fields[position] = new List<DataType>(repetitions);
        }

        internal string Encode(string delimiters)
        {
            string name = GetType().Name;
            int first = name == "MSH" ? 3 : 1;
            int last = fields.Count == 0 ? 0 : fields.Keys.Max();
            string text = DataType.Join(delimiters[0], Enumerable.Range(first, Math.Max(0, last - first + 1))
                .Select(n => fields.ContainsKey(n) ? DataType.Join(delimiters[2], fields[n].Select(r => r.Encode(delimiters, 0))) : ""));
            if (first == 3)
                return name + delimiters + delimiters[0] + text;
            return text == "" ? "" : name + delimiters[0] + text;
        }

        internal string Value(int position)
        {
            return fields.ContainsKey(position) ? ((Primitive)fields[position][0]).Value : null;
        }
    }

    public abstract class GroupBase
    {
        private readonly IMessage message;
        protected readonly List<object>[] parts;

        protected GroupBase(IMessage message, int count)
        {
            this.message = message ?? (IMessage)this;
            parts = Enumerable.Range(0, count).Select(i => new List<object>()).ToArray();
        }

        protected T Get<T>(int index, int repetition = 0)
        {
            // Group parts are gap-filled the same way here, whereas nHapi's groups throw for a
            // repetition beyond the next one and for any repetition of a non-repeating part.
            while (parts[index].Count <= repetition)
                parts[index].Add(Activator.CreateInstance(typeof(T), message));
            return (T)parts[index][repetition];
        }

        internal void Encode(StringBuilder text, string delimiters)
        {
            foreach (object part in parts.SelectMany(p => p))
            {
                if (part is GroupBase group)
                {
                    group.Encode(text, delimiters);
                    continue;
                }
                string segment = ((SegmentBase)part).Encode(delimiters);
                if (segment != "")
                    text.Append(segment).Append('\r');
            }
        }
    }

    /// <summary>
    /// A message is the outermost group; its first part is the MSH segment, whose MSH-1 and MSH-2 give the delimiters.
    /// </summary>
    public abstract class MessageBase : GroupBase, IMessage
    {
        protected MessageBase(int count) : base(null, count) { }

        public override string ToString()
        {
            var header = (SegmentBase)parts[0].FirstOrDefault();
            string delimiters = (header?.Value(1) ?? "|") + (header?.Value(2) ?? "^~\\&");
            var text = new StringBuilder();
            Encode(text, delimiters);
            return text.ToString();
        }
    }
}
