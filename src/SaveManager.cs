/*
 * PlayerData keeps its state in private serialized fields so JsonUtility can write it. SaveManager
 * stores that JSON in PlayerPrefs under "PlayerData_{slot}", for example "PlayerData_0" for slot
 * 0. Save stamps lastSaveTime, writes the key and flushes PlayerPrefs. Load returns null when the
 * key is missing or empty. Delete removes the key if it exists.
 */
using UnityEngine;
using System;
using System.Text;

[System.Serializable]
public class PlayerData
{
    [SerializeField]
    private string _playerName;
    [SerializeField]
    private int _level;
    [SerializeField]
    private int _soulCount;
    [SerializeField]
    private string[] _soulStages;
    /// <summary>
    /// JsonUtility does not serialize DateTime, so the time is kept as a round-trip "o" string
    /// instead.
    /// </summary>
    [SerializeField]
    private string _lastSaveTimeString;

    public PlayerData(string playerName, int level)
    {
        PlayerName = playerName;
        Level = level;
        SoulCount = 0;
        // A new player starts with eight stage entries, each set to "000".
        SoulStages = new string[8];
        for (int i = 0; i < SoulStages.Length; i++)
        {
            SoulStages[i] = "000";
        }
        lastSaveTime = DateTime.Now;

        UnityEngine.Debug.Log(string.Format("lastSaveTime: {0}", lastSaveTime));
        UnityEngine.Debug.Log(string.Format("sysDateTime.Now: {0}", DateTime.Now));
    }

    public PlayerData(string playerName, int level, int soulCount, string[] soulStages)
    {
        PlayerName = playerName;
        Level = level;
        SoulCount = soulCount;
        // The caller's array is stored as is, so later changes to it show up in this object.
        SoulStages = soulStages;
        lastSaveTime = DateTime.Now;
    }

    public string PlayerName
    {
        get { return _playerName; }
        set { _playerName = value; }
    }

    public int Level
    {
        get { return _level; }
        set { _level = value; }
    }

    public int SoulCount
    {
        get { return _soulCount; }
        set { _soulCount = value; }
    }

    public string[] SoulStages
    {
        get { return _soulStages; }
        set { _soulStages = value; }
    }

    public DateTime lastSaveTime
    {
        // Parsed from the stored string on every read.
        get { return DateTime.Parse(_lastSaveTimeString); }
        set { _lastSaveTimeString = value.ToString("o"); }
    }
}

public static class SaveManager
{
    public static void Save(int slot, PlayerData data)
    {
        Debug.Log("@@@@@@@@@save your data@@@@@@@@@@");
        Debug.Log(string.Format("slot{0} / your data{1}/{2}",slot, data.PlayerName, data.Level));
        Debug.Log("@@@@@@@@@save your data@@@@@@@@@@");
        // Overwrites any time set by the caller, so a saved record always carries the moment it
        // was written.
        data.lastSaveTime = DateTime.Now;
        string json = JsonUtility.ToJson(data);
        PlayerPrefs.SetString($"PlayerData_{slot}", json);
        PlayerPrefs.Save();
    }

    public static PlayerData Load(int slot)
    {
        if (HasSave(slot))
        {
            // A missing key returns null, and the IsNullOrEmpty check treats that the same as an
            // empty stored string.
            string json = PlayerPrefs.GetString($"PlayerData_{slot}", null);
            if (!String.IsNullOrEmpty(json))
            {
                PlayerData data = JsonUtility.FromJson<PlayerData>(json);
                Debug.Log($"Game loaded from slot {slot}");
                return data;
            }
            else
            {
                Debug.LogWarning($"No data found in slot {slot}");
                return null;
            }
        }
        else
        {
            Debug.LogWarning($"No data found in slot {slot}");
            return null;
        }
    }

    public static bool HasSave(int slot)
    {
        bool hasData = PlayerPrefs.HasKey($"PlayerData_{slot}");
        Debug.Log(hasData ? $"Data found in slot {slot}" : $"No data found in slot {slot}");
        return hasData;
    }

    public static void Delete(int slot)
    {
        Debug.Log("DeleteFunction is Ready");
        string key = $"PlayerData_{slot}";
        if (PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.DeleteKey(key);
            PlayerPrefs.Save();
            Debug.Log($"Data in slot {slot} has been deleted.");
        }
        else
        {
            Debug.LogWarning($"No data found in slot {slot} to delete");
        }
    }

}
