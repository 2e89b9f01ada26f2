using System;

namespace Bentley.ManagedIFCFileIO
{
    /// <summary>
    /// The IFC versions the writer can name; Unknown is the one it refuses.
    /// </summary>
    public enum IfcVersion
    {
        Unknown = 0,
        IFC2X2,
        IFC2X3,
        IFC4,
    }

    public class IfcFileSniffer
    {
        /// <summary>
        /// The version a schema name such as "IFC2x3" carries, case aside; Unknown for any other name.
        /// </summary>
        public static IfcVersion ParseIfcVersion(string schemaName)
        {
            foreach (IfcVersion version in Enum.GetValues(typeof(IfcVersion)))
            {
                if (version != IfcVersion.Unknown && string.Equals(version.ToString(), schemaName, StringComparison.OrdinalIgnoreCase))
                    return version;
            }
            return IfcVersion.Unknown;
        }
    }
}
