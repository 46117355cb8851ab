/*
 * Saves and loads objects of any XmlSerializer-compatible type to files or byte arrays, using the
 * suffix and encryption switches that AlralioXmlFile uses for raw XmlDocument files. The public
 * save methods pick the file names and call the private Serialize once or twice. The public loads
 * build a path and call one of the Deserialize overloads, which turn every failure into either a
 * fresh new T() or default(T). The LoadAll methods walk a folder or Resources path and pass each
 * decoded object, with its name, to a callback.
 */
using System;
using System.IO;
using UnityEngine;
using System.Xml.Serialization;

public class AlralioXmlSerialize
{
	/// <summary>
	/// Writes data as UTF-8 XML with no xsi or xsd namespace declarations, creating or overwriting
	/// the file in both branches. The encrypted branch serializes to memory, encodes the buffer in
	/// place and then writes it out.
	/// </summary>
	private static void Serialize<T>(T data, string fullFileName, bool encryption)
	{
        if (!encryption)
        { 
	  		using StreamWriter sw = new StreamWriter (fullFileName, false, System.Text.Encoding.GetEncoding ("utf-8"));

	  		XmlSerializer xz = new XmlSerializer(typeof(T));
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);

            xz.Serialize(sw, data, namespaces);
            sw.Close ();
        }
        else
        {
            using (MemoryStream memory = new MemoryStream())
            {
                StreamWriter sw = new StreamWriter(memory, System.Text.Encoding.GetEncoding("utf-8"));

                XmlSerializer xz = new XmlSerializer(typeof(T));
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                namespaces.Add(string.Empty, string.Empty);

                xz.Serialize(sw, data, namespaces);
                // GetBuffer returns the stream's backing array, so Encryption changes the very
                // bytes that WriteTo copies later; only Length bytes reach the file.
                AlralioXmlFile.Encryption(memory.GetBuffer());
                memory.Seek(0, SeekOrigin.Begin);

                var fs = new FileStream(fullFileName, FileMode.Create);
                using (fs)
                {
                    memory.WriteTo(fs);
                    fs.Flush();
                    fs.Close();
                }

                sw.Close();  
            }
        }
	}

	/// <summary>
	/// Reads the whole file, decoding it first when encryption is true. On any failure, whether a
	/// missing file or XML that does not match T, it logs and returns new T() if createNewIfNoExist
	/// is set, otherwise default(T), which is null for classes. For example, a first launch with no
	/// save file gets an empty new T().
	/// </summary>
	public static T Deserialize<T> (string fullFileName, bool createNewIfNoExist, bool encryption) where T : new ()
	{
        if (!encryption)
        {
            try
            {
                using StreamReader sr = new StreamReader(fullFileName, System.Text.Encoding.GetEncoding("utf-8"));

                XmlSerializer xz = new XmlSerializer(typeof(T));
                T data = (T)xz.Deserialize(sr);
                sr.Close();
                return data;
            }
            catch (Exception e)
            {
                if (createNewIfNoExist)
                {
                    Debug.Log("[" + fullFileName + "] Deserialize from data-stream failed and create empty one: " + e.Message);
                    return new T();
                }
                else
                {
                    Debug.LogError("[" + fullFileName + "]Deserialize from data-stream failed: " + e.Message + "\n" + e.StackTrace);
                    return default(T);
                }
            }
        }
        else
        {
            try
            {
                byte[] memory;
                using (FileStream fs = new FileStream(fullFileName, FileMode.Open))
                {
                    int len = (int)fs.Length;
                    memory = new byte[len];
                    fs.Position = 0;
                    fs.Read(memory, 0, len);
                    fs.Close();
                    // Decoding starts at the file's first byte, matching Serialize, which encoded
                    // from the start of its buffer.
                    memory = AlralioXmlFile.Decryption(memory);
                }
                using (MemoryStream ms = new MemoryStream(memory))
                {
                    StreamReader sr = new StreamReader(ms, System.Text.Encoding.GetEncoding("utf-8"));

                    XmlSerializer xz = new XmlSerializer(typeof(T));
                    T data = (T)xz.Deserialize(sr);
                    sr.Close();
                    return data;
                }
            }
            catch (Exception e)
            {
                if (createNewIfNoExist)
                {
                    Debug.Log("[" + fullFileName + "] Deserialize from data-stream failed and create empty one: " + e.Message);
                    return new T();
                }
                else
                {
                    Debug.LogError("[" + fullFileName + "]Deserialize from data-stream failed: " + e.Message + "\n" + e.StackTrace);
                    return default(T);
                }
            }
        }
	}

    /// <summary>
    /// Byte-array version with the same failure rules; debugName only labels the log messages. With
    /// encryption true, the passed array is decoded in place and keeps the decoded bytes after the
    /// call.
    /// </summary>
    public static T Deserialize<T>(string debugName, byte[] memory, bool createNewIfNoExist, bool encryption) where T : new()
    {
        if (!encryption)
        {
            using (MemoryStream ms = new MemoryStream(memory))
            {
                try
                {
                    XmlSerializer xz = new XmlSerializer(typeof(T));
                    T data = (T)xz.Deserialize(ms);
                    ms.Close();
                    return data;
                }
                catch (Exception e)
                {
                    if (createNewIfNoExist)
                    {
                        Debug.Log("[" + debugName + "] Deserialize from data-stream failed and create empty one: " + e.Message);
                        return new T();
                    }
                    else
                    {
                        Debug.LogError("[" + debugName + "] Deserialize from data-stream failed: " + e.Message + "\n" + e.StackTrace);
                        return default(T);
                    }
                }
            }
        }
        else
        {
            using (MemoryStream ms = new MemoryStream(AlralioXmlFile.Decryption(memory)))
            { 
                try
                {
                    XmlSerializer xz = new XmlSerializer(typeof(T));
                    T data = (T)xz.Deserialize(ms);
                    ms.Close();
                    return data;
                }
                catch (Exception e)
                {
                    if (createNewIfNoExist)
                    {
                        Debug.Log("[" + debugName + "] Deserialize from data-stream failed and create empty one: " + e.Message);
                        return new T();
                    }
                    else
                    {
                        Debug.LogError("[" + debugName + "] Deserialize from data-stream failed: " + e.Message + "\n" + e.StackTrace);
                        return default(T);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same file policy as AlralioXmlLoad.SaveToSavePath: plain .xml when encryption is
    /// off, .d when it is on, and both when the clear-text copy is also requested.
    /// </summary>
    public static void SaveToSavePath<T>(T data, string fileName)
    {
        if (!AlralioXmlFile.encryption || AlralioXmlFile.saveClearTextWhenUseEncryption)
        {
            // clear text
            Serialize<T>(data, AlralioGlobal.savePath + "/" + fileName + AlralioXmlFile.clearTextPostfix, false);
        }
        if (AlralioXmlFile.encryption)
        {
            // encryption
            Serialize<T>(data, AlralioGlobal.savePath + "/" + fileName + AlralioXmlFile.postfix, true);
        }
    }

    public static void SaveToDataPath<T>(T data, string fileName)
    {
        if (!AlralioXmlFile.encryption || AlralioXmlFile.saveClearTextWhenUseEncryption)
        {
            // clear text
            Serialize(data, AlralioGlobal.dataPath + "/" + fileName + AlralioXmlFile.clearTextPostfix, false);
        }
        if (AlralioXmlFile.encryption)
        {
            // encryption
            Serialize(data, AlralioGlobal.dataPath + "/" + fileName + AlralioXmlFile.postfix, true);
        }
    }

    /// <summary>
    /// Reads the file that matches the current encryption switch. By default, a missing or
    /// unreadable file yields new T() rather than null.
    /// </summary>
    public static T LoadFromSavePath<T>(string fileName, bool createNewIfNoExist = true) where T : new()
    {
        return Deserialize<T>(AlralioGlobal.savePath + "/" + fileName + AlralioXmlFile.postfix, createNewIfNoExist, AlralioXmlFile.encryption);
    }

    public static T LoadFromDataPath<T>(string fileName, bool createNewIfNoExist = true) where T : new()
    {
        return Deserialize<T>(AlralioGlobal.dataPath + "/" + fileName + AlralioXmlFile.postfix, createNewIfNoExist, AlralioXmlFile.encryption);
    }

    /// <summary>
    /// Resources assets are always parsed as plain text. A missing asset returns new T() or
    /// default(T) without any log, while a failed parse does log.
    /// </summary>
    public static T LoadFromAsset<T>(string path, bool createNewIfNoExist = true) where T : new()
    {
        TextAsset t = Resources.Load<TextAsset>(path);
        if (t == null)
        {
            return createNewIfNoExist ? new T() : default(T);
        }

        return Deserialize<T>(path, t.bytes, createNewIfNoExist, false);
    }

    public delegate void LoadAction<T>(string name, T data);

    /// <summary>
    /// Calls action for each file directly in the folder that ends in the current postfix, passing
    /// its name without extension. Unreadable files are logged and passed as default(T), so the
    /// callback must accept null for class types, and a missing folder makes GetFiles throw.
    /// </summary>
    public static void LoadAllFromSavePath<T>(string dirPath, LoadAction<T> action) where T : new()
    {
        DirectoryInfo dir = new DirectoryInfo(AlralioGlobal.savePath + "/" + dirPath);
        foreach (var f in dir.GetFiles())
        {
            if (f.Name.EndsWith(AlralioXmlFile.postfix))
            {
                action(Path.GetFileNameWithoutExtension(f.Name), Deserialize<T>(f.FullName, false, AlralioXmlFile.encryption));
            }
        }
    }

    /// <summary>
    /// Works the same as LoadAllFromSavePath, but under dataPath.
    /// </summary>
    public static void LoadAllFromData<T>(string dirPath, LoadAction<T> action) where T : new ()
    {
        DirectoryInfo dir = new DirectoryInfo(AlralioGlobal.dataPath + "/" + dirPath);
        foreach (var f in dir.GetFiles())
        {
            if (f.Name.EndsWith(AlralioXmlFile.postfix))
            {
                action(Path.GetFileNameWithoutExtension(f.Name), Deserialize<T>(f.FullName, false, AlralioXmlFile.encryption));
            }
        }
    }

    public static void LoadAllFromAsset<T>(string dirPath, LoadAction<T> action) where T : new()
    {
        TextAsset[] textAssets = Resources.LoadAll<TextAsset>(dirPath);
        foreach (var t in textAssets)
        {
            // dirPath/name only labels the log messages, and assets are never decoded here.
            action(t.name, Deserialize<T>(dirPath + "/" + t.name, t.bytes, false, false));
        }
    }
}
