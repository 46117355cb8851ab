/*
 * Shows log messages on screen. The static Log and LogError forward to the most recently enabled
 * instance, which adds them to the AlralioTextList on its own object. Each frame that list is
 * drawn as rich text into a Text on the same object. While no instance is enabled, messages are
 * dropped.
 */
using UnityEngine;

using UnityEngine.UI;


[RequireComponent(typeof(AlralioTextList))]
public class AlralioDebugMsg : MonoBehaviour 
{
    static AlralioDebugMsg instance = null;
    void OnEnable()
    {
        instance = this;
    }
    void OnDisable()
    {
        // The reference is cleared only if it still points here, so a newer instance enabled in
        // the meantime stays registered.
        if (instance == this)
        {
            instance = null;
        }
    }
    public static void Log(string s)
    {
        if (instance != null)
        {
            instance.LogMsg(s);
        }
    }
    public static void LogError(string s)
    {
        if (instance != null)
        {
            instance.LogMsg(s, Color.red);
        }
    }
    public  void LogMsg(string msg,Color color)
    {
        GetComponent<AlralioTextList>().Add(msg, color);
    }
    public void LogMsg(string msg)
    {
        GetComponent<AlralioTextList>().Add(msg);
    }
    // Update is called once per frame
    void Update () 
    {
        // The Text is looked up on this GameObject every frame; it is not listed in
        // RequireComponent.
        Text text = GetComponent<Text>();
        text.text = GetComponent<AlralioTextList>().ToRichText();
    }

}
