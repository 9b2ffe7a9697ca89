// Stand-in for GH_IO.dll (namespace GH_IO.Serialization): the key/value archive Grasshopper saves
// definitions with. A chunk holds named (optionally indexed) values and nested chunks; an archive
// holds top-level chunks and reads/writes them as XML text or a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GH_IO.Serialization
{
    /// <summary>An object that writes itself to and reads itself from an archive chunk.</summary>
    public partial interface GH_ISerializable
    {
        bool Write(GH_IWriter writer);
        bool Read(GH_IReader reader);
    }

    public partial interface GH_IWriter
    {
        string Name { get; }
        void SetString(string itemName, string itemValue);
        void SetInt32(string itemName, int itemValue);
        void SetDouble(string itemName, double itemValue);
        void SetBoolean(string itemName, bool itemValue);
        void SetGuid(string itemName, Guid itemValue);
        void SetGuid(string itemName, int itemIndex, Guid itemValue);
        GH_IWriter CreateChunk(string chunkName);
        GH_IWriter CreateChunk(string chunkName, int chunkIndex);
    }

    public partial interface GH_IReader
    {
        string Name { get; }
        bool ItemExists(string itemName);
        string GetString(string itemName);
        bool TryGetString(string itemName, ref string value);
        int GetInt32(string itemName);
        bool TryGetInt32(string itemName, ref int value);
        bool TryGetDouble(string itemName, ref double value);
        bool TryGetBoolean(string itemName, ref bool value);
        Guid GetGuid(string itemName);
        Guid GetGuid(string itemName, int itemIndex);
        GH_IReader FindChunk(string chunkName);
        GH_IReader FindChunk(string chunkName, int chunkIndex);
    }

    /// <summary>One chunk of an archive: named values (kept as invariant text) and child chunks.</summary>
    public partial class GH_Chunk : GH_IWriter, GH_IReader
    {
        readonly Dictionary<string, string> _items = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly List<string> _itemOrder = new List<string>();
        readonly Dictionary<string, GH_Chunk> _chunks = new Dictionary<string, GH_Chunk>(StringComparer.OrdinalIgnoreCase);
        readonly List<string> _chunkOrder = new List<string>();

        public GH_Chunk(string name)
        {
            Name = name;
        }

        public string Name { get; }

        static string Key(string name, int? index) => index.HasValue ? name + "[" + index.Value + "]" : name;

        void Set(string name, int? index, string value)
        {
            string key = Key(name, index);
            if (!_items.ContainsKey(key))
                _itemOrder.Add(key);
            _items[key] = value;
        }

        string Get(string name, int? index)
        {
            if (!_items.TryGetValue(Key(name, index), out string value))
                throw new KeyNotFoundException("Item '" + Key(name, index) + "' not found in chunk '" + Name + "'.");
            return value;
        }

        static string Text(IFormattable v) => v.ToString(v is double ? "R" : null, CultureInfo.InvariantCulture);

        public void SetString(string itemName, string itemValue) => Set(itemName, null, itemValue);
        public void SetInt32(string itemName, int itemValue) => Set(itemName, null, Text(itemValue));
        public void SetDouble(string itemName, double itemValue) => Set(itemName, null, Text(itemValue));
        public void SetBoolean(string itemName, bool itemValue) => Set(itemName, null, itemValue.ToString());
        public void SetGuid(string itemName, Guid itemValue) => Set(itemName, null, itemValue.ToString());
        public void SetGuid(string itemName, int itemIndex, Guid itemValue) => Set(itemName, itemIndex, itemValue.ToString());

        public GH_IWriter CreateChunk(string chunkName) => AddChunk(Key(chunkName, null), chunkName);
        public GH_IWriter CreateChunk(string chunkName, int chunkIndex) => AddChunk(Key(chunkName, chunkIndex), chunkName);

        GH_Chunk AddChunk(string key, string name)
        {
            var chunk = new GH_Chunk(name);
            if (!_chunks.ContainsKey(key))
                _chunkOrder.Add(key);
            _chunks[key] = chunk;
            return chunk;
        }

        public bool ItemExists(string itemName) => _items.ContainsKey(itemName);

        public string GetString(string itemName) => Get(itemName, null);
        public int GetInt32(string itemName) => int.Parse(Get(itemName, null), CultureInfo.InvariantCulture);
        public Guid GetGuid(string itemName) => Guid.Parse(Get(itemName, null));
        public Guid GetGuid(string itemName, int itemIndex) => Guid.Parse(Get(itemName, itemIndex));

        public bool TryGetString(string itemName, ref string value) => TryGet(itemName, s => s, ref value);
        public bool TryGetInt32(string itemName, ref int value) => TryGet(itemName, s => int.Parse(s, CultureInfo.InvariantCulture), ref value);
        public bool TryGetDouble(string itemName, ref double value) => TryGet(itemName, s => double.Parse(s, CultureInfo.InvariantCulture), ref value);
        public bool TryGetBoolean(string itemName, ref bool value) => TryGet(itemName, bool.Parse, ref value);

        /// <summary>Sets value from the item when it exists and parses; else leaves it and gives false.</summary>
        bool TryGet<V>(string itemName, Func<string, V> parse, ref V value)
        {
            if (!_items.TryGetValue(itemName, out string text))
                return false;
            try
            {
                value = parse(text);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public GH_IReader FindChunk(string chunkName) => _chunks.TryGetValue(Key(chunkName, null), out GH_Chunk c) ? c : null;
        public GH_IReader FindChunk(string chunkName, int chunkIndex) => _chunks.TryGetValue(Key(chunkName, chunkIndex), out GH_Chunk c) ? c : null;

        internal XElement ToXml(string key)
        {
            var element = new XElement("chunk", new XAttribute("key", key), new XAttribute("name", Name));
            foreach (string k in _itemOrder)
                element.Add(new XElement("item", new XAttribute("key", k), _items[k]));
            foreach (string k in _chunkOrder)
                element.Add(_chunks[k].ToXml(k));
            return element;
        }

        internal static GH_Chunk FromXml(XElement element)
        {
            var chunk = new GH_Chunk((string)element.Attribute("name"));
            foreach (XElement item in element.Elements("item"))
                chunk.Set((string)item.Attribute("key"), null, item.Value);
            foreach (XElement child in element.Elements("chunk"))
            {
                string key = (string)child.Attribute("key");
                chunk._chunkOrder.Add(key);
                chunk._chunks[key] = FromXml(child);
            }
            return chunk;
        }
    }

    /// <summary>
    /// An archive of named top-level chunks. AppendObject writes an object into a new chunk,
    /// ExtractObject reads it back; Serialize_Xml/Deserialize_Xml and WriteToFile/ReadFromFile
    /// turn the archive into text and back.
    /// </summary>
    public partial class GH_Archive
    {
        GH_Chunk _root = new GH_Chunk("Archive");

        public bool AppendObject(GH_ISerializable obj, string name) => obj.Write(_root.CreateChunk(name));

        public bool ExtractObject(GH_ISerializable obj, string name)
        {
            GH_IReader chunk = _root.FindChunk(name);
            return chunk != null && obj.Read(chunk);
        }

        /// <summary>
        /// The XML uses this stub's own layout of nested chunk and item elements with key
        /// attributes. That layout is not the schema GH_IO writes, which also records each item's
        /// type, so the two cannot read each other's text.
        /// </summary>
        public string Serialize_Xml() => new XDocument(_root.ToXml("Archive")).ToString();

        public bool Deserialize_Xml(string xml)
        {
            _root = GH_Chunk.FromXml(XDocument.Parse(xml).Root);
            return true;
        }

        public bool WriteToFile(string path, bool overwrite, bool createBackup)
        {
            if (File.Exists(path) && !overwrite)
                return false;
            // Always writes XML text and ignores createBackup. GH_IO chooses a binary or an XML
            // format from the file's extension and can back up an existing file before overwriting
            // it.
            File.WriteAllText(path, Serialize_Xml());
            return true;
        }

        public bool ReadFromFile(string path) => Deserialize_Xml(File.ReadAllText(path));
    }
}
