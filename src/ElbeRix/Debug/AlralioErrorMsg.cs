/*
 * Hooks Unity's log callback while enabled, shows each message in the attached text list colored
 * by severity, and appends errors, warnings and exceptions to error.log in the persistent data
 * folder. Every frame the list is rendered as rich text into a Text component on the same object.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;
using System.Collections.Generic;

using System.IO;
using System;

[RequireComponent(typeof(AlralioTextList))]
class AlralioErrorMsg : MonoBehaviour 
{
    void OnEnable()
    {
        // Unsubscribed in OnDisable so no callbacks reach a disabled object.
        Application.logMessageReceived += HandleLog;  
    }
    void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;  
    }

    void HandleLog (string message, string stackTrace, LogType type)
    {  
        // Errors and exceptions show message and stack trace, warnings only the message; plain
        // logs are not written to the file, and asserts are ignored.
        if (type == LogType.Error)
        {
            LogMsg(message, Color.red);
            LogMsg(stackTrace, Color.red);
            _WriteLog(message, stackTrace, type);
        }
        else if (type == LogType.Warning)
        {
            LogMsg(message, Color.yellow);
            _WriteLog(message, stackTrace, type);
        }
        else if (type == LogType.Exception)
        {
            LogMsg(message, Color.red);
            LogMsg(stackTrace, Color.red);
            _WriteLog(message, stackTrace, type);
        }
        else if (type == LogType.Log)
        {
            LogMsg(message, Color.white);
        }
    }
    void _WriteLog(string message, string stackTrace, LogType type){
        string logPath = Application.persistentDataPath + "/error.log";

		try{
	        FileInfo fi = new FileInfo(logPath);
	        // Past 1048576 bytes the file is deleted so the append starts fresh; a missing file
	        // makes Length throw, which is caught.
	        if (fi.Length > 1048576){
	            File.Delete(logPath);
	        }
		}catch(Exception){
			//ignore
		}

        // Append creates the file if absent.
        FileStream fs = new FileStream(logPath, FileMode.Append);
        StreamWriter sw = new StreamWriter(fs);
        //开始写入  
        sw.WriteLine(type.ToString() + " :");  
        sw.Write(message);
        sw.WriteLine(string.Empty);
        sw.WriteLine("Stack Trace: ");
        sw.Write(stackTrace);
        sw.WriteLine(string.Empty);  
        sw.WriteLine("-----------------------------------------");
 
        sw.Flush();
        sw.Close();
        fs.Close();
    }
    public void LogMsg(string msg,Color color)
    {
        GetComponent<AlralioTextList>().Add(msg, color);
    }
    public void LogMsg(string msg)
    {
        GetComponent<AlralioTextList>().Add(msg, Color.red);
    }
    void Update () 
    {
        Text text = GetComponent<Text>();
        text.text = GetComponent<AlralioTextList>().ToRichText();
    }
}
