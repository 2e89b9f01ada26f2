using System.Collections.Generic;

namespace Bentley.ManagedIFCFileIO
{
    /// <summary>
    /// The messages for the progress keys; the table is made on first use and dropped after each Write.
    /// </summary>
    public class IfcResource
    {
        static Dictionary<string, string> s_messages;

        /// <summary>The message for the key, or the key itself where it has none.</summary>
        public static string GetString(string key)
        {
            if (s_messages == null)
            {
                s_messages = new Dictionary<string, string>
                {
                    { "CreatingNewIFCFile", "Creating new IFC file" },
                    { "ReadingTransform", "Reading transform" },
                    { "WritingEntities", "Writing entities" },
                    { "IFCFileWritten", "IFC file written" },
                };
            }
            return s_messages.TryGetValue(key, out string message) ? message : key;
        }

        public static void DestroyIfcResourceClass()
        {
            s_messages = null;
        }
    }
}
