/*
 * Static settings shared by callers: a flag that is off by default, a Font array and an int array.
 */
using UnityEngine;

public class AlralioFontLocalizeMgr
{
    public static bool enableFontLocalize = false;
    public static Font[] fonts;
    public static int[] fontSizeAdjusts;
}
