/*
 * Loads a slot into the static myplayerData, creating and saving a default player named "test" at
 * level 0 if the slot is empty. The returned value is the raw load result, so on an empty slot it
 * is null even though myplayerData is set.
 */
using UnityEngine;

public class SaveController : MonoBehaviour
{
    public static PlayerData myplayerData;

    public static PlayerData SaveLoad(int slot)
    {
        PlayerData loadedData = SaveManager.Load(slot);
        if (loadedData == null)
        {
            myplayerData = new PlayerData("test", 0);
            SaveManager.Save(slot, myplayerData);
        }
        else
        {
            myplayerData = loadedData;
        }
        return loadedData;
    }
}
