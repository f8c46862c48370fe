/*
 * Keeps the player's saved progress in memory on one MonoBehaviour and writes each change back to
 * ObscuredPrefs or PlayerPrefs. Awake loads every stored value, and on first run writes a default
 * for each missing key so later loads find it. Level, XP, score and coin counts are stored as text
 * with a fixed suffix, encrypted by MivoTo.SSTCryptographer with Application.companyName as the
 * key, and parsed back by removing that suffix. Characters, inventory, tutorial flags,
 * registration and video counts are stored as JSON. Other scripts reach the loaded values through
 * the static instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using DefendersOfShrine;
using CodeStage.AntiCheat.ObscuredTypes;

public class SaveAndLoad : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run. The instance property returns whatever is held here, so it is
    /// null until some Awake has run.
    /// </summary>
    private static SaveAndLoad m_instance;
    public AvailableCharacter availableCharacter;
    public RegistrationData registrationData;
    /// <summary>
    /// Its starting value of 1 is replaced in Awake by LoadLevelXPCount.
    /// </summary>
    public ObscuredInt playerXPLevel = 1;
    /// <summary>
    /// Its starting value is replaced in Awake by LoadLevelGameCount, which caps it at 42 in
    /// memory.
    /// </summary>
    public ObscuredInt gameLevel = 1;
    public ObscuredInt coinsCount;
    public ObscuredInt scoreCount;
    public int inputType;
    /// <summary>
    /// Counts character requests. CharacterRequestedForPlayer adds one each time it is called.
    /// </summary>
    public ObscuredInt characterRequested;
    /// <summary>
    /// Loads as 0 on first run, and SetRequestOnlineUnLimited sets it to 1.
    /// </summary>
    public ObscuredInt onlineRequested;
    public AvailableInventory availableInventory;
    public Tutorial tutorialData;
    public VideoCount videoCount;
    /// <summary>
    /// Filled in Start rather than Awake, so code that reads it during another script's Awake sees
    /// false.
    /// </summary>
    public bool isChildMode;

    public static SaveAndLoad instance
    {
        get
        {

            return m_instance;
        }
    }

    //Note: Is called before any Start functions.
    void Awake()
    {
        // A second copy destroys only this component, not its GameObject, and the load calls below
        // still run on that copy.
        if (m_instance == null)
        {
            m_instance = this;
        }
        else
        {
            Destroy(this);
        }

        // No load here reads a field that another load sets, so their order does not change what
        // ends up in memory.
        LoadAvailableCharacterData();
        LoadAvailableInventoryData();

        LoadLevelXPCount();
        LoadLevelGameCount();
        LoadCoinsCount();
        LoadScoreCount();

        LoadTheRegistrationData();
        LoadTutorialData();
        LoadHasVote();
        LoadRequestCharacter();
        LoadRequestOnline();
        LoadMuted();

        LoadTapsellCount();
    }




    void Start()
    {
        // Start runs after every Awake in the scene, so StartSceneUIManager.instance has had its
        // chance to be set before LoadChildMode may call it.
        LoadChildMode();
    }



    public void LoadTutorialData()
    {
        // On first run, both tutorial flags are seeded as false and saved, so later runs always
        // take the deserialize branch.
        if (ObscuredPrefs.HasKey("tutorial"))
        {
            string data = ObscuredPrefs.GetString("tutorial");
            tutorialData = JsonConvert.DeserializeObject<Tutorial>(data);

        }
        else
        {

            tutorialData = new Tutorial();
            tutorialData.tutorial = new Dictionary<string, bool>();
            tutorialData.tutorial.Add("GameDescription", false);
            tutorialData.tutorial.Add("GunPurchased", false);
            string jsonData = JsonConvert.SerializeObject(tutorialData);
            ObscuredPrefs.SetString("tutorial", jsonData);
            ObscuredPrefs.Save();
        }
    }
    public void LoadChildMode()
    {
        // Any stored value other than 1 counts as off.
        if (ObscuredPrefs.HasKey("childMode"))
        {
            int child = ObscuredPrefs.GetInt("childMode");
            if (child == 1)
            {
                isChildMode = true;
            }
            else
            {
                isChildMode = false;
            }


        }
        else
        {
            // The key is written only by SetChildMode, so this prompt appears on every start until
            // SetChildMode has been called once.
            StartSceneUIManager.instance.DisplayChildModeCheck();
            isChildMode = false;
        }
    }

    /// <summary>
    /// Any value other than 1 is stored as 0 and turns child mode off.
    /// </summary>
    public void SetChildMode(int value)
    {

        if (value == 1)
        {
            ObscuredPrefs.SetInt("childMode", 1);
            isChildMode = true;
        }
        else
        {
            ObscuredPrefs.SetInt("childMode", 0);
            isChildMode = false;

        }

    }
    public void SaveTutorialData(string name)
    {
        // The dictionary indexer adds the name if it is missing and otherwise overwrites it, so
        // any name can be marked done.
        tutorialData.tutorial[name] = true;
        string jsonData = JsonConvert.SerializeObject(tutorialData);
        ObscuredPrefs.SetString("tutorial", jsonData);

    }


    /// <summary>
    /// Handles three cases. With no "avai" key, it creates a fresh record. With "avai" but no
    /// "avainan" key, the stored JSON is in the older AvailableCharacterData shape and is
    /// converted. Otherwise it reads the current shape directly.
    /// </summary>
    public void LoadAvailableCharacterData()
    {
        if (ObscuredPrefs.HasKey("avai"))
        {
            if (!ObscuredPrefs.HasKey("avainan"))
            {
                string data = ObscuredPrefs.GetString("avai");
                var oldData = JsonConvert.DeserializeObject<AvailableCharacterData>(data);
                availableCharacter = new AvailableCharacter();

                availableCharacter.buyedCharacter = new Dictionary<int, int>();
                availableCharacter.currentCharacter = oldData.currentCharacter;
                // Each old index becomes a dictionary key with value 0. For example, old indices
                // [1, 3] with current 3 become {1:0, 3:0} with current 3. A repeated index would
                // make Add throw.
                foreach (var characterIndex in oldData.buyedCharacter)
                {
                    availableCharacter.buyedCharacter.Add(characterIndex, 0);

                }
                string jsonData = JsonConvert.SerializeObject(availableCharacter);
                ObscuredPrefs.SetString("avai", jsonData);
                // Only the presence of "avainan" is ever checked, never its value. Writing it here
                // stops the conversion from running again on the next load.
                ObscuredPrefs.SetInt("avainan", 0);
                ObscuredPrefs.Save();
            }
            else
            {
                string data = ObscuredPrefs.GetString("avai");
                availableCharacter = JsonConvert.DeserializeObject<AvailableCharacter>(data);

            }
        }
        else
        {

            availableCharacter = new AvailableCharacter();
            availableCharacter.buyedCharacter = new Dictionary<int, int>();
            // A new player owns character 1, with value 0, and has it selected.
            availableCharacter.buyedCharacter.Add(1, 0);
            availableCharacter.currentCharacter = 1;
            string jsonData = JsonConvert.SerializeObject(availableCharacter);
            ObscuredPrefs.SetString("avai", jsonData);
            ObscuredPrefs.SetInt("avainan", 0);
            ObscuredPrefs.Save();
        }

    }

    public void LoadHasVote()
    {
        // Vote state uses plain PlayerPrefs. 0 means not voted, and Voted stores 1.
        if (PlayerPrefs.HasKey("Vot"))
        {
            hastVote = PlayerPrefs.GetInt("Vot");

        }
        else
        {
            hastVote = 0;
            PlayerPrefs.SetInt("Vot", hastVote);
            PlayerPrefs.Save();
        }


    }
    public void Voted()
    {
        hastVote = 1;
        PlayerPrefs.SetInt("Vot", hastVote);
        PlayerPrefs.Save();
    }
    public void LoadMuted()
    {
        // The mute setting also uses plain PlayerPrefs, and the first run stores 0.
        if (PlayerPrefs.HasKey("Mutted"))
        {
            muteMusic = PlayerPrefs.GetInt("Mutted");
            Debug.Log("Muted load : " + muteMusic);
        }
        else
        {
            muteMusic = 0;
            Debug.Log("First Muted load : " + muteMusic);
            PlayerPrefs.SetInt("Mutted", muteMusic);
            PlayerPrefs.Save();
        }


    }
    public void SaveMutted(int value)
    {
        muteMusic = value;
        Debug.Log("SaveMutted  : " + muteMusic);
        PlayerPrefs.SetInt("Mutted", muteMusic);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Both fields are filled by LoadHasVote and LoadMuted during Awake.
    /// </summary>
    public int hastVote;
    public int muteMusic;


    public void LoadRequestCharacter()
    {
        // This ObscuredPrefs counter reads 0 on first run and is written back right away.
        if (ObscuredPrefs.HasKey("RecCharac"))
        {
            characterRequested = ObscuredPrefs.GetInt("RecCharac");
        }
        else
        {
            characterRequested = 0;
            ObscuredPrefs.SetInt("RecCharac", characterRequested);
            ObscuredPrefs.Save();
        }
    }

    public void CharacterRequestedForPlayer()
    {
        characterRequested++;
        ObscuredPrefs.SetInt("RecCharac", characterRequested);
        ObscuredPrefs.Save();
    }
    public void LoadRequestOnline()
    {

        // Reads 0 on first run. After that it is 0 or 1, since SetRequestOnlineUnLimited is the
        // only other writer here.
        if (ObscuredPrefs.HasKey("RecOnline"))
        {
            onlineRequested = ObscuredPrefs.GetInt("RecOnline");
        }
        else
        {
            onlineRequested = 0;
            ObscuredPrefs.SetInt("RecOnline", onlineRequested);
            ObscuredPrefs.Save();
        }
    }
    public void SetRequestOnlineUnLimited()
    {

        onlineRequested = 1;
        ObscuredPrefs.SetInt("RecOnline", onlineRequested);
        ObscuredPrefs.Save();

    }
    public void SaveAvailableCharacterData(AvailableCharacter saveData)
    {
        // The caller's object becomes the cached one, so later changes the caller makes to it also
        // show in availableCharacter.
        availableCharacter = saveData;
        string jsonData = JsonConvert.SerializeObject(availableCharacter);
        ObscuredPrefs.SetString("avai", jsonData);

    }
    public void LoadAvailableInventoryData()
    {
        if (ObscuredPrefs.HasKey("inven"))
        {
            string data = ObscuredPrefs.GetString("inven");
            availableInventory = JsonConvert.DeserializeObject<AvailableInventory>(data);


        }
        else
        {
            // A new inventory holds gun id 0 with value 0, and item ids 0 to 4 with values 3, 2,
            // 1, 1 and 1.
            availableInventory = new AvailableInventory();
            availableInventory.myGun = new Dictionary<int, int>();
            availableInventory.myItem = new Dictionary<int, int>();
            availableInventory.myGun.Add(0, 0);
            availableInventory.myItem.Add(0, 3);
            availableInventory.myItem.Add(1, 2);
            availableInventory.myItem.Add(2, 1);
            availableInventory.myItem.Add(3, 1);
            availableInventory.myItem.Add(4, 1);
            string jsonData = JsonConvert.SerializeObject(availableInventory);
            ObscuredPrefs.SetString("inven", jsonData);
            ObscuredPrefs.Save();
        }

    }
    public void SaveAvailableInventoryData(AvailableInventory dataInventory)
    {
        // Like SaveAvailableCharacterData, this keeps the caller's object as the cached inventory.
        availableInventory = dataInventory;
        string jsonData = JsonConvert.SerializeObject(availableInventory);
        ObscuredPrefs.SetString("inven", jsonData);

    }



    /// <summary>
    /// Increments first, then stores the new value. For example, XP level 4 becomes 5, and
    /// Encrypt("5" plus the suffix) is saved under "el". The new level is returned.
    /// </summary>
    public int IncreaseLevelXP()
    {
        playerXPLevel++;
        string key = Application.companyName;
        // The suffix is 35 characters long, which matches the 35 characters the load methods
        // strip. Changing its length in any one place breaks reading every encrypted count.
        string value = string.Format("{0}" + "Se0rt0e01e01er01ew011100101p0123321", playerXPLevel);
        string encrypted = MivoTo.SSTCryptographer.Encrypt(value, key);
        ObscuredPrefs.SetString("el", encrypted);
        ObscuredPrefs.Save();

        return playerXPLevel;
    }
    public void LoadLevelXPCount()
    {
        if (ObscuredPrefs.HasKey("el"))
        {
            string key = Application.companyName;
            string encrypted = ObscuredPrefs.GetString("el");
            string decrypted = MivoTo.SSTCryptographer.Decrypt(encrypted, key);
            // Example: decrypting "12" plus the suffix gives 37 characters, so Substring(0, 2)
            // yields "12". A decrypted text shorter than 35 characters makes Substring throw, and
            // a non-numeric prefix makes int.Parse throw.
            string digits = decrypted.Substring(0, decrypted.Length - 35);
            playerXPLevel = int.Parse(digits);
        }
        else
        {
            playerXPLevel = 1;
            string key = Application.companyName;
            string value = string.Format("{0}" + "Se0rt0e01e01er01ew011100101p0123321", playerXPLevel);
            string encrypted = MivoTo.SSTCryptographer.Encrypt(value, key);
            ObscuredPrefs.SetString("el", encrypted);
            ObscuredPrefs.Save();
        }
        // The edit-mode override changes only the in-memory value. The next IncreaseLevelXP would
        // then save 31.
        if (GameController.isEditMode)
        {
            playerXPLevel = 30;
        }
    }
    public void IncreaseLevelGame()
    {
        gameLevel++;
        string key = Application.companyName;
        string value = string.Format("{0}" + "Se0rt0e01e01er01ew011100101p0123321", gameLevel);
        string encrypted = MivoTo.SSTCryptographer.Encrypt(value, key);
        ObscuredPrefs.SetString("leveGame", encrypted);
        ObscuredPrefs.Save();
    }
    public void LoadLevelGameCount()
    {
        if (ObscuredPrefs.HasKey("leveGame"))
        {
            string key = Application.companyName;
            string encrypted = ObscuredPrefs.GetString("leveGame");
            string decrypted = MivoTo.SSTCryptographer.Decrypt(encrypted, key);
            string digits = decrypted.Substring(0, decrypted.Length - 35);
            gameLevel = int.Parse(digits);
            // Only the in-memory value is capped. A stored value above 42 stays stored until
            // IncreaseLevelGame overwrites it.
            if (gameLevel > 42)
                gameLevel = 42;

            if (GameController.isEditMode)
            {
                gameLevel = 42;
            }
        }
        else
        {
            gameLevel = 1;
            string key = Application.companyName;
            string value = string.Format("{0}" + "Se0rt0e01e01er01ew011100101p0123321", gameLevel);
            string encrypted = MivoTo.SSTCryptographer.Encrypt(value, key);
            ObscuredPrefs.SetString("leveGame", encrypted);
            ObscuredPrefs.Save();
            if (GameController.isEditMode)
            {
                gameLevel = 42;
            }
        }
    }

    public int IncreaseScores(int count)
    {
        // No sign check is made, so a negative count lowers the score.
        scoreCount = scoreCount + count;
        string key = Application.companyName;
        string value = string.Format("{0}" + "Se0rt0e01e01er01ew011100101p0123321", scoreCount);
        string encrypted = MivoTo.SSTCryptographer.Encrypt(value, key);
        ObscuredPrefs.SetString("soc", encrypted);
        ObscuredPrefs.Save();
        return scoreCount;
    }
    public void SetScores(int count)
    {
        // Replaces the score outright and saves it, with the same encoding as IncreaseScores.
        scoreCount = count;
        string key = Application.companyName;
        string value = string.Format("{0}" + "Se0rt0e01e01er01ew011100101p0123321", scoreCount);
        string encrypted = MivoTo.SSTCryptographer.Encrypt(value, key);
        ObscuredPrefs.SetString("soc", encrypted);
        ObscuredPrefs.Save();
    }

    public void LoadScoreCount()
    {
        if (ObscuredPrefs.HasKey("soc"))
        {
            string key = Application.companyName;
            string encrypted = ObscuredPrefs.GetString("soc");
            string decrypted = MivoTo.SSTCryptographer.Decrypt(encrypted, key);
            string digits = decrypted.Substring(0, decrypted.Length - 35);
            scoreCount = int.Parse(digits);
        }
        else
        {
            // A new player's score starts at 1, while coins start at 75.
            scoreCount = 1;
            string key = Application.companyName;
            string value = string.Format("{0}" + "Se0rt0e01e01er01ew011100101p0123321", scoreCount);
            string encrypted = MivoTo.SSTCryptographer.Encrypt(value, key);
            ObscuredPrefs.SetString("soc", encrypted);
            ObscuredPrefs.Save();
        }
    }
    /// <summary>
    /// Returns -1 and changes nothing when the balance is too small; otherwise it returns the new
    /// balance. For example, with 50 coins, a count of 80 returns -1, while a count of 30 saves and
    /// returns 20.
    /// </summary>
    public int CheckingTheDecreaseCoins(int count)
    {
        if (coinsCount - count < 0)
        {
            return -1;
        }
        else
        {
            coinsCount = coinsCount - count;
            if (coinsCount < 0)
                coinsCount = 0;
            string key = Application.companyName;
            string value = string.Format("{0}" + "Se0rt0e01e01er01ew011100101p0123321", coinsCount);
            string encrypted = MivoTo.SSTCryptographer.Encrypt(value, key);
            ObscuredPrefs.SetString("coc", encrypted);
            ObscuredPrefs.Save();
            return coinsCount;
        }


    }


    public int IncreaseCoins(int count)
    {
        // The sum is saved right away, so the returned balance always matches the stored one.
        coinsCount = coinsCount + count;
        string key = Application.companyName;
        string value = string.Format("{0}" + "Se0rt0e01e01er01ew011100101p0123321", coinsCount);
        string encrypted = MivoTo.SSTCryptographer.Encrypt(value, key);
        ObscuredPrefs.SetString("coc", encrypted);
        ObscuredPrefs.Save();
        return coinsCount;
    }

    public void LoadCoinsCount()
    {
        if (ObscuredPrefs.HasKey("coc"))
        {
            string key = Application.companyName;
            string encrypted = ObscuredPrefs.GetString("coc");
            string decrypted = MivoTo.SSTCryptographer.Decrypt(encrypted, key);
            string digits = decrypted.Substring(0, decrypted.Length - 35);
            coinsCount = int.Parse(digits);
            // In edit mode the balance becomes 300000 only in memory, but any later coin change
            // saves a value based on it.
            if (GameController.isEditMode)
            {
                coinsCount = 300000;
            }
        }
        else
        {
            coinsCount = 75;
            string key = Application.companyName;
            string value = string.Format("{0}" + "Se0rt0e01e01er01ew011100101p0123321", coinsCount);
            string encrypted = MivoTo.SSTCryptographer.Encrypt(value, key);
            ObscuredPrefs.SetString("coc", encrypted);
            ObscuredPrefs.Save();
            if (GameController.isEditMode)
            {
                coinsCount = 300000;
            }
        }
    }

    public void SetCoinCheating(int count)
    {

        // Sets the balance directly, with no range check, and saves it.
        coinsCount = count;
        string key = Application.companyName;
        string value = string.Format("{0}" + "Se0rt0e01e01er01ew011100101p0123321", coinsCount);
        string encrypted = MivoTo.SSTCryptographer.Encrypt(value, key);
        ObscuredPrefs.SetString("coc", encrypted);
        ObscuredPrefs.Save();
    }
    public void LoadTheRegistrationData()
    {
        // On first run, a record with null email, username and password is stored.
        if (ObscuredPrefs.HasKey("Re"))
        {
            string data = ObscuredPrefs.GetString("Re");
            registrationData = JsonConvert.DeserializeObject<RegistrationData>(data);

        }
        else
        {
            registrationData = new RegistrationData();
            registrationData.email = null;
            registrationData.username = null;
            registrationData.password = null;
            string jsonData = JsonConvert.SerializeObject(registrationData);
            ObscuredPrefs.SetString("Re", jsonData);
            ObscuredPrefs.Save();
        }
    }

    public void SaveTheRegistrationData(string _username, string _email, string _password)
    {
        Debug.Log("SaveTheRegistrationData : " + _username);
        // Only the first save with a non-empty username is kept. After that, later calls leave the
        // record unchanged.
        if (string.IsNullOrEmpty(registrationData.username))
        {
            registrationData.username = _username;
            registrationData.email = _email;
            registrationData.password = _password;
            string jsonData = JsonConvert.SerializeObject(registrationData);
            ObscuredPrefs.SetString("Re", jsonData);
            ObscuredPrefs.Save();
        }
    }



    /// <summary>
    /// Resets the video count once a full day has passed since the stored time. For example, 30
    /// hours ago gives TotalDays 1.25, which resets the count; 20 hours ago keeps it.
    /// </summary>
    private void LoadTapsellCount()
    {
        if (ObscuredPrefs.HasKey("vidcout"))
        {
            string data = ObscuredPrefs.GetString("vidcout");
            videoCount = JsonConvert.DeserializeObject<VideoCount>(data);
            Debug.Log("Load Data : " + (DateTime.Now - videoCount.time).TotalDays);
            if ((DateTime.Now - videoCount.time).TotalDays >= 1)
            {
                videoCount.time = DateTime.Now;
                videoCount.count = 0;
                string jsonData = JsonConvert.SerializeObject(videoCount);
                ObscuredPrefs.SetString("vidcout", jsonData);
                ObscuredPrefs.Save();
            }

        }
        else
        {

            // On first run the record exists only in memory. Nothing is written until
            // SaveTapsellCount is called.
            videoCount = new VideoCount();
            videoCount.count = 0;
            videoCount.time = DateTime.Now;
        }
    }
    public void SaveTapsellCount()
    {
        videoCount.count++;
        // The time is refreshed on every save, so the one-day reset window in LoadTapsellCount is
        // measured from the latest view, not the first.
        videoCount.time = DateTime.Now;
        string jsonData = JsonConvert.SerializeObject(videoCount);
        ObscuredPrefs.SetString("vidcout", jsonData);
        ObscuredPrefs.Save();
    }

}
