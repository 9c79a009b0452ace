/*
 * Loads lookup data from local files. Barcode printers are read from an XML file with default
 * printers ordered first, and that file can be deleted. TTOC occupation codes come from the
 * highest-numbered TTOC XML file in the tax table folder. Printer loading returns an empty
 * collection on a missing file or any error, while TTOC loading returns null when no file or
 * Occupation table is found.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Galteza.Data.Common;
using Galteza.Data.Extensions;
using WelraBex.Modules.Payroll;
using WahooORM;

namespace WelraBex.Common;

public static class LookupListRepository
{
    private static readonly string BarcodePrintersPath = Path.Combine(GaltezaLocalFilePaths.CommonAppDataPath, "BarcodePrinters.xml");

    public static SynchronizedObservableCollection<CogBarcodePrinterInfo> LoadBarcodePrinterInfo()
    {
        try
        {
            if (!File.Exists(BarcodePrintersPath))
            {
                return new SynchronizedObservableCollection<CogBarcodePrinterInfo>();
            }

            XmlSerializer serializer = new XmlSerializer(typeof(SynchronizedObservableCollection<CogBarcodePrinterInfo>));
            using (StreamReader sr = new StreamReader(BarcodePrintersPath))
            {
                if (serializer.Deserialize(sr) is not SynchronizedObservableCollection<CogBarcodePrinterInfo> collection)
                {
                    return new SynchronizedObservableCollection<CogBarcodePrinterInfo>();
                }

                // Sorting a bool in descending order puts printers flagged as default (true) ahead
                // of the rest.
                return collection.OrderByDescending(ee => ee.DefaultPrinter).ToWahooObservableCollection();
            }
        }
        catch
        {
            return new SynchronizedObservableCollection<CogBarcodePrinterInfo>();
        }
    }

    public static void RemoveAllBarcodePrinters()
    {
        if (!File.Exists(BarcodePrintersPath))
        {
            return;
        }

        File.Delete(BarcodePrintersPath);
    }

    public static List<TtocOccupation> LoadTtocCodes()
    {
        string folder = GaltezaLocalFilePaths.TaxTablePath;

        int version = -1;
        string bestPath = string.Empty;

        // The version is the text after the four-character prefix, e.g. TTOC12.xml gives 12.
        // TTOC.xml is too short and TTOCab.xml fails to parse, so both are skipped. On equal
        // versions the first file seen is kept.
        foreach (string file in Directory.EnumerateFiles(folder, "TTOC*.xml"))
        {
            ReadOnlySpan<char> span = Path.GetFileNameWithoutExtension(file.AsSpan());
            if (span.Length < 5)
            {
                continue;
            }

            if (!int.TryParse(span.Slice(4), out int parsedVersion))
            {
                continue;
            }

            if (parsedVersion <= version)
            {
                continue;
            }

            version = parsedVersion;
            bestPath = file;
        }

        // Returns null rather than an empty list when no file qualified.
        if (version == -1)
        {
            return null;
        }

        using DataSet ds = new DataSet();
        // ReadSchema applies the schema embedded in the file, so column types come from the file
        // itself.
        ds.ReadXml(bestPath, XmlReadMode.ReadSchema);

        DataTable occupationTable = ds.Tables["Occupation"];

        return occupationTable == null ? null : Galteza.Data.Extensions.CollectionExtensions.EnumerateRows<TtocOccupation>(occupationTable).ToList();
    }
}
