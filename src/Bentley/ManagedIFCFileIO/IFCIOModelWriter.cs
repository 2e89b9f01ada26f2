/*
 * Writes a set of EC instances from a native model to an IFC file and returns true only when the
 * underlying IfcWriter reports Success. Write first rejects a null model pointer or an empty
 * schema or file name. It then sets up progress reporting and logging, reads the IFC transform and
 * the EC schema from the model, and hands everything to IfcWriter. Finally it closes progress and
 * tears down the logger and resource classes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Ustn;


namespace Bentley.ManagedIFCFileIO
{
    /// <summary>
    /// IFCIOModelWriter
    /// </summary>
    public class IFCIOModelWriter
    {
        /// <summary>
        /// Writes the instances of a model to an .ifc file
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="schemaName"></param>
        /// <param name="wantProgress"></param>
        /// <param name="wantLogging"></param>
        /// <param name="modelRefIntPtr"></param>
        /// <param name="modelInstances"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool Write(string fileName, string schemaName, [MarshalAs(UnmanagedType.U1)] bool wantProgress,
            [MarshalAs(UnmanagedType.U1)] bool wantLogging, IntPtr modelRefIntPtr, IEnumerable<IECInstance> modelInstances)
        {
            IfcProgress progress;
            // Failure stays unless the writer runs, and only a writer result of Success makes Write
            // return true.
            int retVal = IfcWriter.Failure;

            // A zero IntPtr becomes a null pointer here, which the next check rejects.
            DgnModelRef* msDgnModelRef = (DgnModelRef*)modelRefIntPtr.ToPointer();
           
            bool ret = false;

            // This early return comes before progress and logger exist, so nothing has to be
            // closed or destroyed on this path.
            if ((null == msDgnModelRef) || 
               (String.IsNullOrEmpty(schemaName)) || 
               (String.IsNullOrEmpty(fileName)))
            {
                 return ret;
            }

            // Both branches create a progress object; the boolean overload is used when progress
            // is not wanted.
            if (wantProgress)
            {
                progress = new IfcProgress();
            }
            else
            {
                progress = new IfcProgress(true);
            }

            IfcLogger logger;
            if (wantLogging)
            {
                logger = IfcLogger.GetLoggerObj();
            }
            else
            {
                logger = IfcLogger.GetLoggerObj(true);
            }
            IfcLogger.Warning("INFO : writing .ifc file ", fileName);

            ret = false;
            if ((null != progress) && (null != logger))
            {
                progress.ReportProgress("CreatingNewIFCFile", 0.0);
                progress.ReportProgress("ReadingTransform", 2.0);
                

                // The transform and schema are both looked up through the same model pointer.
                IfcTransform ifcTransform = Module1.ReadIfcTransform(schemaName, false, msDgnModelRef);

                IECSchema ecSchema = Module1.FindOrLoadSchema(schemaName, msDgnModelRef);

                // A missing schema leaves retVal at Failure, so Write returns false after the
                // normal cleanup.
                if (null == ecSchema)
                {
                    IfcLogger.Error("ERROR : In that modelref, I cannot find schema : ", schemaName);
                    retVal = IfcWriter.Failure;
                }
                else
                {


                    IfcWriter ifcWriter = new IfcWriter(ecSchema, ifcTransform);


                    // The IFC version is parsed from the schema name, and the writer gets the raw
                    // IntPtr rather than the typed pointer.
                    retVal = ifcWriter.Write(fileName, modelRefIntPtr, IfcFileSniffer.ParseIfcVersion(schemaName), progress, modelInstances);
                }

            } // progress and logger null checks

            // Runs whether or not the schema was found.
            progress.Close();

            IfcLogger.Warning("INFO : done writing .ifc file ", fileName);

            if (IfcWriter.Failure == retVal)
                IfcLogger.Warning("Problem writing ifc file", "");



            // Logger and resource classes are destroyed at the end of every call that passes
            // validation.
            IfcLogger.DestroyIfcLoggerClass();
            IfcResource.DestroyIfcResourceClass();

            ret = IfcWriter.Success == retVal;

            return ret;

        }   // Write()
    } // class
}
