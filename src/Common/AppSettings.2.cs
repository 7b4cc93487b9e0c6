using System;
using System.Collections;
using System.IO;
using System.Xml;
using Microsoft.Win32;

namespace Selvinex.Common
{
  /// <summary>
  /// String settings keyed by name, filled from XML, the registry or the command line and saved to
  /// XML or the registry. Each load overwrites values already held under the same key.
  /// </summary>
  public class AppSettings
  {
    protected Hashtable table;

    public string this[string key]
    {
      get
      {
        // Yields null for a missing key and for a stored value that is not a string.
        return this.table[key] as string;
      }
      set
      {
        if (this.table.ContainsKey(key))
        {
          this.table[key] = value;
        }
        else
        {
          this.table.Add(key, value);
        }
      }
    }
    
    public int Count
    {
      get
      {
        return this.table.Count;
      }
    }

    public AppSettings()
    {
      this.table = new Hashtable();
    }

    public bool Contains(string key)
    {
      return this.table.Contains(key);
    }

    public void Clear()
    {
      this.table.Clear();
    }

    public bool LoadFromXml(Stream stream)
    {
      var result = false;
      var document = new XmlDocument();

      // With no resolver, Load does not fetch external DTDs or entities referenced by the file.
      document.XmlResolver = null;
      document.Load(stream);

      // Only direct children of the root are read: element name is the key, inner text the value.
      // Returns false when the root has no children.
      foreach (XmlNode node in document.DocumentElement.ChildNodes)
      {
        this[node.Name] = node.InnerText;
        result = true;
      }

      return result;
    }

    public bool LoadFromXml(string file)
    {
      if (!File.Exists(file))
      {
        return false;
      }

      using (var stream = File.OpenRead(file))
      {
        return LoadFromXml(stream);
      }
    }

    public void SaveToXml(string file)
    {
      var document = new XmlDocument();
      XmlNode node;

      document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
      // The root is named after the runtime type, so subclasses write their own root name;
      // LoadFromXml ignores the root name.
      document.AppendChild(document.CreateElement(GetType().Name));

      foreach (DictionaryEntry entry in table)
      {
        node = document.CreateElement(entry.Key as string);
        node.AppendChild(document.CreateTextNode(entry.Value as string));
        document.DocumentElement.AppendChild(node);
      }

      document.Save(file);
    }

    public bool LoadFromRegistry(RegistryKey key)
    {
      var result = false;

      if (key != null)
      {
        foreach (var name in key.GetValueNames())
        {
          this[name] = key.GetValue(name) as string;
          result = true;
        }
      }

      return result;
    }

    public void SaveToRegistry(RegistryKey key)
    {
      foreach (DictionaryEntry entry in table)
      {
        key.SetValue(entry.Key as string, entry.Value as string);
      }
    }

    public bool LoadFromArguments()
    {
      var result = false;
      string[] words;

      // "-port:a:b" gives key "port" and value "a:b", because the split keeps later colons;
      // "-debug" gives "debug" with an empty value.
      foreach (var argument in Environment.GetCommandLineArgs())
      {
        if (argument.StartsWith("-"))
        {
          words = argument.Substring(1).Split(new char[] { ':' }, 2);

          if (words.Length > 0)
          {
            this[words[0]] = words.Length == 2 ? words[1] : string.Empty;
            result = true;
          }
        }
      }

      return result;
    }
  }
}
