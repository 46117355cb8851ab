/*
 * Typed wrappers that store one value under a key in PlayerPrefs, using the _key and _value fields
 * of AlralioPerf. Load reads the stored value, or the given default when the key is absent. Save
 * writes the current value back. Bools and enums have no PlayerPrefs type of their own, so they
 * are stored as ints.
 */
using System;
using UnityEngine;
public class AlralioPerfInt : AlralioPerf<int>{
    public AlralioPerfInt(string key):base(key){
    }
    public override void Save(){
        PlayerPrefs.SetInt(_key,_value);
    }
    public override void Load(int defaultValue){
        _value = PlayerPrefs.GetInt(_key,defaultValue);
    }
}
public class AlralioPerfBool : AlralioPerf<bool>{
    public AlralioPerfBool(string key):base(key){
    }
    public override void Save(){
        PlayerPrefs.SetInt(_key,_value?1:0);
    }
    public override void Load(bool defaultValue){
        // A stored 1 reads back as true, and any other int as false.
        _value = PlayerPrefs.GetInt(_key,defaultValue?1:0) == 1;
    }
}
public class AlralioPerfEnum<T> : AlralioPerf<T>{
    public AlralioPerfEnum(string key):base(key){
    }
    public override void Save(){
        // An enum is stored as its integer value; for example, a member with value 2 is saved as
        // 2.
        int i = Convert.ToInt32(_value);
        PlayerPrefs.SetInt(_key,i);
    }
    public override void Load(T defaultValue){
        int defaultint = Convert.ToInt32(defaultValue);
        int i =PlayerPrefs.GetInt(_key,defaultint);
        // The stored int is turned back into T with Enum.ToObject, which accepts ints that match
        // no defined member.
        _value = (T)Enum.ToObject(typeof(T),i);
    }
}
public class AlralioPerfString : AlralioPerf<string>{
    public AlralioPerfString(string key):base(key){
    }
    public override void Save(){
        PlayerPrefs.SetString(_key,_value);
    }
    public override void Load(string defaultValue){
        _value = PlayerPrefs.GetString(_key,defaultValue);
    }
}
public class AlralioPerfFloat : AlralioPerf<float>{
    public AlralioPerfFloat(string key):base(key){
    }
    public override void Save(){
        PlayerPrefs.SetFloat(_key,_value);
    }
    public override void Load(float defaultValue){
        _value = PlayerPrefs.GetFloat(_key,defaultValue);
    }
}
