/*
 * Holds static state shared by the whole process: a pause flag, and a save path that adds the
 * current slot name as a subfolder when one is set.
 */
using UnityEngine;
public class AlralioGlobal{
    public static bool pause = false;
    public static string saveSlotName = string.Empty;
    public static string dataPath = Application.persistentDataPath;
    public static string savePath{
        get{
            if(saveSlotName != string.Empty){
                return dataPath + "/" + saveSlotName;
            }else{
                return dataPath;
            }
        }
    }
}
