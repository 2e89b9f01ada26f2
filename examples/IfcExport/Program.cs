using System;
using System.Collections.Generic;
using Bentley.DGNECPlugin;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ManagedIFCFileIO;
using Bentley.Ustn;

/// <summary>
/// Does the host's part of an export: a model in millimetres with a schema of three classes and a
/// few instances, then IFCIOModelWriter.Write to the file named on the command line.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: IfcExport SCHEMA OUTPUT.ifc   (SCHEMA such as IFC2x3)");
            return 2;
        }
        IntPtr modelRef = HostModels.CreateModelRef(1000.0);
        ECClass wall = new ECClass("IfcWall", "GlobalId", "Name", "Description");
        ECClass slab = new ECClass("IfcSlab", "GlobalId", "Name", "Tag");
        ECClass point = new ECClass("IfcCartesianPoint", "Coordinates");
        ModelSchemas.Add(modelRef, new ECSchema(args[0], wall, slab, point));

        List<IECInstance> instances = new List<IECInstance>
        {
            new ECInstance(wall).SetValue("GlobalId", "2O2Fr$t4X7Zf8NOew3FLOH").SetValue("Name", "Wall 'north'"),
            new ECInstance(slab).SetValue("GlobalId", "1hOSvn6df7F8_7GcBWlRGQ").SetValue("Name", "Ground slab").SetValue("Tag", "S-01"),
            new ECInstance(point).SetValue("Coordinates", new[] { 1500.0, 2500.0, 0.0 }),
        };
        bool written = new IFCIOModelWriter().Write(args[1], args[0], true, true, modelRef, instances);
        Console.WriteLine("Write returned " + written);
        return written ? 0 : 1;
    }
}
