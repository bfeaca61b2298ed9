// Stand-in for the game's mod loading (Verse): reads defs and keyed strings, then runs the start-up classes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Verse
{
    public static class LoadedModManager
    {
        static readonly List<Def> loadedDefs = new();
        internal static readonly Dictionary<string, string> keyed = new();

        public static void LoadMods(Assembly[] assemblies, params string[] modFolders)
        {
            foreach (string folder in modFolders)
            {
                // Only the Defs folder is read: unlike the game, this stub applies no ParentName
                // inheritance, Abstract defs or XML patch operations.
                foreach (string file in Directory.GetFiles(Path.Combine(folder, "Defs"), "*.xml", SearchOption.AllDirectories))
                    foreach (XElement element in XDocument.Load(file).Root.Elements())
                    {
                        var def = (Def)Read(element, FindType(element.Name.LocalName));
                        loadedDefs.Add(def);
                        typeof(DefDatabase<>).MakeGenericType(def.GetType()).GetMethod("Add").Invoke(null, new object[] { def });
                    }
                string keyedFolder = Path.Combine(folder, "Languages", "English", "Keyed");
                if (Directory.Exists(keyedFolder))
                    foreach (string file in Directory.GetFiles(keyedFolder, "*.xml"))
                        foreach (XElement element in XDocument.Load(file).Root.Elements())
                            keyed[element.Name.LocalName] = element.Value;
            }
            foreach (Type type in assemblies.SelectMany(a => a.GetTypes()).Where(t => t.IsDefined(typeof(StaticConstructorOnStartup))))
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
        }

        static object Read(XElement element, Type type)
        {
            if (element.Attribute("Class") is XAttribute className)
                type = FindType(className.Value);
            if (type == typeof(Type))
                return FindType(element.Value);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (XElement li in element.Elements("li"))
                    list.Add(Read(li, type.GetGenericArguments()[0]));
                return list;
            }
            if (typeof(Def).IsAssignableFrom(type) && !element.HasElements)
                return loadedDefs.First(d => d.defName == element.Value && type.IsInstanceOfType(d));
            if (!type.IsClass || type == typeof(string))
                return Convert.ChangeType(element.Value, type);
            object value = Activator.CreateInstance(type, true);
            foreach (XElement child in element.Elements())
            {
                FieldInfo field = type.GetField(child.Name.LocalName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                field.SetValue(value, Read(child, field.FieldType));
            }
            return value;
        }

        static Type FindType(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name) ?? a.GetType("Verse." + name)).First(t => t != null);
    }
}
