/*
 * Sends a message both to the on-screen debug list and to Unity's console.
 */
using UnityEngine;


public class AlralioDebug {
	public static void Log(string s)
	{
        AlralioDebugMsg.Log(s);
        Debug.Log(s);
	}
}
