/*
 * Keeps the player's character choice and combat loadout (`playerData`) and the pricing and
 * upgrade state of the gun, item and character catalogues. The `gun`, `item` and `character`
 * arrays used throughout are not declared in this class, so they come from the `GameEditor` base.
 * `Awake` builds those catalogues and an empty loadout, and `Start` copies saved upgrade levels
 * and item counts onto them from `SaveAndLoad`. `DefaultGun`/`DefaultItem` fill an empty loadout,
 * and `InstantiatePlayer` spawns the chosen character prefab. A separate retry path swaps in a
 * random character and a fixed gun; `CheckischaracterRetry` undoes that swap. A random item offer
 * is built by `CalculateOfferRequest` and granted by `AddOfferRequest`.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using DefendersOfShrine;
using CodeStage.AntiCheat.ObscuredTypes;
public class CharacterManager : GameEditor
{
    /// <summary>
    /// The first instance to wake is kept across scene loads; later copies destroy their own
    /// GameObject.
    /// </summary>
    private static CharacterManager m_instance;
    public static CharacterManager instance
    {
        get
        {
            return m_instance;
        }
    }
    [HideInInspector]
    public GameObject playerObject;
    [HideInInspector]
    public GameData playerData;
    [HideInInspector]
    public ObscuredInt characterIndex;
    public Sprite[] charactersFaces;
    [HideInInspector]
    public ObscuredInt characterIndexretry = -1;
    [HideInInspector]
    public bool ischaracterRetry = false;
    [HideInInspector]
    public ItemOfferRequest itemofferRequest;
    void Awake()
    {
        if (m_instance == null)
        {
            m_instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
        // The catalogues are built before the loadout lists, which stay empty until `DefaultGun`,
        // `DefaultItem` or an offer fills them.
        InitializeGuns();
        InitializeItems();
        InitializeCharacters();
        playerData = new GameData();
        playerData.gun = new List<Gun>();
        playerData.item = new List<Item>();
    }

    void Start()
    {
        // Runs in `Start`, after `Awake` has built the arrays that the saved indices point into.
        LoadUpgrades();
    }
    /// <summary>
    /// Returns the spawned player and leaves positioning to the caller. In retry mode it spawns the
    /// retry character and puts `gun[9]` in slot 0, moving the old slot-0 gun to the end. Example:
    /// loadout [A, B] becomes [gun9, B, A]. This needs at least one gun already in the loadout.
    /// </summary>
    public GameObject InstantiatePlayer()
    {
        if (ischaracterRetry) 
        {
            if (characterIndexretry != -1) 
            {
                GameObject obj = Instantiate(character[characterIndexretry].character, transform.position, transform.rotation);
                Gun GunChanger = playerData.gun[0];
                playerData.gun[0] = gun[9];
                playerData.gun.Add(GunChanger);
                return obj;
            }
        }
        return Instantiate(playerObject, transform.position, transform.rotation);
    }
    /// <summary>
    /// Spawns through Photon by prefab name at the origin; the caller moves it to the start
    /// position afterwards.
    /// </summary>
    public GameObject InstantiateNetworkPlayer()
    {
        return PhotonNetwork.Instantiate(playerObject.name, Vector3.zero, Quaternion.identity, 0);
    }
    /// <summary>
    /// For an owned character the price is the next upgrade level's price (see
    /// `Character.GetPrice`); for one not owned it is `price[0]`, the purchase price.
    /// </summary>
    public int GetPriceOfCharacter(int characterIndex)
    {
        if (SaveAndLoad.instance.availableCharacter.buyedCharacter.ContainsKey(characterIndex))
        {
            return character[characterIndex].GetPrice();
        }
        else
        {
            return character[characterIndex].price[0];
        }
    }
    /// <summary>
    /// Same rule as for characters: owned guns cost their next upgrade, unowned guns cost
    /// `price[0]`.
    /// </summary>
    public int GetPriceOfGun(int gunindex)
    {
        if (SaveAndLoad.instance.availableInventory.myGun.ContainsKey(gunindex))
        {
            return gun[gunindex].GetCurrentPrice();
        }
        else
        {
            return gun[gunindex].price[0];
        }
    }
    public void ReloadGunMagazine()
    {
        // Each equipped gun refills to the clip size of its current upgrade level.
        for (int i = 0; i < playerData.gun.Count; i++)
        {
            playerData.gun[i].currentCapicity = playerData.gun[i].GetCurrentClip();
        }
    }
    public void LoadUpgrades()
    {
        // Saved gun values are upgrade levels, and item values are item counts; the keys are
        // catalogue indices.
        foreach (int gunIndex in SaveAndLoad.instance.availableInventory.myGun.Keys)
        {
            gun[gunIndex].SetUpgrade(SaveAndLoad.instance.availableInventory.myGun[gunIndex]);
        }
        foreach (int itemIndex in SaveAndLoad.instance.availableInventory.myItem.Keys)
        {
            item[itemIndex].itemNumber = SaveAndLoad.instance.availableInventory.myItem[itemIndex];
        }
       
        foreach (int characterIndex in SaveAndLoad.instance.availableCharacter.buyedCharacter.Keys)
        {
            character[characterIndex].SetUpgrade(SaveAndLoad.instance.availableCharacter.buyedCharacter[characterIndex]);
        }
    }
    /// <summary>
    /// Looks up where the catalogue gun sits in the loadout, matching by reference since `Gun` does
    /// not override `Equals`; `List.IndexOf` gives -1 when that gun is not equipped.
    /// </summary>
    internal int GetGunIndex(ObscuredInt index)
    {
        return playerData.gun.IndexOf(gun[index]);
    }
    internal int GetItemIndex(ObscuredInt index)
    {
        return playerData.item.IndexOf(item[index]);
    }
    /// <summary>
    /// Chooses the character prefab spawned by `InstantiatePlayer` and the index used by
    /// `SetCharacterFace`.
    /// </summary>
    internal void GetCharacterObject(ObscuredInt index)
    {
        playerObject = character[index].character;
        characterIndex = index;
    }
    public void DefaultItem()
    {
        // Only an empty loadout is filled; the `ItemType` values double as indices into the item
        // catalogue.
        if (playerData.item.Count == 0)
        {
            playerData.item.Add(item[(int)ItemType.Magazine]);
            playerData.item.Add(item[(int)ItemType.Health]);
            // Saved counts are seeded with one of each only when the saved inventory is completely
            // empty, so existing counts are never overwritten.
            if (SaveAndLoad.instance.availableInventory.myItem.Count == 0)
            {
                SaveAndLoad.instance.availableInventory.myItem.Add((int)ItemType.Magazine, 1);
                SaveAndLoad.instance.availableInventory.myItem.Add((int)ItemType.Health, 1);
            }
        }
      
    }
    public void DefaultGun()
    {
        if (playerData.gun.Count == 0)
        {
            // With exactly one owned gun the loadout gets `gun[0]`. Otherwise it takes the
            // highest-indexed owned gun and the next owned one below it. Example: owned {0, 3, 5}
            // with 8 guns gives `LastBuyedGun(7)`=5, then `LastBuyedGun(4)`=3, so the loadout is
            // [gun5, gun3].
            if (SaveAndLoad.instance.availableInventory.myGun.Count == 1)
            {
                playerData.gun.Add(gun[0]);
            }
            else
            {
                int GunLastIndexByed = LastBuyedGun(gun.Length - 1);
                playerData.gun.Add(gun[GunLastIndexByed]);
                playerData.gun.Add(gun[LastBuyedGun(GunLastIndexByed - 1)]);
            }
           
        }
    }
    /// <summary>
    /// Walks downward from `startIndex` one index at a time and returns the first index found among
    /// the saved guns.
    /// </summary>
    public int LastBuyedGun(ObscuredInt startIndex)
    {
        if(SaveAndLoad.instance.availableInventory.myGun.ContainsKey(startIndex))
        {
            return startIndex;
        }
        else
        {
            return LastBuyedGun(startIndex - 1);
        }
    }
    public void SetCharacterFace(Image faceImage)
    {
        // The faces array is indexed with the same index as the character catalogue, so both must
        // be in the same order.
        faceImage.sprite = charactersFaces[characterIndex];
    }
    public void SetCharacterRetry(Image faceImage)
    {
        // Unity's integer `Random.Range` excludes its upper bound, so this picks from 2 to
        // Length-2. Example: with 8 faces the result is 2..6. The same index selects the character
        // in `InstantiatePlayer`.
        characterIndexretry = UnityEngine.Random.Range(2, charactersFaces.Length - 1);
        faceImage.sprite = charactersFaces[characterIndexretry];
    }
    /// <summary>
    /// Decides whether to offer a retry character. First the roll must be 21..99, passing 79 times
    /// in 100, and fewer than 5 requests may have been made. Then levels below 4 always pass, 4–9
    /// pass 80% of the time, 10–14 pass 40%, 15–30 pass 10%, and 31 or above never. Example: level
    /// 12 gives about 0.79 × 0.40 ≈ 32%.
    /// </summary>
    public bool CheckCharacterRequest(ObscuredInt currentLevel)
    {
        if (UnityEngine.Random.Range(0, 100) > 20)
        {
            if (SaveAndLoad.instance.characterRequested < 5)
            {
                if (currentLevel < 4)
                {
                    return true;
                }
                else
                {
                    int random = UnityEngine.Random.Range(0, 100);
                    if (currentLevel > 3 && currentLevel < 10)
                    {
                        if (random < 80)
                        {
                            return true;
                        }

                        else
                        {
                            return false;
                        }
                    }
                    else if (currentLevel > 9 && currentLevel < 15)
                    {
                        if (random < 40)
                        {
                            return true;
                        }
                       
                        else
                        {
                            return false;
                        }
                    }
                    else if (currentLevel > 14 && currentLevel < 31)
                    {
                        if (random < 10)
                        {
                            return true;
                        }
                    
                        else
                        {
                            return false;
                        }
                    }
                    return false;
                }
            }
            return false;
        }
        return false;
    }
    /// <summary>
    /// Undoes the retry gun swap when leaving a match. Only if slot 0 still holds gun 9, it removes
    /// it and puts the first gun, moved to the end by the swap, back in front.
    /// </summary>
    public void CheckischaracterRetry()
    {
        if (ischaracterRetry)
        {
            if (playerData.gun[0].indexItem == 9)
            {
                playerData.gun.RemoveAt(0);
                playerData.gun.Insert(0, playerData.gun[playerData.gun.Count - 1]);
                playerData.gun.RemoveAt(playerData.gun.Count - 1);
            }
            ischaracterRetry = false;
        }
    }
    public void RequestRetryAccepted()
    {
        // Records the request through `SaveAndLoad` (whose count `CheckCharacterRequest` reads)
        // and turns on retry mode for the next spawn.
        SaveAndLoad.instance.CharacterRequestedForPlayer();
        ischaracterRetry = true;
    }
    /// <summary>
    /// Replaces any previous offer with one of eight equally likely entries (`Random.Range(0, 8)`
    /// yields 0..7). Each entry sets a count, type, sprite and catalogue index: 0 for magazine, 1
    /// for health, 3 for magnet, 4 for armor.
    /// </summary>
    public void CalculateOfferRequest()
    {
        itemofferRequest = new ItemOfferRequest();
        int GotIndex = UnityEngine.Random.Range(0, 8);
        switch (GotIndex)
        {
            case 0:
                itemofferRequest.description = " 3بسته تیر دریافت کنید";
                itemofferRequest.count = 3;
                itemofferRequest.item = ItemType.Magazine;
                itemofferRequest.sprite = item[0].shape;
                itemofferRequest.index = 0;
                break;
            case 1:
                itemofferRequest.description = " 2بسته جون دریافت کنید";
                itemofferRequest.count = 2;
                itemofferRequest.item = ItemType.Health;
                itemofferRequest.sprite = item[1].shape;
                itemofferRequest.index = 1;
                break;
            case 2:
                itemofferRequest.description = " 2بسته آهنربا دریافت کنید";
                itemofferRequest.count = 2;
                itemofferRequest.item = ItemType.Magnet;
                itemofferRequest.sprite = item[3].shape;
                itemofferRequest.index = 3;
                break;
            case 3:
                itemofferRequest.description = " 1بسته ضدگلوله دریافت کنید";
                itemofferRequest.count = 1;
                itemofferRequest.item = ItemType.Armor;
                itemofferRequest.sprite = item[4].shape;
                itemofferRequest.index = 4;
                break;
            case 4:
                itemofferRequest.description = " 2بسته ضدگلوله دریافت کنید";
                itemofferRequest.count = 2;
                itemofferRequest.item = ItemType.Armor;
                itemofferRequest.sprite = item[4].shape;
                itemofferRequest.index = 4;
                break;

            case 5:
                itemofferRequest.description = " 1بسته آهنربا دریافت کنید";
                itemofferRequest.count = 1;
                itemofferRequest.item = ItemType.Magnet;
                itemofferRequest.sprite = item[3].shape;
                itemofferRequest.index = 3;
                break;
            case 6:
                itemofferRequest.description = " 1بسته جون دریافت کنید";
                itemofferRequest.count = 1;
                itemofferRequest.item = ItemType.Health;
                itemofferRequest.sprite = item[1].shape;
                itemofferRequest.index = 1;
                break;
            case 7:
                itemofferRequest.description = " 2بسته تیر دریافت کنید";
                itemofferRequest.count = 2;
                itemofferRequest.item = ItemType.Magazine;
                itemofferRequest.sprite = item[0].shape;
                itemofferRequest.index = 0;
                break;
        }
    }
    /// <summary>
    /// Grants the offer last built by `CalculateOfferRequest`, so that must run first. The count is
    /// added to the saved inventory, creating the entry if absent.
    /// </summary>
    public void AddOfferRequest()
    {
        if (!SaveAndLoad.instance.availableInventory.myItem.ContainsKey(itemofferRequest.index))
        {
            SaveAndLoad.instance.availableInventory.myItem.Add(itemofferRequest.index, itemofferRequest.count);
        }
        else
        {
            SaveAndLoad.instance.availableInventory.myItem[itemofferRequest.index] += itemofferRequest.count;
        }
        // The popup text is chosen by item type and shows the count awarded.
        switch (itemofferRequest.item)
        {
            case ItemType.Magazine:
                UIManager.instance.TextCome((itemofferRequest.count + " بسته آیتم تیر به شما اضافه شد").faConvert(), Color.green, 10);
                break;
            case ItemType.Health:
                UIManager.instance.TextCome((itemofferRequest.count + " بسته جون تیر به شما اضافه شد").faConvert(), Color.green, 10);
                break;
            case ItemType.Magnet:
                UIManager.instance.TextCome((itemofferRequest.count + " بسته آهنربا تیر به شما اضافه شد").faConvert(), Color.green, 10);
                break;
            case ItemType.Armor:
                UIManager.instance.TextCome((itemofferRequest.count + " بسته ضدگلوله تیر به شما اضافه شد").faConvert(), Color.green, 10);
                break;
        }

        // The saved inventory is written, then the catalogue item's count is updated to match it.
        SaveAndLoad.instance.SaveAvailableInventoryData(SaveAndLoad.instance.availableInventory);
        item[itemofferRequest.index].itemNumber = SaveAndLoad.instance.availableInventory.myItem[itemofferRequest.index];
        // The loadout holds at most three items. An offered item not yet equipped is appended, or
        // replaces the third slot when three are already equipped. Example: [A, B, C] becomes [A,
        // B, offered].
        Item CharacterItem = playerData.item.Find(x => x.index == itemofferRequest.index);
        if (CharacterItem == null)
        {
            if (playerData.item.Count < 3)
            {
                playerData.item.Add(item[itemofferRequest.index]);
            }
            else 
            {
                playerData.item.RemoveAt(2);
                playerData.item.Add(item[itemofferRequest.index]); 
            }
        }
        else
        {
            CharacterItem = item[itemofferRequest.index];
        }
        // The in-game item UI is rebuilt after the loadout change, and a sound confirms the grant.
        UIManager.instance.InitializeItemForGame();
        SoundManager.instance.ItemDone();

    }
}

namespace DefendersOfShrine
{
    /// <summary>
    /// A gun's `clip`, `power` and `price` arrays are indexed by its upgrade level, so
    /// `currentIndexUpdate` must stay within each array's length.
    /// </summary>
    public class Gun
    {
        public string name;
        public Sprite shape;
        public int currentIndexUpdate;
        /// <summary>
        /// Rounds left in the current magazine; `ReloadGunMagazine` resets it to
        /// `GetCurrentClip()`.
        /// </summary>
        public int currentCapicity;
        public int[] clip = new int[4];
        public int[] power = new int[4];
        public int[] price = new int[4];
        public GunType gunType;
        public int indexItem;
        public float shootingDelay;
        public Gun(string _name, GunType _gunType, Sprite _sprite, int[] _clip, int[] _power, int[] _price, int indx, float _shootingDelay)
        {
            name = _name;
            shape = _sprite;
            // The arrays passed in replace the default four-element arrays.
            clip = _clip;
            power = _power;
            gunType = _gunType;
            price = _price;
            indexItem = indx;
            shootingDelay = _shootingDelay;
        }

        public void SetUpgrade(int count)
        {
            currentIndexUpdate = count;
        }
        public int GetCurrentClip()
        {
            return clip[currentIndexUpdate];
        }
        public int GetCurrentPower()
        {
            return power[currentIndexUpdate];
        }
        /// <summary>
        /// Returns the price of the next upgrade level, or the current level's price once the last
        /// level is reached. Example: a 4-entry array at level 1 returns `price[2]`; at level 3 it
        /// returns `price[3]`.
        /// </summary>
        public int GetCurrentPrice()
        {
            if (currentIndexUpdate + 1 >= price.Length)
            {
                return price[currentIndexUpdate];
            }
            return price[currentIndexUpdate + 1];
        }
    }

    public class Item
    {
        public ItemType itemType;
        public Sprite shape;
        public int price;
        /// <summary>
        /// How many of this item the player holds; `Buy` adds one and
        /// `LoadUpgrades`/`AddOfferRequest` overwrite it from saved data.
        /// </summary>
        public int itemNumber;
        /// <summary>
        /// Catalogue position, used as the key in the saved item dictionary and to find the item in
        /// the loadout.
        /// </summary>
        public int index;
        public Item(ItemType _itemType, Sprite _sprite, int _price,int _index,int _itemNumber)
        {
            itemType = _itemType;
            shape = _sprite;
            price = _price;
            index = _index;
            itemNumber = _itemNumber;
        }
        public void Buy()
        {
            itemNumber++;
        }
    }

    /// <summary>
    /// Like `Gun`, a character's `speed`, `healthAmount`, `price` and `power` arrays are indexed by
    /// `upgradeIndex`, which must be valid for each of them.
    /// </summary>
    public class Character
    {
        public string name;
        public GameObject character;
        public float[] speed;
        public int[] healthAmount;
        public int[] price;
        public int[] power;
        public int index;
        public int upgradeIndex;

        public Character(string name, GameObject character ,int index,int[] healthAmount, float[] speed, int[] price, int[] power)
        {
            this.name = name;
            this.speed = speed;
            this.index = index;
            this.price = price;
            this.character = character;
            this.healthAmount = healthAmount;
            this.power = power;
        }

        public void SetUpgrade(int count)
        {
            upgradeIndex = count;
        }
        /// <summary>
        /// Same next-level pricing as `Gun.GetCurrentPrice`: at the last level it returns that
        /// level's price instead of reading past the array.
        /// </summary>
        public int GetPrice()
        {
            if(upgradeIndex + 1 >= price.Length)
            {
                return price[upgradeIndex];
            }
            return price[upgradeIndex + 1];
        }
        public int GetHealth()
        {
            return healthAmount[upgradeIndex];
        }
        public float GetSpeed()
        {
            return speed[upgradeIndex];
        }
        public int GetPower()
        {
            return power[upgradeIndex];
        }
    }
}
