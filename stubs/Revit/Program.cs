// Stand-in for Autodesk Revit itself (cannot run here): opens a model, runs an add-in command on it, then saves or lists the model.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Revit
{
    /// <summary>
    /// mono Revit.exe &lt;model&gt; &lt;add-in .dll&gt; &lt;command class&gt; [--availability &lt;class&gt;] [--select id,...] [--save &lt;model&gt;]
    /// mono Revit.exe &lt;model&gt; --list
    /// </summary>
    public static class Program
    {
        private const string Usage = "usage: Revit.exe <model> <add-in .dll> <command class> [--availability <class>] [--select id,...] [--save <model>]\n       Revit.exe <model> --list";

        [STAThread]
        public static int Main(string[] args)
        {
            var positional = new List<string>();
            string availability = null, select = null, save = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--availability": availability = ++i < args.Length ? args[i] : null; break;
                    case "--select": select = ++i < args.Length ? args[i] : null; break;
                    case "--save": save = ++i < args.Length ? args[i] : null; break;
                    case "--list": break;
                    default: positional.Add(args[i]); break;
                }
            }
            if (positional.Count != 1 && positional.Count != 3) { Console.Error.WriteLine(Usage); return 64; }

            var application = new Autodesk.Revit.ApplicationServices.Application();
            var uiApplication = new UIApplication(application);
            var uiDocument = uiApplication.OpenAndActivateDocument(positional[0]);
            var document = uiDocument.Document;
            if (select != null)
                uiDocument.Selection.SetElementIds(select.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => new ElementId(long.Parse(s.Trim()))).ToList());

            int exitCode = 0;
            if (positional.Count == 3)
            {
                var addin = Assembly.LoadFrom(Path.GetFullPath(positional[1]));
                AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
                {
                    var name = new AssemblyName(e.Name).Name;
                    var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
                    if (loaded != null) return loaded;
                    var candidate = Path.Combine(Path.GetDirectoryName(addin.Location), name + ".dll");
                    return File.Exists(candidate) ? Assembly.LoadFrom(candidate) : null;
                };
                if (availability != null)
                {
                    var check = (IExternalCommandAvailability)Activator.CreateInstance(FindType(addin, availability));
                    // The availability check always gets an empty category set here, even when
                    // --select has chosen elements; Revit passes the categories of the current
                    // selection.
                    bool available = check.IsCommandAvailable(uiApplication, new CategorySet());
                    Console.WriteLine("Available: " + available);
                    if (!available) return 3;
                }
                var command = (IExternalCommand)Activator.CreateInstance(FindType(addin, positional[2]));
                var commandData = new ExternalCommandData(uiApplication);
                string message = string.Empty;
                var elements = new ElementSet();
                var result = command.Execute(commandData, ref message, elements);
                Console.WriteLine("Result: " + result);
                if (!string.IsNullOrEmpty(message)) Console.WriteLine("Message: " + message);
                foreach (Element e in elements) Console.WriteLine("Element: " + e.Id + " " + e.Name);
                exitCode = result == Result.Succeeded ? 0 : result == Result.Cancelled ? 1 : 2;
            }

            if (save != null)
            {
                document.SaveAs(save, new SaveAsOptions { OverwriteExistingFile = true });
                Console.WriteLine("Saved: " + document.PathName);
            }
            else
            {
                foreach (var e in new FilteredElementCollector(document))
                    Console.WriteLine(e.Id + "\t" + e.GetType().Name + "\t" + (e.Category?.Name ?? string.Empty) + "\t" + e.Name);
            }
            return exitCode;
        }

        private static Type FindType(Assembly assembly, string name)
        {
            var type = assembly.GetType(name) ?? assembly.GetTypes().FirstOrDefault(t => t.Name == name);
            if (type == null) throw new TypeLoadException("The add-in has no class " + name + ".");
            return type;
        }
    }
}
