/*
 * Keeps a bounded, time-limited list of text lines: each added line lives for duration seconds,
 * and Update counts timers down, drops expired lines and then trims the oldest until at most
 * maxLine remain. ToRichText joins the remaining lines, wrapping colored ones in color tags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AlralioTextList : MonoBehaviour
{
    class Line
    {
        public string text;
        public float timer;
        /// <summary>
        /// False means the line is emitted without a color tag and color is unused.
        /// </summary>
        public bool colorful;
        public Color color;
    }
    public float duration = 3;
    public int maxLine = 10;

    LinkedList<Line> lines = new LinkedList<Line>();

    public void Add(string text)
    {
        Line line = new Line();
        line.text = text;
        line.timer = duration;
        line.colorful = false;
        lines.AddLast(line);
    }
    public void Add(string text, Color color)
    {
        Line line = new Line();
        line.text = text;
        line.timer = duration;
        line.colorful = true;
        line.color = color;
        lines.AddLast(line);
    }

    public static Color HexToColor(int hex)
    {
        // Reads the int as RRGGBBAA, one byte per channel; for example 0xFF000080 gives red 1,
        // green 0, blue 0, alpha about 0.5.
        return new Color(((hex >> 24) & 0xff) / 255f, ((hex >> 16) & 0xff) / 255f, ((hex >> 8) & 0xff) / 255f, (hex & 0xff) / 255f);
    }
    public static Color HexStrToColor(string hex)
    {
        int hx = int.Parse(hex, System.Globalization.NumberStyles.AllowHexSpecifier);
        return HexToColor(hx);
    }

    public static string ColorToHexStr(Color c)
    {
        Color32 c32 = c;
        // Color32 conversion scales each channel to 0..255; packed as RGBA this gives eight hex
        // digits, such as FF0000FF for opaque red, the form color tags take.
        return string.Format("{0:X8}", (c32.r << 24) | (c32.g << 16) | (c32.b << 8) | c32.a);
    }

    public string ToRichText()
    {
        LinkedListNode<Line> line = lines.First;
         string msg = string.Empty; 
        while (line != null)
        {
            if (line.Value.colorful)
            {
                msg += "<color=#" + ColorToHexStr(line.Value.color) + ">" + line.Value.text + "</color>" + '\n';
            }else
            {
                msg += line.Value.text + Environment.NewLine;
            }
            
            line = line.Next;
        }
        return msg;
    }

    void Start ()
    {
	
    }

    // Update is called once per frame
    void Update () 
    {
       
        
        LinkedListNode<Line> line = lines.First;
        while (line != null)
        {
            line.Value.timer -= Time.deltaTime;
            if(line.Value.timer < 0)
            {
                LinkedListNode<Line> toRemove = line;
                line = line.Next;
                lines.Remove(toRemove);
                continue;
            }
            line = line.Next;
        }
        // Oldest lines go first when over maxLine.
        while (lines.Count > maxLine)
        {
            lines.RemoveFirst();
        }
    }
}
