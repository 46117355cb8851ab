/*
 * Localizes a TextMesh. Awake stores its text as the lookup key and its base font size. Each
 * enable applies the managed font, its material and a size adjustment. The text is looked up and
 * formatted only on the first enable.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class AlralioTextMeshLocalize : MonoBehaviour
{
    public string param="";
    string text = "";
    int fontSizeOrgin;
    TextMesh cpText;
    int langId = AlralioLocalization.UI;
    string type = string.Empty, key = string.Empty;
    bool init = false;
    public bool disableTextTransfer;
    public bool disableFontTransfer;
    public int fontIndex = 0;
    public int adjust = 0;
    public string specialCaseAdjust;

    void Awake()
    {
        cpText = GetComponent<TextMesh>();
        key = cpText.text;
        fontSizeOrgin = cpText.fontSize;
    }

    void OnEnable()
    {
        if (AlralioFontLocalizeMgr.enableFontLocalize &!disableFontTransfer)
        {
            // adjust is public but reset here on each enable, so an Inspector value is overwritten
            // whenever font localization runs.
            adjust = 0;
            try
            {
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

            cpText.font = AlralioFontLocalizeMgr.fonts[fontIndex];
            // The MeshRenderer draws with its own material, so it is set to the new font's
            // material as well.
            cpText.GetComponent<MeshRenderer>().material = AlralioFontLocalizeMgr.fonts[fontIndex].material;
            cpText.fontSize = AlralioFontLocalizeMgr.fontSizeAdjusts[fontIndex] + fontSizeOrgin + adjust;
        }

        if (!init && !disableTextTransfer)
        {
            text = AlralioLocalization.GetScene(AlralioLocalization.sceneName, key);
            // The text is formatted even when param is empty, so its braces must be valid format
            // syntax.
            cpText.text = string.Format(text, param);
            init = true;
        }
    }
}
