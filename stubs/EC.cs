// Stand-in for the EC libraries (Bentley.ECObjects, Bentley.ECXAttributes,
// Bentley.ECSystem.Repository, Bentley.DGNECPlugin): schemas with their classes and
// properties, instances with their values, the schemas the host knows per model and per file
// cache, and the DgnEC connection options carried in extended parameters.
using System;
using System.Collections.Generic;
using Bentley.ECObjects.Schema;
using Bentley.ECSystem.Repository;

namespace Bentley.ECObjects.Schema
{
    public interface IECSchema
    {
        string Name { get; }
        /// <summary>The class of that name, or null.</summary>
        ECClass GetClass(string className);
    }

    public class ECSchema : IECSchema
    {
        readonly ECClass[] m_classes;

        public ECSchema(string name, params ECClass[] classes)
        {
            Name = name;
            m_classes = classes;
        }

        public string Name { get; }

        public ECClass GetClass(string className)
        {
            return Array.Find(m_classes, c => c.Name == className);
        }
    }

    public class ECClass
    {
        public ECClass(string name, params string[] properties)
        {
            Name = name;
            Properties = properties;
        }

        public string Name { get; }
        /// <summary>The property names, in the class's order.</summary>
        public IList<string> Properties { get; }
    }
}

namespace Bentley.ECObjects.Instance
{
    public interface IECInstance
    {
        ECClass Class { get; }
        /// <summary>The property's value, or null where it has none.</summary>
        object GetValue(string propertyName);
    }

    public class ECInstance : IECInstance
    {
        readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public ECInstance(ECClass ecClass)
        {
            Class = ecClass;
        }

        public ECClass Class { get; }

        public ECInstance SetValue(string propertyName, object value)
        {
            m_values[propertyName] = value;
            return this;
        }

        public object GetValue(string propertyName)
        {
            return m_values.TryGetValue(propertyName, out object value) ? value : null;
        }
    }
}

namespace Bentley.ECXAttributes
{
    /// <summary>The schemas stored in a file, kept per model cache.</summary>
    public static class ECXAttributes
    {
        static readonly SchemaTable s_stored = new SchemaTable();

        public static void StoreSchema(IntPtr cache, IECSchema schema)
        {
            s_stored.Add(cache, schema);
        }

        public static IECSchema FindStoredSchema(IntPtr cache, string schemaName, int flags, int reserved)
        {
            return s_stored.Find(cache, schemaName);
        }
    }
}

namespace Bentley.ECSystem.Repository
{
    public interface IExtendedParameters
    {
        object this[string key] { get; set; }
    }

    public class ExtendedParameters : IExtendedParameters
    {
        readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public static IExtendedParameters Create()
        {
            return new ExtendedParameters();
        }

        public object this[string key]
        {
            get { return m_values.TryGetValue(key, out object value) ? value : null; }
            set { m_values[key] = value; }
        }
    }
}

namespace Bentley.DGNECPlugin
{
    /// <summary>The schemas the host knows for each model reference.</summary>
    public static class ModelSchemas
    {
        static readonly SchemaTable s_known = new SchemaTable();

        public static void Add(IntPtr modelRef, IECSchema schema)
        {
            s_known.Add(modelRef, schema);
        }

        public static IECSchema Find(IntPtr modelRef, string schemaName)
        {
            return s_known.Find(modelRef, schemaName);
        }
    }

    public class ConnectionFieldInfo
    {
        public ConnectionFieldInfo(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }
    }

    public class ConnectionInfo
    {
        public ConnectionInfo(int fieldCount)
        {
            Fields = new ConnectionFieldInfo[fieldCount];
        }

        public ConnectionFieldInfo[] Fields { get; }
    }

    public class DgnECConnectionOptions
    {
        public DgnECConnectionOptions(ConnectionInfo connectionInfo)
        {
            ConnectionInfo = connectionInfo;
        }

        public ConnectionInfo ConnectionInfo { get; }

        public static void SetOptions(IExtendedParameters parameters, DgnECConnectionOptions options)
        {
            parameters[typeof(DgnECConnectionOptions).FullName] = options;
        }

        public static DgnECConnectionOptions GetOptions(IExtendedParameters parameters)
        {
            return (DgnECConnectionOptions)parameters[typeof(DgnECConnectionOptions).FullName];
        }
    }
}

/// <summary>Schemas kept per native key (a model reference or a cache).</summary>
class SchemaTable
{
    readonly Dictionary<IntPtr, List<IECSchema>> m_schemas = new Dictionary<IntPtr, List<IECSchema>>();

    public void Add(IntPtr key, IECSchema schema)
    {
        if (!m_schemas.TryGetValue(key, out List<IECSchema> list))
            m_schemas[key] = list = new List<IECSchema>();
        list.Add(schema);
    }

    public IECSchema Find(IntPtr key, string schemaName)
    {
        return m_schemas.TryGetValue(key, out List<IECSchema> list) ? list.Find(s => s.Name == schemaName) : null;
    }
}
