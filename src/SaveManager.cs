/*
 * Keeps the player's progress in one SaveState object. That object is serialized, passed through
 * Helper.Encrypt and stored as one string under the PlayerPrefs key "save". The first SaveManager
 * to wake becomes Instance and loads that string back, or creates and stores a default state if
 * the key is missing. Each setter changes one field in memory and then writes the whole state
 * again, so callers need no separate save step.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using UnityEngine;

/// <summary>
/// Plain data for the serializer; the field initializers supply the values used when no save exists
/// yet.
/// </summary>
public class SaveState
{
    public class SkinStatus
    {
        /// <summary>
        /// The skin name is written as an XML attribute rather than as an element.
        /// </summary>
        [XmlAttribute("name")]
        public string name;//имя статуса
        public bool isLocked = true; //true = скин заблокирован
    }
    public int bestKill = 0;
    public int bestScore = 0;
    public int bestSurviveTime = 0;
    public int lastKill = 0;
    public int lastScore = 0;
    public int lastSurviveTime = 0;
    public int totalKillCount = 0;

    public bool isFirstPlay = true;

    /// <summary>
    /// There is one flag for each multi-kill count from two to ten, and each flag has its own
    /// setter below.
    /// </summary>
    public bool hasTwoKill = false;
    public bool hasThreeKill = false;
    public bool hasFourKill = false;
    public bool hasFiveKill = false;
    public bool hasSixKill = false;
    public bool hasSevenKill = false;
    public bool hasEightKill = false;
    public bool hasNineKill = false;
    public bool hasTenKill = false;

    public string equippedSkinName;
    public int defaultSkinColorId = 0;
    public List<SkinStatus> skinsStatus = new List<SkinStatus>();  //коллекция всех скинов и их статус (заблокирован или нет)
}

/// <summary>
/// Имя Менеджера Сохранения (SaveManager)
/// </summary>
public class SaveManager : MonoBehaviour
{
    public static SaveManager Instance { get; set; }
    public SaveState state;

    /// <summary>
    /// Scratch reference reused by both skin methods; nothing outside them reads it.
    /// </summary>
    private SaveState.SkinStatus tempSkinStatus;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            Load();
        }
        else
        {
            // Only the component is removed from a duplicate, and Load is not called for it.
            Destroy(this);
        }
    }

    public void Save()
    {
        PlayerPrefs.SetString("save", Helper.Encrypt(Helper.Serialize<SaveState>(state)));
    }

    public void Load()
    {
        if (PlayerPrefs.HasKey("save"))
        {
            // Reverses Save by decrypting the stored string and then deserializing it into a
            // SaveState.
            state = Helper.Deserialize<SaveState>(Helper.Decrypt(PlayerPrefs.GetString("save")));
        }
        else
        {
            state = new SaveState();
            // The default is written at once, so the next launch takes the branch above.
            Save();

            Debug.Log("No save file found, creating a new one!");
        }
    }

    public void ResetSave()
    {
        // Only the stored key is removed; the state in memory stays as it is, and the next Save or
        // setter call writes it back under the key.
        PlayerPrefs.DeleteKey("save");
    }

    //set best score
    public void SetBestScore(int score)
    {
        state.bestScore = score;
        Save();
    }

    //set best kill
    public void SetBestKill(int kill)
    {
        state.bestKill = kill;
        Save();
    }
    
    //set best surviveTime
    public void SetBestSurviveTime(int time)
    {
        state.bestSurviveTime = time;
        Save();
    }

    //set last score
    public void SetLastScore(int score)
    {
        state.lastScore = score;
        Save();
    }

    //set last kill
    public void SetLastKill(int kill)
    {
        state.lastKill = kill;
        Save();
    }

    //set last surviveTime
    public void SetLastSurviveTime(int time)
    {
        state.lastSurviveTime = time;
        Save();
    }

    //add total kill count
    public void AddTotalKillCount(int kill)
    {
        // This adds to the running total rather than replacing it, so passing 3 after a total of
        // 10 stores 13.
        state.totalKillCount += kill;
        Save();
    }

    //set first play
    public void SetFirstPlay(bool setBool)
    {
        state.isFirstPlay = setBool;
        Save();
    }

    //add skin status into list when adding new skin to the game
    public void AddSkinStatus(string skinName)
    {
        // A new entry always starts locked, and the list is not checked for the name first, so
        // adding a name twice leaves two entries.
        tempSkinStatus = new SaveState.SkinStatus();
        tempSkinStatus.name = skinName;
        tempSkinStatus.isLocked = true;
        state.skinsStatus.Add(tempSkinStatus);
        Save();
    }

    //set skin to lock or unlock
    public void SetSkinStatus(string skinName,bool isLocked)
    {
        // Find returns the first entry with this name; an unknown name changes nothing, yet the
        // state is still saved.
        tempSkinStatus = state.skinsStatus.Find(x => x.name == skinName);
        if(tempSkinStatus != null)
        {
            tempSkinStatus.isLocked = isLocked;
        }
        Save();
    }

    //set equippedSkinName
    public void SetEquippedSkinName(string skinName)
    {
        state.equippedSkinName = skinName;
        Save();
    }

    //set defaultSkinColorId
    public void SetDefaultSkinColor(int colorId)
    {
        state.defaultSkinColorId = colorId;
        Save();
    }

    //set 2 kill status
    public void SetTwoKill(bool hasTwoKill)
    {
        state.hasTwoKill = hasTwoKill;
        Save();
    }

    //set 3 kill status
    public void SetThreeKill(bool hasThreeKill)
    {
        state.hasThreeKill = hasThreeKill;
        Save();
    }

    //set 4 kill status
    public void SetFourKill(bool hasFourKill)
    {
        state.hasFourKill = hasFourKill;
        Save();
    }

    //set 5 kill status
    public void SetFiveKill(bool hasFiveKill)
    {
        state.hasFiveKill = hasFiveKill;
        Save();
    }

    //set 6 kill status
    public void SetSixKill(bool hasSixKill)
    {
        state.hasSixKill = hasSixKill;
        Save();
    }

    //set 7 kill status
    public void SetSevenKill(bool hasSevenKill)
    {
        state.hasSevenKill = hasSevenKill;
        Save();
    }

    //set 8 kill status
    public void SetEightKill(bool hasEightKill)
    {
        state.hasEightKill = hasEightKill;
        Save();
    }

    //set 9 kill status
    public void SetNineKill(bool hasNineKill)
    {
        state.hasNineKill = hasNineKill;
        Save();
    }

    //set 10 kill status
    public void SetTenKill(bool hasTenKill)
    {
        state.hasTenKill = hasTenKill;
        Save();
    }
}
