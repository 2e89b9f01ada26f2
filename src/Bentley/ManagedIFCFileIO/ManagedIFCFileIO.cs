/*
 * Keeps a schema name and a native model-ref pointer in static fields shared by all callers. The
 * getters return null or IntPtr.Zero until the matching setter runs.
 */
using System;


namespace Bentley.ManagedIFCFileIO
{
    public class ManagedIFCFileIO
    {
        static string m_schemaName;
        static IntPtr m_pModelRef;

        public static string GetSchemaName()
        {
            return m_schemaName;
        }
        public static IntPtr GetModelRef()
        {
            return m_pModelRef;
        }

        public static void SetSchemaName(string name)
        {
            m_schemaName = name;
        }
        public static void SetModelRef(IntPtr modelref)
        {
            m_pModelRef = modelref;
        }


    }	// class
} // ns
