/*
 * Writes the EC instances as ISO 10303-21 text: a header naming the file, the local time and the
 * version, then one DATA entity per instance whose class the schema finds, then the closing lines.
 * Each entity takes its property list from the schema's class of that name, in that class's order,
 * and FormatValue turns each value into the format's syntax. Reals inside lists go through the
 * IfcTransform, so model units become file units. Progress goes to the IfcProgress passed in, and
 * problems go to IfcLogger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.ManagedIFCFileIO
{
    /// <summary>
    /// Writes EC instances of a schema as an IFC file (ISO 10303-21 text): one DATA line an instance,
    /// its property values in its class's order.
    /// </summary>
    public class IfcWriter
    {
        /// <summary>
        /// Write returns only these two codes; an exception other than the two file errors it
        /// catches propagates instead.
        /// </summary>
        public const int Success = 0;
        public const int Failure = 32768;

        readonly IECSchema m_schema;
        readonly IfcTransform m_transform;

        public IfcWriter(IECSchema schema, IfcTransform transform)
        {
            m_schema = schema;
            m_transform = transform;
        }

        /// <summary>Returns Success, or Failure for an unknown version or a file that cannot be made.</summary>
        public int Write(string fileName, IntPtr modelRef, IfcVersion version, IfcProgress progress, IEnumerable<IECInstance> instances)
        {
            if (version == IfcVersion.Unknown)
            {
                IfcLogger.Error("ERROR : no IFC version in schema name : ", m_schema.Name);
                return Failure;
            }
            // Enumerated once into a list so that Count is known for the progress percentage.
            List<IECInstance> all = instances.ToList();
            try
            {
                // Passing false overwrites any existing file. UTF8Encoding(false) writes no
                // byte-order mark, and Quote keeps all text in printable ASCII anyway.
                using (StreamWriter writer = new StreamWriter(fileName, false, new UTF8Encoding(false)))
                {
                    writer.WriteLine("ISO-10303-21;");
                    writer.WriteLine("HEADER;");
                    writer.WriteLine("FILE_DESCRIPTION((''),'2;1');");
                    // Only the file's own name goes in the header, quoted like any other string.
                    writer.WriteLine("FILE_NAME({0},'{1:yyyy-MM-ddTHH:mm:ss}',(''),(''),'','','');", Quote(Path.GetFileName(fileName)), DateTime.Now);
                    // The enum's name is written, so "IFC2x3" in any case becomes IFC2X3.
                    writer.WriteLine("FILE_SCHEMA(('{0}'));", version);
                    writer.WriteLine("ENDSEC;");
                    writer.WriteLine("DATA;");
                    int entity = 0;
                    for (int i = 0; i < all.Count; i++)
                    {
                        // The percentage runs from 5 up to just under 95: with 3 instances it
                        // gives 5, 35 and 65. The loop body never runs with Count 0, so there is
                        // no division by zero.
                        progress.ReportProgress("WritingEntities", 5.0 + 90.0 * i / all.Count);
                        // The schema's class, not the instance's own, decides which properties are
                        // written and in what order; a property the instance lacks gives null,
                        // written as $.
                        ECClass ecClass = m_schema.GetClass(all[i].Class.Name);
                        if (ecClass == null)
                        {
                            IfcLogger.Warning("WARNING : class not in schema, instance left out : ", all[i].Class.Name);
                            continue;
                        }
                        // The lambda reads i, which is safe because string.Join on the next line
                        // enumerates it within this same iteration.
                        IEnumerable<string> values = ecClass.Properties.Select(p => FormatValue(all[i].GetValue(p)));
                        // The number rises only for written entities, so a skipped instance leaves
                        // no gap: #1, #2 and so on.
                        writer.WriteLine("#{0}={1}({2});", ++entity, ecClass.Name.ToUpperInvariant(), string.Join(",", values));
                    }
                    writer.WriteLine("ENDSEC;");
                    writer.WriteLine("END-ISO-10303-21;");
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // A missing folder raises DirectoryNotFoundException, an IOException, and ends
                // here.
                IfcLogger.Error("ERROR : cannot write file : ", fileName + " : " + e.Message);
                return Failure;
            }
            // Reported only after the writer is disposed and the file is complete.
            progress.ReportProgress("IFCFileWritten", 100.0);
            return Success;
        }

        /// <summary>$ for no value, lists in parentheses with their real numbers (coordinates) in file units.</summary>
        string FormatValue(object value)
        {
            // Case order matters: a string is also IEnumerable, so it must match first, and a
            // double must match before IFormattable so that it gets a decimal point. A double at
            // top level is not scaled; only doubles inside a list are.
            switch (value)
            {
                case null:
                    return "$";
                case string text:
                    return Quote(text);
                case bool flag:
                    return flag ? ".T." : ".F.";
                case double real:
                    return FormatReal(real);
                case IEnumerable list:
                    // With a scale of 1/1000, { 1500.0, 250.0, 0.0 } becomes (1.5,0.25,0.). A
                    // nested list recurses through FormatValue, so its doubles are scaled too.
                    return "(" + string.Join(",", list.Cast<object>().Select(item => item is double real ? FormatReal(m_transform.Apply(real)) : FormatValue(item))) + ")";
                case IFormattable number:
                    // Integers land here, for example 2 becomes "2", with no decimal point.
                    return number.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return Quote(value.ToString());
            }
        }

        /// <summary>A real always has a decimal point: 2 is "2.", 1E-05 is "1.E-05".</summary>
        static string FormatReal(double real)
        {
            // "R" gives the round-trip text, for example "1E-05". With no '.', the point goes
            // before the E, giving "1.E-05", or at the end, so 0 becomes "0.".
            string text = real.ToString("R", CultureInfo.InvariantCulture);
            if (text.IndexOf('.') >= 0)
                return text;
            int exponent = text.IndexOf('E');
            return exponent < 0 ? text + "." : text.Insert(exponent, ".");
        }

        /// <summary>
        /// A string in quotes, with the format's own escaping: ' and \ doubled, characters outside
        /// printable ASCII as \X2\hhhh\X0\.
        /// </summary>
        static string Quote(string text)
        {
            StringBuilder quoted = new StringBuilder("'");
            foreach (char c in text)
            {
                // it's becomes 'it''s', and a single backslash becomes two.
                if (c == '\'' || c == '\\')
                    quoted.Append(c).Append(c);
                else if (c < ' ' || c > '~')
                    quoted.AppendFormat("\\X2\\{0:X4}\\X0\\", (int)c);
                else
                    quoted.Append(c);
            }
            return quoted.Append('\'').ToString();
        }
    }
}
