/*
 * Runs IFCIOModelWriter.Write end to end on new model references and checks the text of the files
 * it makes. The tests cover data formatting, refusals of bad input, a logged missing schema, a
 * schema found only in the file's cache, and failures on an unknown version or a folder that does
 * not exist.
 */
using System;
using System.IO;
using System.Linq;
using Bentley.DGNECPlugin;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECXAttributes;
using Bentley.ManagedIFCFileIO;
using Bentley.Ustn;
using Xunit;

// The writer's logger and Module1's start state are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ModelWriterTests
{
    /// <summary>
    /// Description is never set, so it is written as $. Storeys takes an int, which is written
    /// without a decimal point.
    /// </summary>
    static readonly ECClass Wall = new ECClass("IfcWall", "GlobalId", "Name", "Description", "Storeys");
    static readonly ECClass Point = new ECClass("IfcCartesianPoint", "Coordinates");
    static readonly IECInstance[] OneWall = { new ECInstance(Wall).SetValue("GlobalId", "0a") };

    static string NewFileName()
    {
        // A fresh name each time, so the File.Exists checks prove that the test itself made
        // nothing.
        return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ifc");
    }

    static IntPtr ModelWith(string schemaName)
    {
        // 1000 units to the metre, so a coordinate of 1500 is written as 1.5.
        IntPtr modelRef = HostModels.CreateModelRef(1000.0);
        ModelSchemas.Add(modelRef, new ECSchema(schemaName, Wall, Point));
        return modelRef;
    }

    [Fact]
    public void WritesTheInstancesOfTheSchemaAsIfcData()
    {
        string fileName = NewFileName();
        IECInstance[] instances =
        {
            new ECInstance(Wall).SetValue("GlobalId", "0a").SetValue("Name", "it's \\ \u00e9").SetValue("Storeys", 2),
            new ECInstance(new ECClass("IfcDoor", "Name")).SetValue("Name", "not in the schema"),
            new ECInstance(Point).SetValue("Coordinates", new[] { 1500.0, 250.0, 0.0 }),
        };

        Assert.True(new IFCIOModelWriter().Write(fileName, "IFC2x3", false, false, ModelWith("IFC2x3"), instances));

        string[] lines = File.ReadAllLines(fileName);
        Assert.Contains("FILE_SCHEMA(('IFC2X3'));", lines);
        // Only the lines between DATA; and the ENDSEC; after it.
        string[] data = lines.SkipWhile(line => line != "DATA;").Skip(1).TakeWhile(line => line != "ENDSEC;").ToArray();
        // Unescaped, the first line reads 'it''s \\ \X2\00E9\X0\'.
        Assert.Equal(new[]
        {
            "#1=IFCWALL('0a','it''s \\\\ \\X2\\00E9\\X0\\',$,2);",
            "#2=IFCCARTESIANPOINT((1.5,0.25,0.));",
        }, data);
        Assert.Equal("END-ISO-10303-21;", lines.Last());
    }

    [Fact]
    public void RefusesANullModelOrAnEmptyName()
    {
        string fileName = NewFileName();
        IntPtr modelRef = ModelWith("IFC2x3");
        IFCIOModelWriter writer = new IFCIOModelWriter();

        Assert.False(writer.Write(fileName, "IFC2x3", false, false, IntPtr.Zero, OneWall));
        Assert.False(writer.Write(fileName, "", false, false, modelRef, OneWall));
        Assert.False(writer.Write("", "IFC2x3", false, false, modelRef, OneWall));
        // No call gets as far as making the file. The third call names no file at all, so fileName
        // stays untouched either way.
        Assert.False(File.Exists(fileName));
    }

    [Fact]
    public void LogsASchemaTheModelDoesNotHave()
    {
        string fileName = NewFileName();
        TextWriter standardError = Console.Error;
        StringWriter log = new StringWriter();
        // The logger writes to Console.Error when it logs, so swapping the writer captures its
        // output. The finally block restores it even when an assertion fails.
        Console.SetError(log);
        try
        {
            Assert.False(new IFCIOModelWriter().Write(fileName, "IFC4", false, true, ModelWith("IFC2x3"), OneWall));
        }
        finally
        {
            Console.SetError(standardError);
        }
        Assert.Contains("ERROR : In that modelref, I cannot find schema : IFC4", log.ToString());
        Assert.False(File.Exists(fileName));
    }

    [Fact]
    public void FindsASchemaStoredOnlyInTheFile()
    {
        string fileName = NewFileName();
        IntPtr modelRef = HostModels.CreateModelRef(1.0);
        // The schema is stored only in the model's cache, not in ModelSchemas, so Write must find
        // it through the file lookup.
        ECXAttributes.StoreSchema(HostModels.GetCache(modelRef), new ECSchema("IFC4", Wall));

        Assert.True(new IFCIOModelWriter().Write(fileName, "IFC4", false, false, modelRef, OneWall));
        Assert.Contains("FILE_SCHEMA(('IFC4'));", File.ReadAllLines(fileName));
    }

    [Fact]
    public void FailsOnAnUnknownVersionOrAFileItCannotMake()
    {
        string fileName = NewFileName();
        // The model has the schema, but "Structural" names no IfcVersion, so Write fails before
        // making a file.
        Assert.False(new IFCIOModelWriter().Write(fileName, "Structural", false, false, ModelWith("Structural"), OneWall));
        Assert.False(File.Exists(fileName));

        // The folder is a new GUID that is never created, so opening the file throws and Write
        // returns false.
        string noFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "out.ifc");
        Assert.False(new IFCIOModelWriter().Write(noFolder, "IFC2x3", false, false, ModelWith("IFC2x3"), OneWall));
    }
}
