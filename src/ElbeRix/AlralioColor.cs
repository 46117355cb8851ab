/*
 * Static helpers convert Unity colors to and from packed 32-bit RGBA integers and eight-digit hex
 * strings, and replace a color's alpha.
 */
using UnityEngine;
using System.Globalization;

public class AlralioColor : MonoBehaviour
{

    public static Color Alpha(Color c, float a)
    {
        return new Color(c.r, c.g, c.b, a);
    }

    public static Color HexToColor(int hex)
    {
        // Red sits in the top byte and alpha in the lowest, so 0xFF000080 gives red 1, green 0,
        // blue 0 and alpha 128/255.
        return new Color(((hex >> 24) & 0xFF) / 255f, ((hex >> 16) & 0xFF) / 255f, ((hex >> 8) & 0xFF) / 255f, ((hex) & 0xFF) / 255f);
    }

    public static Color HexStrToColor(string hex)
    {
        int hx = int.Parse(hex, NumberStyles.AllowHexSpecifier);
        return HexToColor(hx);
    }

    public static string ColorToHexStr(Color c)
    {
        Color32 c32 = c;
        return string.Format("{0:X8}", (c32.r << 24) | (c32.g << 16) | (c32.b << 8) | c32.a);
    }
}
