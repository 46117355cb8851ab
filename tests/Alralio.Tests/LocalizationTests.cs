/*
 * Checks text lookup from XML language tables: by key or section, from the current scene's
 * section, with numbered and named formatting, and through references between entries. It also
 * covers fallbacks, missing-key markers, the rich-text, hyper and line-trim transforms, and the
 * components that localize Text and TextMesh with per-language fonts. Lang builds the tables once
 * per process in a temporary folder and points the localization at it. Each test then resets only
 * the scene name and the scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One Init per process: the shipped UI table, the tests' own Common, Core and Scene, and user-defined TestLang, Missing (no file) and More.
static class Lang
{
    /// <summary>
    /// The shipped language files next to the test binaries.
    /// </summary>
    static readonly string shipped = AppContext.BaseDirectory + "Resources/Data/Lang/ChineseSimplified/";

    /// <summary>
    /// Runs once, on first use of Lang. Only the UI table is copied from the shipped files; the
    /// others are written here so their texts are known. Application.dataPath is swapped in only
    /// around Init, which reads the tables then. Missing is listed but has no file.
    /// </summary>
    static Lang()
    {
        string root = Path.Combine(Path.GetTempPath(), "alralio-lang-" + Guid.NewGuid().ToString("N"));
        string dir = root + "/Resources/Data/Lang/ChineseSimplified/";
        Directory.CreateDirectory(dir);
        File.Copy(shipped + "UI.xml", dir + "UI.xml");
        File.WriteAllText(dir + "Common.xml", "<Lang><Default><Hello>Hello</Hello><Gold>{0} gold</Gold></Default>"
            + "<Shop><Title>Shop</Title><Price>{price:N0} for {who} at {rate:F2}</Price><Ref>@Hello@, @Shop.Title@, @TestLang.Battle.Win@</Ref><Bad>@Nope.X.Y@</Bad></Shop></Lang>");
        File.WriteAllText(dir + "Core.xml", "<Lang><Rules><Max>Max {0}</Max></Rules></Lang>");
        File.WriteAllText(dir + "Scene.xml", "<Lang><Battle><Start>Fight!</Start><Turn>Turn {0}</Turn></Battle><Default><Back>Back</Back></Default></Lang>");
        File.WriteAllText(dir + "TestLang.xml", "<Lang><Battle rich=\"true\"><Win>  [b]Won[/b] [c=red]![/c] </Win></Battle>"
            + "<Story hyper=\"1\" lineTrim=\"true\"><Intro>[cp]Hi[/cp][n]   there</Intro></Story>"
            + "<Plain><Bold rich=\"yes\">[i]x[/i][s=20]y[/s]</Bold><Link hyper=\"on\">[ck]k[/ck]</Link><Lines lineTrim=\"1\">a\n   b</Lines></Plain></Lang>");
        File.WriteAllText(dir + "More.xml", "<Lang><X><Y>more</Y></X></Lang>");
        string old = Application.dataPath;
        Application.dataPath = root;
        AlralioLocalization.Init(new[] { "TestLang", "Missing", "More" });
        Application.dataPath = old;
    }

    /// <summary>
    /// Clears the static scene name a previous test may have left; loading itself happened in the
    /// static constructor.
    /// </summary>
    public static void Init()
    {
        AlralioLocalization.sceneName = null;
    }

    public static bool Shipped(string table) { return File.Exists(shipped + table + ".xml"); }
}

public class LocalizationTests
{
    public LocalizationTests()
    {
        Lang.Init();
        Scene.Clear();
    }

    // the tables loaded, looked up, formatted and transformed.
    [Fact]
    public void LooksUpAndFormatsTexts()
    {
        // Checks the shipped files exist, while the lookups below read the copies Lang wrote.
        Assert.True(Lang.Shipped("Common") && Lang.Shipped("UI") && Lang.Shipped("Core") && Lang.Shipped("Scene"));
        Assert.Equal("是", AlralioLocalization.GetUI("Yes"));
        Assert.Equal("Shop", AlralioLocalization.Get("Shop", "Title"));
        // With no section given, the key is taken from the Default section.
        Assert.Equal("Hello", AlralioLocalization.Get("Hello"));
        Assert.Equal("Fight!", AlralioLocalization.GetScene("Battle", "Start"));
        AlralioLocalization.sceneName = "Battle";
        Assert.Equal("Fight!", AlralioLocalization.GetScene("Start"));
        Assert.Equal("Turn 3", AlralioLocalization.FormatScene("Turn", 3));
        Assert.Equal("Max 9", AlralioLocalization.FormatCore("Rules", "Max", 9));
        // UseDefineStart is the index of the first user table, TestLang. Its Battle section has
        // rich="true", so [b] and [c=red] become tags and the surrounding spaces are trimmed.
        Assert.Equal("<b>Won</b> <color=red>!</color>", AlralioLocalization.Get(AlralioLocalization.UseDefineStart, "Battle", "Win"));
        // @Key@ reads Default in the same table, @Section.Key@ a section, and @Table.Section.Key@
        // another table, transformed as if looked up directly.
        Assert.Equal("Hello, Shop, <b>Won</b> <color=red>!</color>", AlralioLocalization.Get("Shop", "Ref"));
        Assert.Equal("3 gold", AlralioLocalization.Format("Gold", 3));
        var dict = new Dictionary<string, string> { { "price", "12345" }, { "who", "Ann" }, { "rate", "0.5" } };
        // Named placeholders take format specifiers: the string 12345 comes out as 12,345 under N0
        // and 0.5 as 0.50 under F2.
        Assert.Equal("12,345 for Ann at 0.50", AlralioLocalization.Format(AlralioLocalization.Common, "Shop", "Price", dict));
        var attrs = new XmlDocument();
        attrs.LoadXml("<a who=\"Bob\"/>");
        // The attributes supply only who; placeholders without a value stay as written.
        Assert.Equal("{price:N0} for Bob at {rate:F2}", AlralioLocalization.Format(AlralioLocalization.Common, "Shop", "Price", attrs.DocumentElement.Attributes));
    }

    [Fact]
    public void FallsBackThroughDefaultsThenMarksMissingKey()
    {
        // Back is not in Scene's Battle section, so it comes from Scene's Default.
        Assert.Equal("Back", AlralioLocalization.GetScene("Battle", "Back"));
        // Core has no Hello, so the lookup falls through to Common's Default.
        Assert.Equal("Hello", AlralioLocalization.GetCore("Rules", "Hello"));
        Assert.Equal("确定", AlralioLocalization.GetUI("Shop", "OK"));
        Assert.Empty(Scene.log);
        // A key found nowhere is marked with table index, section and key (Core is 2, Common 0),
        // and a warning is logged.
        Assert.Equal("%2-Rules-Nope%", AlralioLocalization.GetCore("Rules", "Nope"));
        Assert.Contains("Warning: <Core><Rules><Nope> lang dict no found", Scene.log);
        Assert.Equal("%0-Default-Nope%", AlralioLocalization.Format("Nope", 1));
        // GetEmptyIfNull does not fall back to Default: Back gives empty while Start gives its
        // text.
        Assert.Equal(string.Empty, AlralioLocalization.GetEmptyIfNull(AlralioLocalization.Scene, "Battle", "Back"));
        Assert.Equal("Fight!", AlralioLocalization.GetEmptyIfNull(AlralioLocalization.Scene, "Battle", "Start"));
        // a missing table keeps the later tables' places; a reference into an unknown table is marked
        Assert.Equal("more", AlralioLocalization.Get(AlralioLocalization.UseDefineStart + 2, "X", "Y"));
        Assert.Equal("%-1-X-Y%", AlralioLocalization.Get("Shop", "Bad"));
    }

    [Fact]
    public void TransformsRichHyperAndLineTrimmedTexts()
    {
        int test = AlralioLocalization.UseDefineStart;
        // hyper="1" turns [cp] into a yellow colour tag. Under lineTrim, [n] becomes a line break
        // and the spaces starting the next line are dropped.
        Assert.Equal("<color=yellow>Hi</color>\nthere", AlralioLocalization.Get(test, "Story", "Intro"));
        // "yes", "on" and "1" count as true for these attributes, as "true" does.
        Assert.Equal("<i>x</i><size=20>y</size>", AlralioLocalization.Get(test, "Plain", "Bold"));
        Assert.Equal("<color=#00FF00FF>k</color>", AlralioLocalization.Get(test, "Plain", "Link"));
        Assert.Equal("a\nb", AlralioLocalization.Get(test, "Plain", "Lines"));
        // [ck] belongs to the hyper transform; the rich-text transform alone leaves it as is.
        Assert.Equal("[ck]k[/ck]", AlralioLocalization.RichTextTrans("[ck]k[/ck]"));
    }

    /// <summary>
    /// Builds the Text inactive with size 20 and best fit, so the localizer's fields are set before
    /// activation localizes it.
    /// </summary>
    static Text MakeText(string name, string text, Action<AlralioTextLocalize> set = null)
    {
        var go = Scene.Make(name, active: false);
        var t = go.AddComponent<Text>();
        t.text = text;
        t.fontSize = 20;
        t.resizeTextForBestFit = true;
        var loc = go.AddComponent<AlralioTextLocalize>();
        if (set != null)
        {
            set(loc);
        }
        go.SetActive(true);
        return t;
    }

    // Text and TextMesh show their localized text, with the font and size of the language.
    [Fact]
    public void LocalizesTextAndTextMesh()
    {
        // The Text's own content, OK, serves as the UI key.
        Assert.Equal("确定", MakeText("Label", "OK").text);
        // sourceFrom is private; set to Name, it makes the object's name, No, the key.
        var byName = MakeText("No", "", l => l.GetType().GetField("sourceFrom", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(l, AlralioTextLocalize.UISourceFrom.Name));
        Assert.Equal("否", byName.text);
        var gold = MakeText("Gold", "", l => l.Set(AlralioLocalization.Common, "Default", "Gold", "5"));
        Assert.Equal("5 gold", gold.text);
        // Refresh reapplies the same entry with a new parameter.
        gold.GetComponent<AlralioTextLocalize>().Refresh("9");
        Assert.Equal("9 gold", gold.text);
        Assert.Equal("Yes", MakeText("Raw", "Yes", l => l.disableTextTransfer = true).text);

        AlralioLocalization.sceneName = "Battle";
        var meshGo = Scene.Make("Mesh", active: false);
        var mesh = meshGo.AddComponent<TextMesh>();
        mesh.text = "Turn";
        // With scene Battle, the mesh text Turn is a scene key, formatted with param 4.
        meshGo.AddComponent<AlralioTextMeshLocalize>().param = "4";
        meshGo.SetActive(true);
        Assert.Equal("Turn 4", mesh.text);
        // Enabling again gives the same text rather than formatting it a second time.
        meshGo.SetActive(false);
        meshGo.SetActive(true);
        Assert.Equal("Turn 4", mesh.text);
    }

    [Fact]
    public void FontsAndSizesFollowTheLanguage()
    {
        var fonts = new[] { new Font(), new Font { material = new Material() } };
        // The font settings are static; the finally block turns font localization off again for
        // the other tests.
        AlralioFontLocalizeMgr.fonts = fonts;
        AlralioFontLocalizeMgr.fontSizeAdjusts = new[] { 0, 3 };
        AlralioFontLocalizeMgr.enableFontLocalize = true;
        try
        {
            // fontSize 25 = 20 + 3 (the adjust for font 1) + 2 (the Ch case); En does not apply.
            // Best fit's maximum and minimum move by the same 5, to 45 and 15.
            var t = MakeText("Label", "OK", l => { l.fontIndex = 1; l.specialCaseAdjust = "En,4;Ch,2"; });
            Assert.Same(fonts[1], t.font);
            Assert.Equal(new[] { 25, 45, 15 }, new[] { t.fontSize, t.resizeTextMaxSize, t.resizeTextMinSize });
            // With disableFontTransfer, size and font stay as built.
            var kept = MakeText("Label", "OK", l => l.disableFontTransfer = true);
            Assert.Equal(20, kept.fontSize);
            Assert.Null(kept.font);

            var meshGo = Scene.Make("Mesh", active: false);
            var mesh = meshGo.AddComponent<TextMesh>();
            mesh.fontSize = 10;
            var loc = meshGo.AddComponent<AlralioTextMeshLocalize>();
            loc.fontIndex = 1;
            // The mesh gets 10 + 3 + 1 = 14, and its renderer takes the font's material.
            loc.specialCaseAdjust = "Ch,1";
            meshGo.SetActive(true);
            Assert.Same(fonts[1], mesh.font);
            Assert.Same(fonts[1].material, meshGo.GetComponent<MeshRenderer>().material);
            Assert.Equal(14, mesh.fontSize);
        }
        finally
        {
            AlralioFontLocalizeMgr.enableFontLocalize = false;
        }
    }
}
