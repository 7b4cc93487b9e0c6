/*
 * Holds string settings by string key and moves them between memory and three sources: an XML file
 * or stream, a registry key, and the process command line. Each Load method merges into the
 * current table, overwriting equal keys and keeping the others, and reports whether it set
 * anything; call Clear first for a fresh load. Saving writes every entry, in the table's
 * unspecified order.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace Selvinex.Common
{
    public class AppSettings
    {
        /// <summary>
        /// Hashes key as search term.
        /// </summary>
        protected Hashtable table;

        /// <summary>
        /// Gets or sets a setting value by its key.
        /// </summary>
        /// <param name="key">Key to value.</param>
        /// <returns>Value respectively null if key is not contained.</returns>
        public string this[string key]
        {
            get
            {
                // Missing keys and non-string values both give null.
                return table[key] as string;
            }
            set
            {
                // Adds a new key or replaces the value of an existing one; Hashtable throws on a
                // null key.
                if (table.ContainsKey(key))
                    table[key] = value;
                else
                    table.Add(key, value);
            }
        }

        /// <summary>
        /// Gets a count of all settings.
        /// </summary>
        public int Count
        {
            get
            {
                return table.Count;
            }
        }

        /// <summary>
        /// Constructs a settings hash table.
        /// </summary>
        public AppSettings()
        {
            table = new Hashtable();
        }

        /// <summary>
        /// Checks if key is contained.
        /// </summary>
        /// <param name="key">Key to check.</param>
        /// <returns>True if contained.</returns>
        public bool Contains(string key)
        {
            return table.Contains(key);
        }

        /// <summary>
        /// Clears all settings.
        /// </summary>
        public void Clear()
        {
            table.Clear();
        }

        /// <summary>
        /// Loads settings from xml formatted stream.
        /// </summary>
        /// <param name="stream">Stream with xml to load.</param>
        /// <returns>True if any setting was set.</returns>
        /// <remarks><paramref name="stream"/> will not be closed or disposed!</remarks>
        public bool LoadFromXml(Stream stream)
        {
            var ok = false;

            var document = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while parsing.
            document.XmlResolver = null;
            document.Load(stream);

            // Each child of the root becomes a setting named after the child's node name, with its
            // inner text as the value, so <Width>80</Width> sets Width to "80". A repeated name
            // keeps the last value, and an empty root returns false.
            foreach (XmlNode node in document.DocumentElement.ChildNodes)
            {
                this[node.Name] = node.InnerText;
                ok = true;
            }

            return ok;
        }

        /// <summary>
        /// Loads settings from xml formatted file.
        /// </summary>
        /// <param name="file">File with xml to load.</param>
        /// <returns>True if any setting was set.</returns>
        public bool LoadFromXml(string file)
        {
            // A missing file is not an error: it returns false and leaves the settings as they
            // are.
            if (!File.Exists(file))
                return false;

            using (var stream = File.OpenRead(file))
                return LoadFromXml(stream);
        }

        /// <summary>
        /// Saves settings to xml formatted file.
        /// </summary>
        /// <param name="file">File to save to.</param>
        public void SaveToXml(string file)
        {
            var document = new XmlDocument();

            document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
            // The root element is named after the runtime type, so a derived class writes its own
            // class name; LoadFromXml ignores the root's name.
            document.AppendChild(document.CreateElement(GetType().Name));

            foreach (DictionaryEntry entry in table)
            {
                // Keys must be valid XML element names, or CreateElement throws.
                var node = document.CreateElement(entry.Key as string);
                node.AppendChild(document.CreateTextNode(entry.Value as string));
                document.DocumentElement.AppendChild(node);
            }

            document.Save(file);
        }

        /// <summary>
        /// Loads settings from registry key.
        /// </summary>
        /// <param name="key">Registry key.</param>
        /// <returns>True if any setting was set.</returns>
        public bool LoadFromRegistry(RegistryKey key)
        {
            var ok = false;

            // A null key reads nothing and returns false; values that are not strings, such as
            // numbers, are stored as null.
            if (key != null)
                foreach (var name in key.GetValueNames())
                {
                    this[name] = key.GetValue(name) as string;
                    ok = true;
                }

            return ok;
        }

        /// <summary>
        /// Saves settings to registry key.
        /// </summary>
        /// <param name="key">Registry key.</param>
        public void SaveToRegistry(RegistryKey key)
        {
            foreach (DictionaryEntry entry in table)
                key.SetValue(entry.Key as string, entry.Value as string);
        }

        /// <summary>
        /// Loads settings from program arguments.
        /// Arguments are interpreted to be settings if they start with '-' and have following schema <c>-key:value</c>
        /// </summary>
        /// <returns>True if any setting was set.</returns>
        public bool LoadFromArguments()
        {
            var ok = false;

            // The first argument is the program path, which normally does not start with '-'.
            foreach (var arg in Environment.GetCommandLineArgs())
                if (arg.StartsWith("-"))
                {
                    // Splitting with a limit of 2 keeps later colons in the value: -path:C:\data
                    // gives the key path and the value C:\data, and -verbose gives the key verbose
                    // with an empty value.
                    string[] setting = arg.Substring(1).Split(new[] { ':' }, 2);

                    if (setting.Length > 0)
                    {
                        this[setting[0]] = setting.Length == 2 ? setting[1] : string.Empty;
                        ok = true;
                    }
                }

            return ok;
        }
    }
}
