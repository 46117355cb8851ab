/*
 * Loads localized strings from XML text assets and serves them by file id, type and field name.
 * Init runs once. It lists file names in m_LangFile, where a name's index is its id, and fills
 * m_LangDicts in the same order with type-to-field dictionaries after converting markup and then
 * expanding @...@ references. Get and Format fall back to the Default type and then to Common
 * before returning a %id-type-name% placeholder, so calls made before Init give placeholders
 * instead of throwing.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using System;
using UnityEngine.Networking;
using System.Linq;
using System.Text.RegularExpressions;

public class AlralioLocalization
{
    private static List<string> m_LangFile = new List<string>();
    /// <summary>
    /// Null until Init, which also uses it as its run-once flag.
    /// </summary>
    private static List<Dictionary<string, Dictionary<string, string>>> m_LangDicts;

    private static string _langDirName = string.Empty, _langMainName = string.Empty;

    public static string sceneName {get;set;}
    public static string langDirName       {  get { return _langDirName;  } }
    public static string langMainName       {  get { return _langMainName;  } }
    /// <summary>
    /// Fixed ids of the four built-in files. Init appends user-defined files from UseDefineStart
    /// on, in the order given.
    /// </summary>
    public const int                    Common = 0;
    public const int                    UI = 1;
    public const int                    Core = 2;
    public const int                    Scene = 3;
    public const int                    UseDefineStart = 4;

    /// <summary>
    /// Turns bracket markup into Unity rich-text tags after trimming the ends. The fixed color
    /// shorthands are replaced before the general [c=value] pattern, which copies value verbatim
    /// and takes the shortest match. [s=N] accepts digits only. Example: "[b]Hi[/b][n]" becomes
    /// "&lt;b&gt;Hi&lt;/b&gt;" followed by a newline.
    /// </summary>
    public static string RichTextTransHyper(string str)
    {
        string outstr = str.Trim();
        outstr = outstr.Replace("[n]", "\n");
        outstr = outstr.Replace("[i]", "<i>");
        outstr = outstr.Replace("[/i]", "</i>");
        outstr = outstr.Replace("[b]", "<b>");
        outstr = outstr.Replace("[/b]", "</b>");
        outstr = outstr.Replace("[cp]", "<color=yellow>");
        outstr = outstr.Replace("[/cp]", "</color>");
        outstr = outstr.Replace("[ck]", "<color=#00FF00FF>");
        outstr = outstr.Replace("[/ck]", "</color>");
        outstr = outstr.Replace("[c1]", "<color=#FBFF00FF>");
        outstr = outstr.Replace("[/c1]", "</color>");
        outstr = outstr.Replace("[c2]", "<color=#00FFFFFF>");
        outstr = outstr.Replace("[/c2]", "</color>");
        outstr = Regex.Replace(outstr, @"\[c=(.+?)\]", "<color=$1>");
        outstr = outstr.Replace("[/c]", "</color>");
        outstr = Regex.Replace(outstr, @"\[s=([0-9]+)\]", "<size=$1>");
        outstr = outstr.Replace("[/s]", "</size>");
        return outstr;
    }

    /// <summary>
    /// Same as RichTextTransHyper, except that the fixed color shorthands are left as written.
    /// </summary>
    public static string RichTextTrans(string str)
    {
        string outstr = str.Trim();
        outstr = outstr.Replace("[n]", "\n");
        outstr = outstr.Replace("[i]", "<i>");
        outstr = outstr.Replace("[/i]", "</i>");
        outstr = outstr.Replace("[b]", "<b>");
        outstr = outstr.Replace("[/b]", "</b>");
        outstr = Regex.Replace(outstr, @"\[c=(.+?)\]", "<color=$1>");
        outstr = outstr.Replace("[/c]", "</color>");
        outstr = Regex.Replace(outstr, @"\[s=([0-9]+)\]", "<size=$1>");
        outstr = outstr.Replace("[/s]", "</size>");
        return outstr;
    }

    /// <summary>
    /// Drops spaces, but not tabs, at the start of each line after the first, so "a\n   b" becomes
    /// "a\nb". The output is never longer than the input, so a buffer of the input's length is
    /// enough.
    /// </summary>
    public static string LineTrim(string str)
    {
        char[] charstr = new char[str.Length];
        int index = 0;
        bool lineHeadSpace = false;
        for (int i = 0; i < str.Length; i++)
        {
            if (lineHeadSpace)
            {
                if (str[i] != ' ')
                {
                    lineHeadSpace = false;                        
                    charstr[index] = str[i];
                    index++;
                }
            }
            else
            {
                if (str[i] == '\n')
                {
                    lineHeadSpace = true;
                    charstr[index] = str[i];
                    index++;
                }
                else
                {
                    charstr[index] = str[i];
                    index++;
                }
            }
        }
        return new string(charstr, 0, index);
    }

    public static string SelfRefTrans(string str)
    {
        MatchCollection mc = Regex.Matches(str, @"@(.*?)@");
        string rstr = str;
        foreach (Match m in mc)
        {
            GroupCollection gc = m.Groups;
            string refGetKey = gc[1].Value;
            string[] keys = refGetKey.Split(new[] { '.' });
            string key = string.Empty;
            if (keys.Length == 1)
            {
                key = Get(keys[0]);
            }
            else if (keys.Length == 2)
            {
                key = Get(keys[0], keys[1]);
            }
            else if (keys.Length == 3)
            {
                // An unknown file name gives -1, which Get sends down its fallback path that ends
                // at Common's Default type.
                int id = m_LangFile.FindIndex((l) => { return l == keys[0]; });
                key = Get(id, keys[1], keys[2]);
            }
            rstr = rstr.Replace("@" + refGetKey + "@", key);
        }
        return rstr;
    }

    /// <summary>
    /// Looks up the exact type, then Default in the same file, then Default in Common. A missing
    /// file, type or field throws and moves the lookup to the next step. If all three miss, it logs
    /// a warning and returns a placeholder such as "%1-Shop-Buy%" for file 1, type Shop, field Buy.
    /// </summary>
    public static string Get(int langFileId, string type, string name)
    {
        try
        {
            return m_LangDicts[langFileId][type][name];
        }
        catch
        {
            try
            {
                return m_LangDicts[langFileId]["Default"][name];
            }
            catch
            {
                try
                {
                    return m_LangDicts[Common]["Default"][name];
                }
                catch
                {
                }
            }
            Debug.LogWarning(string.Format("<{0}><{1}><{2}> lang dict no found", m_LangFile.ElementAtOrDefault(langFileId), type, name));
            return string.Format("%{0}-{1}-{2}%", langFileId, type, name);
        }
    }

    /// <summary>
    /// Checks only the exact file and type, with no Default or Common fallback, and returns empty
    /// on any miss.
    /// </summary>
    public static string GetEmptyIfNull(int langFileId, string type, string name)
    {
        try
        {
            return m_LangDicts[langFileId][type][name];
        }
        catch
        {
        }
        return string.Empty;
    }

    public static string Get(string type, string name)
    {
        return Get(Common, type, name);
    }

    public static string Get(string name)
    {
        return Get(Common, "Default", name);
    }

    public static string GetUI(string type, string name)
    {
        return Get(UI, type, name);
    }

    /// <summary>
    /// Uses sceneName as the type, so the caller must set it. A null or unknown value falls through
    /// to the Default types.
    /// </summary>
    public static string GetUI(string name)
    {
        return Get(UI, sceneName, name);
    }

    public static string GetCore(string type, string name)
    {
        return Get(Core, type, name);
    }

    public static string GetScene(string type, string name)
    {
        return Get(Scene, type, name);
    }

    public static string GetScene(string name)
    {
        return Get(Scene, sceneName, name);
    }
    
    public static string FormatScene(string name, params System.Object[] args)
    {
        return Format(Scene, sceneName, name, args);
    }
    
    public static string FormatUI(string name, params System.Object[] args)
    {
        return Format(UI, sceneName, name, args);
    }
    
    public static string FormatCore(string type, string name, params System.Object[] args)
    {
        return Format(Core, type, name, args);
    }

    public static string Format(string type, string name, params System.Object[] args)
    {
        return Format(Common, type, name, args);
    }

    public static string Format(string name, params System.Object[] args)
    {
        return Format(Common, "Default", name, args);
    }

    /// <summary>
    /// Get already turns a missing key into a placeholder, so this catch mostly handles
    /// string.Format failing, for example when the text has more {n} slots than args.
    /// </summary>
    public static string Format(int langFileId, string type, string name, params System.Object[] args)
    {
        try
        {
            string text = Get(langFileId, type, name);
            return string.Format(text, args);
        }
        catch
        {
            Debug.LogWarning(string.Format("<{0}><{1}><{2}> lang dict no found", m_LangFile[langFileId], type, name));
            return string.Format("%{0}-{1}-{2}%", langFileId, type, name);
        }
    }

    /// <summary>
    /// Fills named slots from formatDict. Each {key} or {key:fmt} slot is rewritten as {0} or
    /// {0:fmt} and formatted alone. :N0 and :D parse the value as int, other :N and :F specifiers
    /// parse it as float, and anything else inserts the string. Example: "Gold {gold:N0}" with gold
    /// = "12345" gives "Gold 12,345" under comma grouping. A value that fails to parse makes the
    /// whole result the placeholder.
    /// </summary>
    public static string Format(int langFileId, string type, string name, Dictionary<string, string> formatDict)
    {
        try
        {
            string text = Get(langFileId, type, name);
            foreach (var o in formatDict)
            {
                // {index:N} or {index}
                MatchCollection mc = Regex.Matches(text, @"{" + o.Key + "(:.+?)?}");
                foreach (Match m in mc)
                {
                    GroupCollection gc = m.Groups;
                    string valForm = gc[0].Value.Replace(o.Key, "0");
                    if (valForm.Contains(":N0") || valForm.Contains(":D"))
                    {
                        text = text.Replace(gc[0].Value, string.Format(valForm, int.Parse(o.Value)));
                    }
                    else if (valForm.Contains(":N") || valForm.Contains(":F"))
                    {
                        text = text.Replace(gc[0].Value, string.Format(valForm, float.Parse(o.Value)));
                    }
                    else
                    {
                        text = text.Replace(gc[0].Value, string.Format(valForm, o.Value));
                    }

                }
            }
            return text;
        }
        catch
        {
            Debug.LogWarning(string.Format("<{0}><{1}><{2}> lang dict no found", m_LangFile[langFileId], type, name));
            return string.Format("%{0}-{1}-{2}%", langFileId, type, name);
        }
    }

    /// <summary>
    /// Plain substitution of {attributeName} with the attribute value; format specifiers are not
    /// interpreted.
    /// </summary>
    public static string Format(int langFileId, string type, string name, XmlAttributeCollection formatDict)
    {
        try
        {
            string text = Get(langFileId, type, name);
            foreach (XmlAttribute o in formatDict)
            {
                text = text.Replace("{" + o.Name + "}", o.Value);
            }
            return text;
        }
        catch
        {
            Debug.LogWarning(string.Format("<{0}><{1}><{2}> lang dict no found", m_LangFile[langFileId], type, name));
            return string.Format("%{0}-{1}-{2}%", langFileId, type, name);
        }
    }

    public static void Init(string[] userDefineLangFileNames = null)
    {
        // Second and later calls do nothing, so user-defined files passed to them are ignored.
        if (m_LangDicts != null)
        {
            return;
        }
        
        if (Application.systemLanguage == SystemLanguage.Chinese)
        {
            _langDirName = SystemLanguage.ChineseSimplified.ToString();
        }
        else
        {
            _langDirName = Application.systemLanguage.ToString();
        }
        if (Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.Chinese ||
            Application.systemLanguage == SystemLanguage.ChineseTraditional)
            _langMainName = "Ch";
        else
            _langMainName = "En";
        
        // These two lines replace the values chosen above, so the directory is ChineseSimplified
        // and the main name starts as Ch whatever the system language.
        _langDirName = SystemLanguage.ChineseSimplified.ToString();
        _langMainName = "Ch";
        m_LangDicts = new List<Dictionary<string, Dictionary<string, string>>>();
        m_LangFile.Add("Common");
        m_LangFile.Add("UI");
        m_LangFile.Add("Core");
        m_LangFile.Add("Scene");

        string nation = "Data/Lang/"+_langDirName+"/Common";
        var nationAsset = Resources.Load<TextAsset>(nation);

        // The main name switches to English only when the Common file of the chosen directory is
        // missing. Loading below still reads that directory.
        if( nationAsset == null)
	    {
            _langMainName = SystemLanguage.English.ToString();
	    }

        Debug.Log("Init Localization: "+ Application.systemLanguage.ToString() + "\nlangDirName: "+ _langDirName + "\nlangMainName: "+ _langMainName);

        string loadFileTag = string.Empty, loadTypeTag = string.Empty, loadFieldTag = string.Empty;
        if (userDefineLangFileNames != null)
        {
            for (int i = 0; i < userDefineLangFileNames.Length; i++)
            {
                m_LangFile.Add(userDefineLangFileNames[i]);
            }
        }
		try
        {
            for (int i = 0; i < m_LangFile.Count; ++i)
            {
                var path = "Data/Lang/"+_langDirName+"/" + m_LangFile[i];
                loadFileTag = path;
                var doc = AlralioXmlLoad.LoadFromAsset(path);
                var typesDict = new Dictionary<string, Dictionary<string, string>>();
                // Each file gets a dictionary even when its asset is missing, which keeps
                // m_LangDicts aligned with m_LangFile so ids stay valid.
                m_LangDicts.Add(typesDict);
                if (doc != null)
                {
                    XmlElement root = doc.SelectSingleNode("/Lang") as XmlElement;
                    // A document without a /Lang root makes root null and throws here. The outer
                    // catch then stops loading of this file and all later ones.
                    foreach (XmlNode type in root.ChildNodes)
                    {
                        if (type.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }

                        loadTypeTag = type.Name;

                        if (!typesDict.ContainsKey(type.Name))
                        {
                            typesDict.Add(type.Name, new Dictionary<string, string>());
                        }
                        // Flags on the type apply to all its fields, and a field can also turn
                        // them on with its own attribute. hyper wins over rich, every branch trims
                        // the ends, and lineTrim runs last.
                        bool _lineTrim = AlralioXmlUtils.ReadAttrBool((XmlElement)type, "lineTrim", false);
                        bool _hyper = AlralioXmlUtils.ReadAttrBool((XmlElement)type, "hyper", false);
                        bool _rich = AlralioXmlUtils.ReadAttrBool((XmlElement)type, "rich", false);
                        foreach (XmlNode field in type.ChildNodes)
                        {
                            if (field.NodeType != XmlNodeType.Element)
                            {
                                continue;
                            }
                            XmlElement field_el = field as XmlElement;

                            loadFieldTag = field.Name;
                            try
                            {
                                string text = field_el.InnerText;
                                if (_hyper || AlralioXmlUtils.ReadAttrBool(field_el, "hyper", false))
                                {
                                    text = RichTextTransHyper(text);
                                }
                                else if (_rich || AlralioXmlUtils.ReadAttrBool(field_el, "rich", false))
                                {
                                    text = RichTextTrans(text);
                                }
                                else
                                {
                                    text = text.Trim();
                                }
                                if (_lineTrim || AlralioXmlUtils.ReadAttrBool(field_el, "lineTrim", false))
                                {
                                    text = LineTrim(text);
                                }
                                // A duplicate field name makes Add throw; the catch logs it and
                                // keeps the first text.
                                typesDict[type.Name].Add(field.Name, text);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Load field["+ type.Name+":"+ field.Name + "] failed:"+e.Message);
                            }
                        }
                    }
                }
            }
        }

        catch (Exception e)
        {
            Debug.LogError("Load Languge failed:"+e.Message);
            // The three tags name the file, type and field being read when the failure happened.
            Debug.LogError(loadFileTag + "\n" + loadTypeTag + "\n" + loadFieldTag);
        }

        foreach (var typesDict in m_LangDicts)
        {
            foreach (var fields in typesDict.Values)
            {
                // Keys are copied first because assigning through the indexer while enumerating
                // the dictionary's own keys would invalidate the enumerator.
                var keyList = new List<string>();
                keyList.AddRange(fields.Keys);
                foreach (var fieldName in keyList)
                {
                    if (fields[fieldName].Contains("@"))
                    {
                        // A referenced entry is read as it is stored now, so its own @ references
                        // are expanded only if this pass visited it earlier.
                        fields[fieldName] = SelfRefTrans(fields[fieldName]);
                    }
                }
            }
        }
    }
}
