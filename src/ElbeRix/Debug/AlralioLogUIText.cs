/*
 * Mirrors Unity's log output onto a UI Text. While enabled it listens to
 * Application.logMessageReceived and adds errors and exceptions in red, warnings in yellow, and
 * plain logs in white, but only when showLog is set. Messages go into the AlralioTextList on the
 * same object, and each frame the list is redrawn as rich text.
 */
using UnityEngine;

using UnityEngine.UI;

[RequireComponent(typeof(AlralioTextList))]
class AlralioLogUIText : MonoBehaviour 
{
    public bool showLog = false;

    void OnEnable()
    {
        Application.logMessageReceived += HandleLog;  
    }
    void OnDisable()
    {
        // Unsubscribing here stops the static event from calling a disabled or destroyed
        // component.
        Application.logMessageReceived -= HandleLog;  
    }

    /// <summary>
    /// Assert messages match no branch here and are never shown.
    /// </summary>
    void HandleLog(string message, string stackTrace, LogType type)  
    {  
        if (type == LogType.Error) 
        {  
            LogMsg(message,Color.red);
        }else if (type == LogType.Warning) 
        {  
            LogMsg(message,Color.yellow);
        } else if (type == LogType.Exception) 
        {  
            LogMsg(message,Color.red);
        }else if (type == LogType.Log && showLog)
        {
            LogMsg(message,Color.white);
        }
    } 
    public  void LogMsg(string msg,Color color)
    {
        GetComponent<AlralioTextList>().Add(msg, color);
    }
    public void LogMsg(string msg)
    {
        // The single-argument overload always uses red.
        GetComponent<AlralioTextList>().Add(msg, Color.red);
    }
    // Update is called once per frame
    void Update () 
    {
        Text text = GetComponent<Text>();
        text.text = GetComponent<AlralioTextList>().ToRichText();
    }
	
}
