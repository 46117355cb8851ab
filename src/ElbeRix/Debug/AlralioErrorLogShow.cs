/*
 * Shows the saved error log in the attached Text on enable, or a placeholder if none exists; Clear
 * deletes the file and reruns OnEnable to refresh, and Return loads the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Text;

[RequireComponent(typeof(Text))]
class AlralioErrorLogShow : MonoBehaviour 
{
	void OnEnable () {
		string logPath = Application.persistentDataPath + "/error.log";
		if(File.Exists(logPath)){
				StreamReader logRead = new StreamReader(logPath, Encoding.Default);

				string log = logRead.ReadToEnd();
				// Keeps only the newest 20000 characters.
				if(log.Length > 20000)
				log = log.Substring(log.Length - 20000);
				GetComponent<Text>().text = log;
				logRead.Close();
		}else{
			GetComponent<Text>().text = "No Error Log";
		}
	}

	public void Clear(){
		string logPath = Application.persistentDataPath + "/error.log";
		if(File.Exists(logPath)){
			File.Delete(logPath);
		}
		OnEnable();
	}

	public void Return(){
		UnityEngine.SceneManagement.SceneManager.LoadScene("VSMainMenu");
	}
	
}
