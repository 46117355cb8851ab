/*
 * Checks the XML storage helpers against a temporary folder. Documents are saved and loaded in the
 * save path, per slot, and the data path, with and without encryption. They are also read from
 * Resources, StreamingAssets and the data files, and typed objects go through XmlSerializer. The
 * string-keyed dictionary types and the attribute readers are covered as well. Each test gets its
 * own root: AlralioGlobal.dataPath is the persistent folder, Application.dataPath the game folder,
 * and Dispose restores the game path and deletes the root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

/// <summary>
/// Serialized as elements, as in &lt;SaveData&gt;&lt;gold&gt;1&lt;/gold&gt;&lt;/SaveData&gt;.
/// </summary>
public class SaveData
{
    public int gold;
    public string hero;
}

/// <summary>
/// Each dictionary entry is written as an Item element with name and level attributes.
/// </summary>
[XmlRoot("Item")]
public class Hero
{
    [XmlAttribute] public string name;
    [XmlAttribute] public int level;
}

/// <summary>
/// A dictionary of Hero entries, rooted at AlralioXmlDictionary_Item as the expected output string
/// requires.
/// </summary>
[XmlRoot("AlralioXmlDictionary_Item")]
public class HeroDict : AlralioXmlDictionary_Item<Hero>
{
}

/// <summary>
/// Holds the dictionaries as members, with a plain field after them to show that reading each
/// dictionary stops at its own end tag.
/// </summary>
public class Bag
{
    public AlralioXmlDictionary_ContentInt ints;
    public AlralioXmlDictionary_Content texts;
    public HeroDict heroes;
    public string after;
}

/// <summary>
/// Flag values for the combined-enum reader.
/// </summary>
[Flags]
public enum Element { None = 0, Fire = 1, Ice = 2, Wind = 4 }

public class XmlTests : IDisposable
{
    /// <summary>
    /// A fresh folder per test, since xUnit makes a new instance for each test.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), "alralio-xml-" + Guid.NewGuid().ToString("N"));
    readonly string oldDataPath = Application.dataPath;

    /// <summary>
    /// Encryption is on and no clear copy is written unless a test changes these static settings.
    /// The empty slot makes the save path the same folder as the data path.
    /// </summary>
    public XmlTests()
    {
        Scene.Clear();
        Directory.CreateDirectory(root);
        AlralioGlobal.dataPath = root + "/persistent";
        AlralioGlobal.saveSlotName = string.Empty;
        Application.dataPath = root + "/game";
        AlralioXmlFile.encryption = true;
        AlralioXmlFile.saveClearTextWhenUseEncryption = false;
    }

    public void Dispose()
    {
        Application.dataPath = oldDataPath;
        Directory.Delete(root, true);
    }

    static XmlDocument Doc(string xml)
    {
        var doc = new XmlDocument();
        doc.LoadXml(xml);
        return doc;
    }

    static string Write(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    // a save in a slot, encrypted with its clear copy, found, listed, loaded and deleted.
    [Fact]
    public void SavesEncryptedInSlotAndLoadsBack()
    {
        AlralioGlobal.saveSlotName = "slot1";
        AlralioXmlFile.saveClearTextWhenUseEncryption = true;
        Directory.CreateDirectory(AlralioGlobal.dataPath + "/slot1/maps");
        // With slot1 set, the save path is persistent/slot1; asking for a clear copy writes both
        // game.d and game.xml.
        AlralioXmlLoad.SaveToSavePath(Doc("<Save gold=\"12\"/>"), "maps/game");

        string d = root + "/persistent/slot1/maps/game.d";
        byte[] clear = File.ReadAllBytes(root + "/persistent/slot1/maps/game.xml");
        // The .d bytes differ from the clear file, and Decryption turns them back into it exactly.
        Assert.NotEqual(clear, File.ReadAllBytes(d));
        Assert.Equal(clear, AlralioXmlFile.Decryption(File.ReadAllBytes(d)));
        Assert.Equal("12", AlralioXmlLoad.LoadFromSavePath("maps/game").DocumentElement.GetAttribute("gold"));
        Assert.True(AlralioXmlFile.ExistsInSavePath("maps/game"));
        // The data path has no slot, so the file is not found there, though the slot folder is.
        Assert.False(AlralioXmlFile.ExistsInDataPath("maps/game"));
        Assert.True(AlralioXmlFile.ExistsDirInSavePath("maps"));
        Assert.True(AlralioXmlFile.ExistsDirInDataPath("slot1"));
        // One name, game, though both game.d and game.xml are in the folder.
        Assert.Equal(new[] { "game" }, AlralioXmlFile.GetFileNameInSavePath("maps"));

        // Deleting removes both files.
        AlralioXmlFile.DeleteFileInSavePath("maps/game");
        Assert.Empty(Directory.GetFiles(root + "/persistent/slot1/maps"));
    }

    // without encryption the data path holds the clear file, and it is found and loaded.
    [Fact]
    public void SavesClearTextWithoutEncryption()
    {
        // With encryption off the file is plain.xml; a leading byte order mark, if written, is
        // trimmed before comparing.
        AlralioXmlFile.encryption = false;
        Directory.CreateDirectory(AlralioGlobal.dataPath);
        AlralioXmlLoad.SaveToDataPath(Doc("<Save gold=\"3\"/>"), "plain");

        Assert.Equal("<Save gold=\"3\" />", File.ReadAllText(root + "/persistent/plain.xml").Trim('\uFEFF'));
        Assert.Equal("3", AlralioXmlLoad.LoadFromDataPath("plain").DocumentElement.GetAttribute("gold"));
        Assert.Equal(new[] { "plain" }, AlralioXmlFile.GetFileNameInDataPath(""));
        AlralioXmlFile.DeleteFileInDataPath("plain");
        Assert.False(AlralioXmlFile.ExistsInDataPath("plain"));
    }

    [Fact]
    public void MissingFileGivesEmptyRootOrNullWithError()
    {
        // A missing save with a root name gives a new document with that empty root and no error.
        // Without one, the load gives null and logs an error naming none.d, the encrypted file
        // name.
        Assert.Equal("Save", AlralioXmlLoad.LoadFromSavePath("none", "Save").DocumentElement.Name);
        Assert.DoesNotContain(Scene.log, l => l.StartsWith("Error"));
        Assert.Null(AlralioXmlLoad.LoadFromDataPath("none"));
        Assert.Contains(Scene.log, l => l.StartsWith("Error: Load ") && l.Contains("none.d failed"));
    }

    // documents from Resources (the default), StreamingAssets and the data files.
    [Fact]
    public void ReadsDocumentsFromAssets()
    {
        // Resources under Application.dataPath holds the default assets and StreamingAssets sits
        // beside it. The data files are read from the persistent folder.
        Write(root + "/game/Resources/Levels/a.xml", "<Level n=\"a\"/>");
        Write(root + "/game/Resources/Levels/b.xml", "<Level n=\"b\"/>");
        Write(root + "/game/StreamingAssets/Levels/c.xml", "<Level n=\"c\"/>");
        Write(root + "/persistent/Levels/d.xml", "<Level n=\"d\"/>");

        Assert.Equal("a", AlralioXmlLoad.LoadFromAsset("Levels/a").DocumentElement.GetAttribute("n"));
        // Loading a folder gives a map keyed by file name without extension, here a then b.
        Assert.Equal(new[] { "a", "b" }, AlralioXmlLoad.LoadAllFromAsset("Levels").Keys);
        Assert.Equal("c", AlralioXmlLoad.LoadFromAsset_StreamingAssets("Levels/c").DocumentElement.GetAttribute("n"));
        Assert.Equal(new[] { "c" }, AlralioXmlLoad.LoadAllFromAsset_StreamingAssets("Levels").Keys);
        // With a slot set, data files are still read from persistent/Levels, outside the slot.
        AlralioGlobal.saveSlotName = "slot1";
        Assert.Equal("d", AlralioXmlLoad.LoadFromAsset_DataFiles("Levels/d").DocumentElement.GetAttribute("n"));
        Assert.Equal(new[] { "d" }, AlralioXmlLoad.LoadAllFromAsset_DataFiles("Levels").Keys);

        // A missing resource gives null and logs an error naming the path.
        Assert.Null(AlralioXmlLoad.LoadFromAsset("Levels/none"));
        Assert.Contains("Error: Resources: Levels/none not found ", Scene.log);
        // streaming assets behind a URL are read once downloaded
        Application.dataPath = "file://" + root + "/game";
        Assert.Equal("c", AlralioXmlLoad.LoadFromAsset_StreamingAssets("Levels/c").DocumentElement.GetAttribute("n"));
    }

    // a typed object saved and loaded in the save and data paths, either encryption setting.
    [Fact]
    public void SerializesTypedObjects()
    {
        Directory.CreateDirectory(AlralioGlobal.dataPath + "/saves");
        // Encrypted, this writes saves/one.d; after encryption is turned off, saves/two.xml.
        AlralioXmlSerialize.SaveToSavePath(new SaveData { gold = 7, hero = "Ann" }, "saves/one");
        Assert.Equal("Ann", AlralioXmlSerialize.LoadFromSavePath<SaveData>("saves/one").hero);
        AlralioXmlFile.encryption = false;
        AlralioXmlSerialize.SaveToDataPath(new SaveData { gold = 9 }, "saves/two");
        Assert.Equal(9, AlralioXmlSerialize.LoadFromDataPath<SaveData>("saves/two").gold);

        var loaded = new Dictionary<string, int>();
        // Both readers find only two: with encryption off, the encrypted one.d is not picked up.
        AlralioXmlSerialize.LoadAllFromSavePath<SaveData>("saves", (name, data) => loaded[name] = data.gold);
        AlralioXmlSerialize.LoadAllFromData<SaveData>("saves", (name, data) => loaded["data " + name] = data.gold);
        Assert.Equal(new Dictionary<string, int> { { "two", 9 }, { "data two", 9 } }, loaded);
    }

    [Fact]
    public void SerializedAssetsAndMissingOrBrokenFiles()
    {
        Write(root + "/game/Resources/Data/first.xml", "<SaveData><gold>1</gold></SaveData>");
        Write(root + "/game/Resources/Data/second.xml", "<SaveData><gold>2</gold></SaveData>");
        Assert.Equal(1, AlralioXmlSerialize.LoadFromAsset<SaveData>("Data/first").gold);
        int total = 0;
        AlralioXmlSerialize.LoadAllFromAsset<SaveData>("Data", (name, data) => total += data.gold);
        Assert.Equal(3, total);

        // A missing file gives a new default object, without an error.
        Assert.NotNull(AlralioXmlSerialize.LoadFromSavePath<SaveData>("none"));
        Assert.DoesNotContain(Scene.log, l => l.StartsWith("Error"));
        // The .d file holds no valid data, so deserializing fails: null comes back and the error
        // names the file.
        Write(root + "/persistent/broken.d", "not xml");
        Assert.Null(AlralioXmlSerialize.LoadFromSavePath<SaveData>("broken", false));
        Assert.Contains(Scene.log, l => l.StartsWith("Error: [") && l.Contains("broken.d]Deserialize"));
    }

    // the dictionaries in the format at the top of AlralioXmlDictionary.cs, and back.
    [Fact]
    public void DictionariesRoundTripThroughXmlSerializer()
    {
        var content = new AlralioXmlDictionary_Content { { "title", "Hi" }, { "body", "There" } };
        // Each key becomes an element holding its value as text.
        Assert.Equal("<AlralioXmlDictionary_Content><title>Hi</title><body>There</body></AlralioXmlDictionary_Content>", Xml(content));
        Assert.Equal(content, Back<AlralioXmlDictionary_Content>(Xml(content)));

        var ints = new AlralioXmlDictionary_ContentInt { { "gold", 5 }, { "gems", 0 } };
        Assert.Equal(ints, Back<AlralioXmlDictionary_ContentInt>(Xml(ints)));
        // An empty element reads as 0.
        Assert.Equal(0, Back<AlralioXmlDictionary_ContentInt>("<AlralioXmlDictionary_Content><gems></gems></AlralioXmlDictionary_Content>")["gems"]);

        var heroes = new HeroDict { { "ann", new Hero { name = "ann", level = 3 } }, { "bob", new Hero { name = "bob", level = 5 } } };
        string xml = Xml(heroes);
        Assert.Equal("<AlralioXmlDictionary_Item><Item name=\"ann\" level=\"3\" /><Item name=\"bob\" level=\"5\" /></AlralioXmlDictionary_Item>", xml);
        // An Item without a name is slipped in. Reading skips it, leaving only ann and bob, with
        // bob's level intact.
        var back = Back<HeroDict>(xml.Replace("<Item name=\"bob\"", "<Item level=\"1\" /><Item name=\"bob\""));
        Assert.Equal(new[] { "ann", "bob" }, back.Keys);
        Assert.Equal(5, back["bob"].level);

        // as members, each ends at its own end tag, an empty one too
        var bag = Back<Bag>(Xml(new Bag { ints = ints, texts = new AlralioXmlDictionary_Content(), heroes = heroes, after = "end" }));
        Assert.Equal(new object[] { ints, 0, 2, "end" }, new object[] { bag.ints, bag.texts.Count, bag.heroes.Count, bag.after });
    }

    /// <summary>
    /// No declaration and empty namespaces, so the output has no xmlns attributes and matches the
    /// expected strings exactly.
    /// </summary>
    static string Xml<T>(T value)
    {
        var sw = new StringWriter();
        using (var w = XmlWriter.Create(sw, new XmlWriterSettings { OmitXmlDeclaration = true }))
        {
            var ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            new XmlSerializer(typeof(T)).Serialize(w, value, ns);
        }
        return sw.ToString();
    }

    static T Back<T>(string xml)
    {
        return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
    }

    // the attribute readers and their defaults.
    [Fact]
    public void ReadsAttributesWithDefaults()
    {
        // One element carries every attribute read below; none, which it lacks, tests the
        // defaults.
        var e = Doc("<U kind=\"Ice\" mix=\"Fire|Wind\" n=\"42\" on=\"yes\" off=\"off\" num=\"2\" f=\"1.5\" s=\"x\" list=\"a,b\" blank=\"\"/>").DocumentElement;
        Assert.Equal(Element.Ice, AlralioXmlUtils.ReadAttrEnum<Element>(e, "kind"));
        // Names joined by | combine into one flag value; a blank attribute gives the default.
        Assert.Equal(Element.Fire | Element.Wind, AlralioXmlUtils.ReadAttrEnumCombin<Element>(e, "mix"));
        Assert.Equal(Element.Ice, AlralioXmlUtils.ReadAttrEnumCombin(e, "blank", Element.Ice));
        Assert.Equal(42, AlralioXmlUtils.ReadAttrInt(e, "n"));
        // yes reads as true, off as false even with a default of true, and a number such as 2 as
        // true.
        Assert.True(AlralioXmlUtils.ReadAttrBool(e, "on"));
        Assert.False(AlralioXmlUtils.ReadAttrBool(e, "off", true));
        Assert.True(AlralioXmlUtils.ReadAttrBool(e, "num"));
        Assert.Equal(1.5f, AlralioXmlUtils.ReadAttrFloat(e, "f"));
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // Under a culture that uses a decimal comma, 1.5 still reads as 1.5; the culture is
        // restored afterwards.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        Assert.Equal(1.5f, AlralioXmlUtils.ReadAttrFloat(e, "f"));
        System.Globalization.CultureInfo.CurrentCulture = culture;
        Assert.Equal("x", AlralioXmlUtils.ReadAttrStr(e, "s"));
        // A comma list splits into its items; a blank attribute gives null.
        Assert.Equal(new[] { "a", "b" }, AlralioXmlUtils.ReadAttrStrList(e, "list"));
        Assert.Null(AlralioXmlUtils.ReadAttrStrList(e, "blank"));

        Assert.Equal(Element.Wind, AlralioXmlUtils.ReadAttrEnum(e, "none", Element.Wind));
        // A null element gives the default too.
        Assert.Equal(7, AlralioXmlUtils.ReadAttrInt(null, "n", 7));
        Assert.True(AlralioXmlUtils.ReadAttrBool(e, "none", true));
        Assert.Equal(2f, AlralioXmlUtils.ReadAttrFloat(e, "none", 2f));
        Assert.Equal("d", AlralioXmlUtils.ReadAttrStr(e, "none", "d"));
    }
}
