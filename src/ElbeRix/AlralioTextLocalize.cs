/*
 * Localizes a UI Text. Awake records the base font sizes and, by default, takes the lookup key
 * from the text or the object name. Each enable swaps in a managed font with size adjustments and
 * rewrites the text from the scene's UI table. Set switches to an explicit language, type and key.
 * Set and Refresh re-apply the text at once only after the first OnEnable; before that, OnEnable
 * applies the stored values.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

[RequireComponent(typeof(Text))]
public class AlralioTextLocalize : MonoBehaviour
{
    public enum UISourceFrom
    {
        Key,
        Name,
        Text
    }

    private bool _defaultUISource = true;
    [SerializeField]
    protected UISourceFrom sourceFrom = UISourceFrom.Text;
    [SerializeField]
    protected string key = string.Empty, param = string.Empty;
    private int _langId = AlralioLocalization.UI;
    private string _type = string.Empty;
    private bool init = false;
    public bool disableTextTransfer;
    public bool disableFontTransfer;
    public int fontIndex;
    public string specialCaseAdjust;
    private Text _cpText;
    private int _resizeTextMaxSizeOrgin;
    private int _resizeTextMinSizeOrgin;
    private int _sizeOrign;

    private void Awake()
    {
        _cpText = GetComponent<Text>();
        // The base sizes are kept so that each enable adds adjustments to them instead of
        // compounding on earlier ones.
        _sizeOrign = _cpText.fontSize;
        _resizeTextMaxSizeOrgin = _cpText.resizeTextMaxSize;
        _resizeTextMinSizeOrgin = _cpText.resizeTextMinSize;
        if (_defaultUISource)
        {
            if (sourceFrom == UISourceFrom.Text)
            {
                key = _cpText.text;
            }
            else if (sourceFrom == UISourceFrom.Name)
            {
                key = name;
            }
        }
    }

    void OnEnable()
    {
        if (AlralioFontLocalizeMgr.enableFontLocalize &!disableFontTransfer)
        {
            int adjust = 0;
            try
            {
                // specialCaseAdjust holds semicolon-separated "name,number" entries, and the last
                // entry whose name starts with the main language name wins: with that name X,
                // "X,2;Y,-1" gives adjust 2. Any exception, such as a null string or a bad number,
                // is swallowed and keeps the adjust found so far.
                if (specialCaseAdjust.Contains(AlralioLocalization.langMainName))
                {
                    var adjusts = specialCaseAdjust.Split(new char[] {';'});
                    foreach (var adj in adjusts)
                    {
                        var v = adj.Trim();
                        if (v == string.Empty)
                            continue;
                        var splits = v.Split(new char[] {','});
                        if (splits[0].StartsWith(AlralioLocalization.langMainName))
                        {
                            adjust = int.Parse(splits[1]);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            _cpText.font = AlralioFontLocalizeMgr.fonts[fontIndex];
            _cpText.fontSize = AlralioFontLocalizeMgr.fontSizeAdjusts[fontIndex] + _sizeOrign + adjust;
            if (_cpText.resizeTextForBestFit)
            {
                // Best-fit bounds are shifted only when the total adjustment is positive: an
                // original max of 40 with adjustments 2 and 1 becomes 43.
                if(AlralioFontLocalizeMgr.fontSizeAdjusts[fontIndex] + adjust > 0)
                {
                    _cpText.resizeTextMaxSize = _resizeTextMaxSizeOrgin + AlralioFontLocalizeMgr.fontSizeAdjusts[fontIndex] + adjust;
                    _cpText.resizeTextMinSize = _resizeTextMinSizeOrgin + AlralioFontLocalizeMgr.fontSizeAdjusts[fontIndex] + adjust;
                }
            }
        }

        if (!disableTextTransfer)
        {
            _Transfer();
        }
        init = true;
    }

    private void _Transfer()
    {
        string text;
        if (_defaultUISource)
        {
            text = AlralioLocalization.GetUI(AlralioLocalization.sceneName, key);
        }
        else
        {
            text = AlralioLocalization.Get(_langId, _type, key);
        }

        // A non-empty param fills the {0} placeholder in the localized text.
        if (param == string.Empty)
        {
            _cpText.text = text;
        }
        else
        {
            _cpText.text = string.Format(text, param);
        }
    }

    public void Set(int langId, string type, string key, string param)
    {
        // From here on, _Transfer uses the typed Get lookup instead of the scene UI table.
        _defaultUISource = false;

        _langId = langId;
        this.key = key;
        _type = type;
        this.param = param;
        if (init)
        {
            _Transfer();
        }
    }

    public void Refresh(string param)
    {
        this.param = param;
        if (init)
        {
             _Transfer();
        }
    }
}
