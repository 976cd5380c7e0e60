// Stands in for Mono.Android's Java bridge: Java.Lang.Object (a boxed Java value), Java.Util.HashMap, Android.Runtime.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Java.Lang
{
    /// <summary>
    /// Dispose releases nothing in this stub; in Mono.Android it frees the object's handle to its
    /// Java peer.
    /// </summary>
    public class Object : IDisposable
    {
        public Object()
        {
        }

        internal Object(object value)
        {
            Value = value;
        }

        // The .NET value a java.lang.String, Long, Double or Boolean holds; null for other objects.
        internal object Value { get; }

        public static implicit operator Object(string value) => value == null ? null : new Object(value);

        public static implicit operator Object(int value) => new Object((long)value);

        public static explicit operator int(Object value) => value == null ? 0 : Convert.ToInt32(value.Value);

        public override string ToString()
        {
            if (Value is bool b)
                return b ? "true" : "false";
            if (Value is IFormattable f)
                return f.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
            return Value?.ToString() ?? base.ToString();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message)
        {
        }
    }
}

namespace Java.Util
{
    public class HashMap : Java.Lang.Object
    {
        public HashMap(IDictionary map)
        {
            foreach (DictionaryEntry e in map)
                Map[(string)e.Key] = e.Value as Java.Lang.Object;
        }

        internal Dictionary<string, Java.Lang.Object> Map { get; } = new Dictionary<string, Java.Lang.Object>();
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// Does nothing here; in Mono.Android it updates the resource ID values of referenced
        /// libraries.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
