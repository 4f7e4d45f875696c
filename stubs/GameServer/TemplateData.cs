// Part of the game server stand-in: reads the game's template XML files (the rows' attributes) with System.Xml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Stubs.GameServer
{
    /// <summary>
    /// One row of a template file: its attributes by (lower-case) name, and its element for what lies deeper
    /// (lists of child rows).
    /// </summary>
    public sealed class TemplateRow
    {
        private readonly Dictionary<string, string> _attributes;

        internal TemplateRow(Dictionary<string, string> attributes, XmlElement element)
        {
            _attributes = attributes;
            Element = element;
        }

        public XmlElement Element { get; private set; }

        public string Id
        {
            get { return Get("id"); }
        }

        /// <summary>The attribute's value, or <paramref name="defaultValue"/> where the row has none.</summary>
        public string Get(string name, string defaultValue = null)
        {
            string value;
            return _attributes.TryGetValue(name, out value) ? value : defaultValue;
        }

        public long GetInt64(string name, long defaultValue = 0)
        {
            long value;
            return long.TryParse(Get(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public int GetInt32(string name, int defaultValue = 0)
        {
            return (int)GetInt64(name, defaultValue);
        }

        public byte GetByte(string name, byte defaultValue = 0)
        {
            var value = GetInt64(name, defaultValue);
            return value < byte.MinValue || value > byte.MaxValue ? defaultValue : (byte)value;
        }

        public IEnumerable<string> Names
        {
            get { return _attributes.Keys; }
        }
    }

    /// <summary>
    /// The template files under the data folder (Data/StreamingAssets/Templates), one per template type, named as in
    /// the game's TemplateLoader ("Player" -> Player.xml). A file's rows are the root's child elements; a file is read
    /// once and kept.
    /// </summary>
    public sealed class TemplateData
    {
        private readonly Dictionary<string, List<TemplateRow>> _files =
            new Dictionary<string, List<TemplateRow>>(StringComparer.OrdinalIgnoreCase);

        public TemplateData(string directory)
        {
            Directory = directory;
        }

        /// <summary>The templates folder (it holds ServerList.xml, Config.xml, Player.xml, ...).</summary>
        public string Directory { get; private set; }

        /// <summary>The rows of FILE.xml; empty where the file is missing.</summary>
        public IList<TemplateRow> Rows(string file)
        {
            lock (_files)
            {
                List<TemplateRow> rows;
                if (!_files.TryGetValue(file, out rows))
                {
                    rows = string.IsNullOrEmpty(Directory) ? new List<TemplateRow>() : ReadRows(Path.Combine(Directory, file + ".xml"));
                    _files[file] = rows;
                }
                return rows;
            }
        }

        /// <summary>The row of FILE.xml with that id, or null.</summary>
        public TemplateRow Find(string file, string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            foreach (var row in Rows(file))
            {
                if (string.Equals(row.Id, id, StringComparison.Ordinal))
                    return row;
            }
            return null;
        }

        /// <summary>Reads the rows of an XML file: the root's child elements (or, if none, the root itself).</summary>
        public static List<TemplateRow> ReadRows(string path)
        {
            var rows = new List<TemplateRow>();
            if (!File.Exists(path))
                return rows;
            var document = new XmlDocument();
            document.Load(path);
            var root = document.DocumentElement;
            if (root == null)
                return rows;
            foreach (XmlNode node in root.ChildNodes)
            {
                var element = node as XmlElement;
                if (element != null)
                    rows.Add(ToRow(element));
            }
            if (rows.Count == 0 && root.Attributes.Count > 0)
                rows.Add(ToRow(root));
            return rows;
        }

        internal static TemplateRow ToRow(XmlElement element)
        {
            var attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (XmlAttribute attribute in element.Attributes)
                attributes[attribute.Name] = attribute.Value;
            // a child element's attributes stand as "Child.attribute" (DestinyTower's FirstPassAward.itemsstr)
            foreach (XmlNode child in element.ChildNodes)
                if (child is XmlElement && child.Attributes != null)
                    foreach (XmlAttribute attribute in child.Attributes)
                        if (!attributes.ContainsKey(child.Name + "." + attribute.Name))
                            attributes[child.Name + "." + attribute.Name] = attribute.Value;
            return new TemplateRow(attributes, element);
        }

        /// <summary>
        /// Finds the templates folder: DIR itself if it holds template files, else DIR/StreamingAssets/Templates or
        /// DIR/Data/StreamingAssets/Templates. Without DIR, looks for Data/StreamingAssets/Templates in the current
        /// folder, the program's folder and their parents. Null if none is found.
        /// </summary>
        public static string FindTemplatesDirectory(string dir)
        {
            if (!string.IsNullOrEmpty(dir))
            {
                foreach (var candidate in new[]
                         {
                             dir,
                             Path.Combine(dir, "StreamingAssets", "Templates"),
                             Path.Combine(dir, "Data", "StreamingAssets", "Templates")
                         })
                {
                    if (System.IO.Directory.Exists(candidate) &&
                        (File.Exists(Path.Combine(candidate, "ServerList.xml")) || File.Exists(Path.Combine(candidate, "Config.xml"))))
                        return Path.GetFullPath(candidate);
                }
                var templates = Path.Combine(dir, "Data", "StreamingAssets", "Templates");
                if (System.IO.Directory.Exists(templates))
                    return Path.GetFullPath(templates);
                return System.IO.Directory.Exists(dir) ? Path.GetFullPath(dir) : null;
            }

            foreach (var start in new[] { System.IO.Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var folder = new DirectoryInfo(start); folder != null; folder = folder.Parent)
                {
                    var candidate = Path.Combine(folder.FullName, "Data", "StreamingAssets", "Templates");
                    if (System.IO.Directory.Exists(candidate))
                        return candidate;
                }
            }
            return null;
        }
    }
}
