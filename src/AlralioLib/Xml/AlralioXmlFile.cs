/*
 * Two static helpers work with XML files under AlralioGlobal.savePath and AlralioGlobal.dataPath.
 * AlralioXmlFile holds the shared switches: whether files are stored encoded, which suffix each
 * kind of file uses, and the byte transform that encodes and decodes them. Its helpers build
 * folder/name+postfix paths to test, delete and list files. AlralioXmlLoad turns files, byte
 * arrays, Resources text assets and StreamingAssets entries into XmlDocument objects and writes
 * documents back, reading those same switches on every call. A file saved under one encryption
 * setting is therefore not found under the other: with encryption on a save writes name.d, but
 * with it off a load looks for name.xml.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.Assertions;

public class AlralioXmlFile
{
    /// <summary>
    /// This switch is read by every path builder, loader and saver here and in AlralioXmlSerialize.
    /// When it is true, postfix is _postfix and file bytes pass through Encryption and Decryption.
    /// </summary>
    public static bool encryption = true;
    private static string _postfix = ".d";
    // without encryption the files are clear text: saved, found and loaded under clearTextPostfix
    public static string postfix { get { return encryption ? _postfix : clearTextPostfix; } set { _postfix = value; } }
    /// <summary>
    /// This only matters when encryption is on. Saves then also write a plain copy under
    /// clearTextPostfix, and deletes remove that copy, but loads never read it.
    /// </summary>
    public static bool saveClearTextWhenUseEncryption = false;
    public static string clearTextPostfix = ".xml";

    /// <summary>
    /// Shifts each byte in place by the parity of its index, +1 at even indexes and +15 at odd
    /// ones, wrapping modulo 256 in the default unchecked context, and returns the same array. For
    /// example, {0x3C, 0xFA} becomes {0x3D, 0x09}, since 0xFA + 15 = 0x109 wraps to 0x09.
    /// </summary>
    public static byte[] Encryption(byte[] data)
    {
        for (int i = 0; i < data.Length; ++i)
        {
            if (i % 2 == 0)
            {
                data[i] += 1;
            }
            else
            {
                data[i] += 15;
            }
        }
        return data;
    }

    /// <summary>
    /// This is the exact inverse of Encryption and also works in place. Parity is counted from
    /// index 0, so the whole file must be passed starting at its first byte, or every later byte
    /// decodes wrongly.
    /// </summary>
    public static byte[] Decryption(byte[] data)
    {
        for (int i = 0; i < data.Length; ++i)
        {
            if (i % 2 == 0)
            {
                data[i] -= 1;
            }
            else
            {
                data[i] -= 15;
            }
        }
        return data;
    }

    /// <summary>
    /// The suffix follows the current encryption switch; for example, with encryption on, profile
    /// checks for profile.d.
    /// </summary>
    public static bool ExistsInSavePath(string fileName)
    {
        string fullName = string.Format("{0}/{1}{2}", AlralioGlobal.savePath, fileName, postfix);
        return File.Exists(fullName);
    }

    public static bool ExistsInDataPath(string fileName)
    {
        string fullName = string.Format("{0}/{1}{2}", AlralioGlobal.dataPath, fileName, postfix);
        return File.Exists(fullName);
    }

    /// <summary>
    /// Directory names get no suffix, unlike the file checks.
    /// </summary>
    public static bool ExistsDirInSavePath(string dirName)
    {
        string fullName = string.Format("{0}/{1}", AlralioGlobal.savePath, dirName);
        return Directory.Exists(fullName);
    }

    public static bool ExistsDirInDataPath(string dirName)
    {
        string fullName = string.Format("{0}/{1}", AlralioGlobal.dataPath, dirName);
        return Directory.Exists(fullName);
    }


    /// <summary>
    /// File.Delete does not throw for an absent file, so deleting a name that was never saved does
    /// nothing. It does throw if the folder itself is missing.
    /// </summary>
    public static void DeleteFileInSavePath(string fileName)
    {
        string fullName = string.Format("{0}/{1}{2}", AlralioGlobal.savePath, fileName, postfix);
        File.Delete(fullName);
        // The plain copy is removed under the same condition that makes saves create it.
        if (encryption && saveClearTextWhenUseEncryption)
        {
            fullName = string.Format("{0}/{1}{2}", AlralioGlobal.savePath, fileName, clearTextPostfix);
            File.Delete(fullName);
        }
    }

    public static void DeleteFileInDataPath(string fileName)
    {
        string fullName = string.Format("{0}/{1}{2}", AlralioGlobal.dataPath, fileName, postfix);
        File.Delete(fullName);
        if (encryption && saveClearTextWhenUseEncryption)
        {
            fullName = string.Format("{0}/{1}{2}", AlralioGlobal.dataPath, fileName, clearTextPostfix);
            File.Delete(fullName);
        }
    }

    /// <summary>
    /// Lists files ending in the current postfix and strips their last extension, so slots/a.d
    /// gives a. The names carry no folder, so to load one, pass slots/a.
    /// </summary>
    public static string[] GetFileNameInSavePath(string dirName)
    {
        string fullDirName = string.Format("{0}/{1}", AlralioGlobal.savePath, dirName);
        string[] files = Directory.GetFiles(fullDirName, "*" + postfix);
        for (int i = 0; i < files.Length; ++i)
        {
            files[i] = Path.GetFileNameWithoutExtension(files[i]);
        }
        return files;
    }

    public static string[] GetFileNameInDataPath(string dirName)
    {
        string fullDirName = string.Format("{0}/{1}", AlralioGlobal.dataPath, dirName);
        string[] files = Directory.GetFiles(fullDirName, "*" + postfix);
        for (int i = 0; i < files.Length; ++i)
        {
            files[i] = Path.GetFileNameWithoutExtension(files[i]);
        }
        return files;
    }
}

/// <summary>
/// Loads and saves XmlDocument objects. Asset loading goes through two replaceable delegates, so
/// callers can switch between Resources, StreamingAssets and data files without changing call
/// sites.
/// </summary>
public class AlralioXmlLoad
{
    public delegate Dictionary<string, XmlDocument> LoadAllFromAssetDelegate (string dirPath);
    public delegate XmlDocument LoadFromAssetDelegate(string path);

    // always clear text
    public static LoadAllFromAssetDelegate LoadAllFromAsset = LoadAllFromAsset_Resources;
    /// <summary>
    /// Like LoadAllFromAsset above, this defaults to Resources. Assign the _StreamingAssets or
    /// _DataFiles variant to read asset paths from those folders instead.
    /// </summary>
    public static LoadFromAssetDelegate LoadFromAsset = LoadFromAsset_Resources;

    /// <summary>
    /// Returns the parsed document. On any failure (missing file, bad bytes or malformed XML) it
    /// logs an error and returns null, unless createRootName is non-empty. In that case it logs a
    /// normal message and returns a new document holding only an empty element of that name; for
    /// example, "save" with no file yields &lt;save/&gt;.
    /// </summary>
    private static XmlDocument LoadXml(string fullFilePath, string createRootName, bool encryption)
    {
        try
        {
            XmlDocument doc = new XmlDocument();
            // A null resolver stops the parser from fetching external DTDs or entities that the
            // file references.
            doc.XmlResolver = null;

            if (encryption)
            {
                byte[] memory;
                // The file is read whole into memory because Decryption needs every byte aligned
                // to index 0 before XmlDocument can parse it.
                using (FileStream fs = new FileStream(fullFilePath, FileMode.Open))
                {
                    int len = (int)fs.Length;
                    memory = new byte[len];
                    fs.Position = 0;
                    fs.Read(memory, 0, len);
                    fs.Close();
                    memory = AlralioXmlFile.Decryption(memory);
                }
                using (MemoryStream ms = new MemoryStream(memory))
                {
                    doc.Load(ms);
                }
            }
            else
            {
                doc.Load(fullFilePath);
            }

            return doc;
        }
        catch (Exception e)
        {
            if (createRootName == null || createRootName == string.Empty)
            {
                Debug.LogError("Load " + fullFilePath + " failed: " + e.Message);
                return null;
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement(createRootName);
                doc.AppendChild(root);
                Debug.Log("Load " + fullFilePath + " failed and create empty one: " + e.Message);
                return doc;
            }
        }
    }

    /// <summary>
    /// Follows the same result rules as the path overload. With encryption true, the caller's array
    /// is decoded in place and holds decoded bytes afterwards.
    /// </summary>
    private static XmlDocument LoadXml(byte[] data, string createRootName, bool encryption)
    {
        try
        {

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            if (encryption)
            {
                using (MemoryStream ms = new MemoryStream(AlralioXmlFile.Decryption(data)))
                {
                    doc.Load(ms);
                }
            }
            else
            {
                using (MemoryStream ms = new MemoryStream(data))
                {
                    doc.Load(ms);
                }
            }

            return doc;
        }
        catch (Exception e)
        {
            if (createRootName == null || createRootName == string.Empty)
            {
                Debug.LogError("Load Xml from data-stream failed " + e.Message);
                return null;
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement(createRootName);
                doc.AppendChild(root);
                Debug.Log("Load Xml from data-stream failed  and create empty one: " + e.Message);
                return doc;
            }
        }        
    }

    /// <summary>
    /// This coroutine yields the WWW request once, then fills the caller's doc. A parse failure is
    /// only logged and leaves doc without a root, which the caller treats as failure.
    /// </summary>
    private static IEnumerator _LoadXMLFromWWW(string filePath, XmlDocument doc)
    {
        WWW www = new WWW(filePath);
        yield return www;
        if (www.isDone)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream(www.bytes))
                {
                    doc.Load(ms);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Load Xml from data-stream failed " + e.Message);
            }
        }
        else
        {
            Debug.Log("Load Xml WWW is not done: " + www.error);
        }
        www.Dispose();
    }

    /// <summary>
    /// Runs the coroutine synchronously on the calling thread, sleeping in 1 ms steps until each
    /// yielded WWW is done, so the caller blocks until the request finishes.
    /// </summary>
    private static XmlDocument LoadXmlFromWWW(string fullPath)
    {
        int maxCount = 5;

        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        IEnumerator enu = _LoadXMLFromWWW(fullPath, doc);
        while(enu.MoveNext())
        {
            WWW www = enu.Current as WWW;
            while (www != null && !www.isDone)
            {
                System.Threading.Thread.Sleep(1);
            }
            // Each MoveNext step uses up one try, and a sixth step returns null. _LoadXMLFromWWW
            // yields only once, so the loop normally runs a single step.
            --maxCount;
            if (maxCount < 0)
            {
                Debug.LogError("LoadXmlFromWWW try many time but fail");
                return null;
            }
        }
        // A document with no root means the download or the parse failed, so it is reported as
        // null.
        return doc.DocumentElement == null ? null : doc;
    }

    /// <summary>
    /// Encrypted saves serialize to memory first, encode the buffer in place and copy it out.
    /// WriteTo copies only the stream's Length bytes, so spare capacity in the GetBuffer array
    /// never reaches the file.
    /// </summary>
    private static void SaveXml(XmlDocument doc, string fullFilePath, bool encryption)
    {
        if (encryption)
        {
            MemoryStream ms = new MemoryStream();
            doc.Save(ms);
            AlralioXmlFile.Encryption(ms.GetBuffer());
            ms.Seek(0, SeekOrigin.Begin);

            FileStream fs = new FileStream(fullFilePath, FileMode.Create);
            using (fs)
            {
                ms.WriteTo(fs);
                fs.Flush();
                fs.Close();
            }
        }
        else
        {
            doc.Save(fullFilePath);
        }
    }

    /// <summary>
    /// Loads every .xml file directly in the folder, without subfolders, keyed by file name with
    /// the suffix removed (a.xml gives a). Other files are ignored, and documents that fail to
    /// parse are left out after LoadXml logs them.
    /// </summary>
    public static Dictionary<string, XmlDocument> LoadAllFromAsset_StreamingAssets(string path)
    {
        Dictionary<string, XmlDocument> rv = new Dictionary<string, XmlDocument>();
        string fullPath = Application.streamingAssetsPath + "/" + path;
        DirectoryInfo dir = new DirectoryInfo(fullPath);

        foreach (var f in dir.GetFiles())
        {
            if (f.Name.EndsWith(AlralioXmlFile.clearTextPostfix))
            {
                // A path with a URL scheme cannot be opened as a file, so it goes through the WWW
                // loader.
                if (f.FullName.Contains("://")) 
                {
                    var doc = LoadXmlFromWWW(f.FullName);
                    if (doc != null)
                    {
                        rv.Add(f.Name.Replace(AlralioXmlFile.clearTextPostfix, string.Empty), doc);
                    }
                }
                else
                {
                    var doc = LoadXml(f.FullName, string.Empty, false);
                    if (doc != null)
                    {
                        rv.Add(f.Name.Replace(AlralioXmlFile.clearTextPostfix, string.Empty), doc);
                    }
                }
            }
        }
        return rv;
    }

    // Note: path is same as Resources.LoadAll
    public static Dictionary<string, XmlDocument> LoadAllFromAsset_Resources(string path)
    {
        // Keys are asset names as Unity reports them, without extension. Assets whose bytes do not
        // parse are left out.
        Dictionary<string, XmlDocument> rv = new Dictionary<string, XmlDocument>();
        TextAsset[] textAssets = Resources.LoadAll<TextAsset>(path);
        foreach (var t in textAssets)
        {
            var doc = LoadXml(t.bytes, string.Empty, false);
            if (doc != null)
            {
                rv.Add(t.name, doc);
            }
        }
        return rv;
    }

    /// <summary>
    /// Works like the StreamingAssets variant but is rooted at AlralioGlobal.dataPath, and it
    /// always reads plain text whatever the encryption switch says.
    /// </summary>
    public static Dictionary<string, XmlDocument> LoadAllFromAsset_DataFiles(string path)
    {
        Dictionary<string, XmlDocument> rv = new Dictionary<string, XmlDocument>();
        string fullPath = AlralioGlobal.dataPath + "/" + path;
        DirectoryInfo dir = new DirectoryInfo(fullPath);

        foreach (var f in dir.GetFiles())
        {
            if (f.Name.EndsWith(AlralioXmlFile.clearTextPostfix))
            {
                var doc = LoadXml(f.FullName, string.Empty, false);
                if (doc != null)
                {
                    rv.Add(f.Name.Replace(AlralioXmlFile.clearTextPostfix, string.Empty), doc);
                }
            }
        }
        return rv;
    }

    public static XmlDocument LoadFromAsset_StreamingAssets(string path)
    {
        // The suffix is appended before Path.Combine, so callers pass names without an extension;
        // config becomes streamingAssetsPath/config.xml.
        path = path + AlralioXmlFile.clearTextPostfix;
        string s = System.IO.Path.Combine(Application.streamingAssetsPath, path);

        if (s.Contains("://"))
        {
            return LoadXmlFromWWW(s);
        }
        else
        {
            return LoadXml(s, string.Empty, false);
        }
    }

    // Note: path is same as Resources.Load
    public static XmlDocument LoadFromAsset_Resources(string path)
    {
        // A missing asset is logged and returns null instead of throwing.
        TextAsset t = Resources.Load<TextAsset>(path);
        if (t == null)
        {
            Debug.LogError("Resources: " + path + " not found ");
            return null;
        }
        return LoadXml(t.bytes, string.Empty, false);
    }

    public static XmlDocument LoadFromAsset_DataFiles (string path)
    {
        // Always reads plain text with the .xml suffix, ignoring the encryption switch.
        return LoadXml(AlralioGlobal.dataPath + "/" + path + AlralioXmlFile.clearTextPostfix, string.Empty, false);
    }

    /// <summary>
    /// Both the suffix and the decoding follow the encryption switch, so with it on this reads
    /// name.d and decodes it. Leaving createRootName empty turns a missing file into null.
    /// </summary>
    public static XmlDocument LoadFromSavePath (string path, string createRootName = "")
    {
        return LoadXml(AlralioGlobal.savePath + "/" + path + AlralioXmlFile.postfix, createRootName, AlralioXmlFile.encryption);
    }

    public static XmlDocument LoadFromDataPath(string path, string createRootName = "")
    {
        return LoadXml(AlralioGlobal.dataPath + "/" + path + AlralioXmlFile.postfix, createRootName, AlralioXmlFile.encryption);
    }

    /// <summary>
    /// Writes up to two files. With encryption off it writes only name.xml; with encryption on it
    /// writes name.d, plus name.xml when saveClearTextWhenUseEncryption is set.
    /// </summary>
    public static void SaveToSavePath(XmlDocument doc, string path)
    {
        if (!AlralioXmlFile.encryption || AlralioXmlFile.saveClearTextWhenUseEncryption)
        {
            // clear text
            SaveXml(doc, AlralioGlobal.savePath + "/" + path + AlralioXmlFile.clearTextPostfix, false);
        }

        if (AlralioXmlFile.encryption)
        {
            // encryption
            SaveXml(doc, AlralioGlobal.savePath + "/" + path + AlralioXmlFile.postfix, true);
        }
    }

    public static void SaveToDataPath(XmlDocument doc, string path)
    {
        if (!AlralioXmlFile.encryption || AlralioXmlFile.saveClearTextWhenUseEncryption)
        {
            // clear text
            SaveXml(doc, AlralioGlobal.dataPath + "/" + path + AlralioXmlFile.clearTextPostfix, false);
        }
        if (AlralioXmlFile.encryption)
        {
            // encryption
            SaveXml(doc, AlralioGlobal.dataPath + "/" + path + AlralioXmlFile.postfix, true);
        }
    }
}
