// Part of the stand-in for the Velrilin box (see Program.cs): not the real device.
using System.Xml.Linq;

namespace VelrilinBoxStandIn;

/// <summary>
/// The values of the library's TiAssistCore.resx (paths, ports, form field names, default user,
/// initial password), read at start so that library and stand-in never disagree. The file is
/// named by VELRILIN_RESX or found as 002_TiAssistCore/src/TiAssistCore.resx above the program
/// or the working directory.
/// </summary>
public static class Resx
{
    static Dictionary<string, string> values = new();

    public static string Get(string key) => values[key];

    /// <summary>A port value such as ":8500" or "443" as a number.</summary>
    public static int Port(string key) => int.Parse(Get(key).TrimStart(':'));

    public static void Load()
    {
        var path = Environment.GetEnvironmentVariable("VELRILIN_RESX") ?? Find();
        values = XDocument.Load(path).Root!.Elements("data")
            .ToDictionary(d => (string)d.Attribute("name")!, d => (string?)d.Element("value") ?? "");
    }

    static string Find()
    {
        foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
        {
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                var path = Path.Combine(dir.FullName, "002_TiAssistCore", "src", "TiAssistCore.resx");
                if (File.Exists(path))
                    return path;
            }
        }
        throw new FileNotFoundException("TiAssistCore.resx not found; set VELRILIN_RESX");
    }
}
