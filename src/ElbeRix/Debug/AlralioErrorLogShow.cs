using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Text;

[RequireComponent(typeof(Text))]
class AlralioErrorLogShow : MonoBehaviour 
{
	void OnEnable () {
		string folder = Application.persistentDataPath + "/error.log";
		if(File.Exists(folder)){
				StreamReader logRead = new StreamReader(folder, Encoding.Default);

				string log = logRead.ReadToEnd();
				if(log.Length > 20000)
				log = log.Substring(log.Length - 20000);
				GetComponent<Text>().text = log;
				logRead.Close();
		}else{
			GetComponent<Text>().text = "No Error Log";
		}
	}

	public void Clear(){
		string folder = Application.persistentDataPath + "/error.log";
		if(File.Exists(folder)){
			File.Delete(folder);
		}
		OnEnable();
	}

	public void Return(){
		UnityEngine.SceneManagement.SceneManager.LoadScene("VSMainMenu");
	}
	
}
