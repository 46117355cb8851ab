/*
 * Loads every AudioClip under a Resources path and groups the clips by enum member, taken from the
 * part of each clip name before the first underscore. The part after that underscore, divided by
 * 100, becomes the volume. Two managers hold the groups: one as an array indexed by the member's
 * hash code, one as a dictionary keyed by it. GetClip returns (null, 0) for an empty group, the
 * only clip for a single one, and a random pick via AlralioRandom.OneInArray when there are
 * several. The static factories create a manager and call LoadFromRes at once, so GetClip has data
 * to use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs a clip with the volume parsed from its file name; (null, 0) is the value returned when
/// nothing is found.
/// </summary>
public struct AlralioAudioClip{
    public AudioClip clip;
    public float volume;
    public AlralioAudioClip(AudioClip clip,float volume){
        this.clip = clip;
        this.volume = volume;
    }

}
public abstract class AlralioAudioClipManager{
    public abstract AlralioAudioClip GetClip(Enum type);
    public abstract AlralioAudioClip GetClip(int id);
    public abstract void LoadFromRes(string resPath,Type enumType);
    /// <summary>
    /// Builds the array-backed manager and loads it straight away; CreateDictManager does the same
    /// with the dictionary-backed one.
    /// </summary>
    public static AlralioAudioClipManager CreateListManager(string resPath, Type enumType){
        AlralioAudioClipManager_List manager = new AlralioAudioClipManager_List();
        manager.LoadFromRes(resPath,enumType);
        return manager;
    }

    public static AlralioAudioClipManager CreateDictManager(string resPath, Type enumType){
        AlralioAudioClipManager_Dict manager = new AlralioAudioClipManager_Dict();
        manager.LoadFromRes(resPath,enumType);
        return manager;
    }

}
public class AlralioAudioClipManager_List : AlralioAudioClipManager{
    /// <summary>
    /// One list per enum member, indexed by the member's hash code, which for an int-backed enum is
    /// its numeric value; this relies on member values running from 0 to count-1.
    /// </summary>
    List<AlralioAudioClip>[] clipDict;
    public AlralioAudioClipManager_List()
    {

    }
    public override AlralioAudioClip GetClip(Enum type)
    {
        int index = type.GetHashCode();
        if(clipDict[index].Count == 0){
            return new AlralioAudioClip(null,0);
        }else if(clipDict[index].Count == 1){
            return clipDict[index][0];
        }else{
            // With several variants, for example Jump_80 and Jump_60, either one may come back on
            // any call.
            return AlralioRandom.OneInArray(clipDict[index]);
        }
    }
    public override AlralioAudioClip GetClip(int index)
    {
        // An index outside the array throws rather than returning the empty clip, unlike the
        // dictionary variant.
        if(clipDict[index].Count == 0){
            return new AlralioAudioClip(null,0);
        }else if(clipDict[index].Count == 1){
            return clipDict[index][0];
        }else{
            return AlralioRandom.OneInArray(clipDict[index]);
        }
    }
    public override void LoadFromRes(string resPath, Type enumType)
    {
        if(!enumType.IsEnum){
            Debug.LogError("AlralioAudioClipManager_List.LoadFromRes enumType is not Enum");
            return;
        }
        // One slot per member name; calling this again discards every clip from an earlier load.
        clipDict = new List<AlralioAudioClip>[Enum.GetNames(enumType).Length];
        for(int i = 0; i < clipDict.Length; i++){
            clipDict[i] = new List<AlralioAudioClip>();
        }
        AudioClip[] clips = Resources.LoadAll<AudioClip>(resPath);
        for(int i=0;i<clips.Length;i++){
            try{
                // The expected name format is Member_Volume. "Jump_80" splits into ["Jump", "80"],
                // matches Jump case-insensitively and gets volume 80/100 = 0.8. A name with no
                // underscore throws at strs[1], and an unknown member or a non-numeric volume
                // throws in Parse. Each such clip is logged and skipped, and the loop goes on.
                string[] strs = clips[i].name.Split('_');
                string name = strs[0];
                object type = Enum.Parse(enumType,name,true);
                clipDict[type.GetHashCode()].Add(new AlralioAudioClip(clips[i],float.Parse(strs[1])/100f));
            }catch(Exception e){
                Debug.LogError("AlralioAudioClipManager_List.LoadFromRes parse clip fail:" + e.Message);
            }
        }
    }
}
public class AlralioAudioClipManager_Dict : AlralioAudioClipManager{
    /// <summary>
    /// Keyed by each member's hash code. Every member gets a key at load, so a lookup misses only
    /// for an int that matches no member.
    /// </summary>
    Dictionary<int,List<AlralioAudioClip>> clipDict;
    public AlralioAudioClipManager_Dict()
    {
        
    }
    public override AlralioAudioClip GetClip(Enum type)
    {
        if(clipDict.TryGetValue(type.GetHashCode(),out List<AlralioAudioClip> list)){
            if(list.Count == 0){
                return new AlralioAudioClip(null,0);
            }else if(list.Count == 1){
                return list[0];
            }else{
                return AlralioRandom.OneInArray(list);
            }
        }
        // An unknown key yields the empty clip instead of throwing.
        return new AlralioAudioClip(null,0);
    }

    public override AlralioAudioClip GetClip(int index)
    {
          if(clipDict.TryGetValue(index,out List<AlralioAudioClip> list)){
            if(list.Count == 0){
                return new AlralioAudioClip(null,0);
            }else if(list.Count == 1){
                return list[0];
            }else{
                return AlralioRandom.OneInArray(list);
            }
        }
        return new AlralioAudioClip(null,0);
    }

    public override void LoadFromRes(string resPath, Type enumType)
    {
        if(!enumType.IsEnum){
            Debug.LogError("AlralioAudioClipManager_Dict.LoadFromRes enumType is not Enum");
            return;
        }
        clipDict = new Dictionary<int, List<AlralioAudioClip>>();
        foreach (var item in Enum.GetValues(enumType))
        {
            // Creating a key for every enum value up front lets the parse loop index without
            // checking. Two members with the same value would make Add throw a duplicate-key
            // exception.
            clipDict.Add(item.GetHashCode(),new List<AlralioAudioClip>());
        }
        AudioClip[] clips = Resources.LoadAll<AudioClip>(resPath);
        for(int i=0;i<clips.Length;i++){
            try{
                string[] strs = clips[i].name.Split('_');
                string name = strs[0];
                object type = Enum.Parse(enumType,name,true);
                clipDict[type.GetHashCode()].Add(new AlralioAudioClip(clips[i],float.Parse(strs[1])/100f));
            }catch(Exception e){
                Debug.LogError("AlralioAudioClipManager_Dict.LoadFromRes parse clip fail:" + e.Message);
            }
        }
    }
}
