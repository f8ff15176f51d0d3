using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

/// <summary>
/// A property list: a dictionary whose values are strings, numbers, bools, dates, data, arrays (ArrayList) and
/// nested property lists. It is read and written as an XML property list (.plist). The save format needs no
/// encoding, so the key passed to LoadFromFile/SaveToFile is not used.
/// </summary>
public class GameEnginePropertyList : Dictionary<string, object>
{
    const string DateFormat = "yyyy-MM-dd'T'HH:mm:ss'Z'";

    public bool LoadFromFile(string path, string key)
    {
        if (!File.Exists(path))
            return false;

        return LoadFromString(File.ReadAllText(path));
    }

    /// <summary>
    /// Replaces the contents with the plist's root dictionary; false (and left empty) when the text is no plist.
    /// </summary>
    public bool LoadFromString(string text)
    {
        Clear();
        try
        {
            // Saved files carry a DOCTYPE. XmlReader's default setting prohibits DTDs and throws
            // on them, so ignoring them lets our own output load back.
            using (XmlReader reader = XmlReader.Create(new StringReader(text), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
            {
                XElement root = XDocument.Load(reader).Root;
                // The root may be either a <plist> wrapper around a dict or a bare <dict>.
                XElement dict = root.Name == "plist" ? root.Elements().FirstOrDefault() : root;
                if (dict == null || dict.Name != "dict")
                    return false;

                Fill(this, dict);
            }
            return true;
        }
        catch (XmlException)
        {
            Clear();
            return false;
        }
    }

    public bool SaveToFile(string path, string key)
    {
        XDocument document = new XDocument(
            new XDeclaration("1.0", "UTF-8", null),
            new XDocumentType("plist", "-//Apple//DTD PLIST 1.0//EN", "http://www.apple.com/DTDs/PropertyList-1.0.dtd", null),
            new XElement("plist", new XAttribute("version", "1.0"), ToElement(this)));

        using (MemoryStream bytes = new MemoryStream())
        {
            // The UTF-8 is written without a BOM.
            using (XmlWriter writer = XmlWriter.Create(bytes, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) }))
            {
                document.Save(writer);
            }
            // The whole document is serialized in memory first, so the file is written in one
            // call.
            return GameEngineStorage.WriteToFileAtomically(path, bytes.ToArray());
        }
    }

    static void Fill(GameEnginePropertyList list, XElement dict)
    {
        // Keys and values alternate. A value with no key before it is skipped, a trailing key is
        // dropped, and a repeated key keeps its last value.
        string key = null;
        foreach (XElement element in dict.Elements())
        {
            if (element.Name == "key")
            {
                key = element.Value;
            }
            else if (key != null)
            {
                list[key] = FromElement(element);
                key = null;
            }
        }
    }

    static object FromElement(XElement element)
    {
        switch (element.Name.LocalName)
        {
            case "dict":
                GameEnginePropertyList list = new GameEnginePropertyList();
                Fill(list, element);
                return list;
            case "array":
                return new ArrayList(element.Elements().Select(FromElement).ToList());
            case "integer":
                long number = long.Parse(element.Value.Trim(), CultureInfo.InvariantCulture);
                // Values that fit are boxed as int, so "42" comes back as int 42 and "5000000000"
                // as long.
                return number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number;
            case "real":
                return double.Parse(element.Value.Trim(), CultureInfo.InvariantCulture);
            case "true":
                return true;
            case "false":
                return false;
            case "date":
                DateTime date = DateTime.Parse(element.Value.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
                // MinValue is left as parsed so it still equals DateTime.MinValue after loading.
                // Any other date is turned back into local time, mirroring the UTC conversion on
                // save.
                return date == DateTime.MinValue ? date : date.ToLocalTime();
            case "data":
                return Convert.FromBase64String(element.Value.Trim());
        }
        return element.Value;
    }

    static XElement ToElement(object value)
    {
        // String and byte[] are tested before IEnumerable, which both also implement.
        if (value is string)
            return new XElement("string", value);
        if (value is bool)
            return new XElement((bool)value ? "true" : "false");
        if (value is int || value is long || value is short || value is byte || value is uint)
            return new XElement("integer", Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
        if (value is float || value is double || value is decimal)
            return new XElement("real", Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
        if (value is DateTime)
            return new XElement("date", ((DateTime)value).ToUniversalTime().ToString(DateFormat, CultureInfo.InvariantCulture));
        if (value is byte[])
            return new XElement("data", Convert.ToBase64String((byte[])value));
        // Dictionaries must be matched before the IEnumerable branch, since they are enumerable
        // too. This includes GameEnginePropertyList itself.
        if (value is IDictionary)
        {
            XElement dict = new XElement("dict");
            foreach (DictionaryEntry entry in (IDictionary)value)
            {
                dict.Add(new XElement("key", entry.Key), ToElement(entry.Value));
            }
            return dict;
        }
        if (value is IEnumerable)
            return new XElement("array", ((IEnumerable)value).Cast<object>().Select(ToElement));

        // Any other type is saved as its text and loads back as a string.
        return new XElement("string", Convert.ToString(value, CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The value at a '/' separated path of nested dictionaries ("Newsfeed/Pacing"), or defaultValue.
    /// </summary>
    public object GetValueForPath(string path, object defaultValue = null)
    {
        object value = this;
        // An empty path splits to one empty key.
        foreach (string key in path.Split('/'))
        {
            GameEnginePropertyList list = value as GameEnginePropertyList;
            // Stepping into anything that is not a nested list ends the walk with defaultValue.
            if (list == null || !list.TryGetValue(key, out value))
                return defaultValue;
        }
        return value;
    }

    object Get(string key)
    {
        object value;
        if (TryGetValue(key, out value))
            return value;

        // A stored key that contains '/' wins over reading it as a path.
        return key.Contains("/") ? GetValueForPath(key) : null;
    }

    public string getString(string key, string defaultValue = null)
    {
        object value = Get(key);
        return value == null ? defaultValue : Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public int getInt(string key, int defaultValue = 0)
    {
        object value = Get(key);
        // A long outside the int range throws OverflowException here.
        return value == null ? defaultValue : Convert.ToInt32(value, CultureInfo.InvariantCulture);
    }

    public bool getBool(string key, bool defaultValue = false)
    {
        object value = Get(key);
        return value == null ? defaultValue : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
    }

    public DateTime getDate(string key, DateTime defaultValue)
    {
        object value = Get(key);
        return value == null ? defaultValue : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
    }

    public void setString(string key, string value)
    {
        this[key] = value;
    }

    public void setInt(string key, int value)
    {
        this[key] = value;
    }

    public void setBool(string key, bool value)
    {
        this[key] = value;
    }

    public void setDate(string key, DateTime value)
    {
        this[key] = value;
    }
}
