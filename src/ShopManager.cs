/*
 * Runs the shop screen for guns, items and characters. Each purchase first asks
 * SaveAndLoad.CheckingTheDecreaseCoins about the price, and a result of -1 ends it with a warning.
 * Otherwise the owned-goods dictionaries are updated, saved through SaveAndLoad, pushed to
 * CharacterManager and StartSceneUIManager, and then the coin label is refreshed. Character
 * selection shows one preview model from a fixed child hierarchy under the shop panel. Gun
 * previews are drawn on whichever model was selected last, so a character must be selected before
 * ChangeModel receives a real gun index.
 */
using DefendersOfShrine;
using System.Collections;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class ShopManager : MonoBehaviour
{
    /// <summary>
    /// منیجر شاپ، مدیریت تمام اتفاقات و رخداد هایی که در شاپ رخ می دهد
    /// </summary>
    private static ShopManager m_instance;
    public Text coinText;
    public GameObject warningPanel;
    private GameObject playerModel;
    /// <summary>
    /// The gun shown on the preview model, where -1 means no gun has been chosen yet; it is
    /// reapplied each time the character changes.
    /// </summary>
    private int currentModelGunIndex = -1;
    

    public static ShopManager instance
    {
        get
        {
            return m_instance;
        }
    }

    private void Awake()
    {

        // The last ShopManager to run Awake becomes the instance, and Start uses it after that.
        m_instance = this;
    }

    private void Start()
    {
        UpdateCoins();
    }

    public void ShowCharacter(int index)
    {
        DeactiveAllCharacters();
        // Child 3, then child 0, of the shop panel holds one preview model per character, ordered
        // by character index.
        StartSceneUIManager.instance.shopPanel.transform.GetChild(3).GetChild(0).GetChild(index).gameObject.SetActive(true);
    }

    public void CharacterSelected(int index)
    {
        // Selecting has an effect only for characters already in buyedCharacter, so clicks on
        // locked characters are ignored.
        if (SaveAndLoad.instance.availableCharacter.buyedCharacter.ContainsKey(index))
        {
            GetCurrentCharacterModel(index);
        }
    }

    private void DisplaySelectedCharacter(int characterIndex)
    {
        // Each character entry holds its select Button two levels down. Every button is enabled
        // first, then only the selected one is disabled, so the current character cannot be chosen
        // again.
        Transform characterParent = StartSceneUIManager.instance.shop.characterPanel.transform.GetChild(0).GetChild(0);

        for (int i = 0; i < CharacterManager.instance.character.Length; i++)
        {
            characterParent.GetChild(i).GetChild(0).GetChild(0).GetComponent<Button>().interactable = true;
        }

        characterParent.GetChild(characterIndex).GetChild(0).GetChild(0).GetComponent<Button>().interactable = false;
    }

    public void GetCurrentCharacterModel(int characterIndex)
    {
        // playerModel must be assigned before ChangeModel runs, because the gun sprite is placed
        // on that model.
        ShowCharacter(characterIndex);
        DisplaySelectedCharacter(characterIndex);
        
        playerModel = StartSceneUIManager.instance.shopPanel.transform.GetChild(3).GetChild(0).GetChild(characterIndex).gameObject;

        ChangeModel(currentModelGunIndex);

        CharacterManager.instance.GetCharacterObject(characterIndex);

        // Data is saved only when the current character actually changes, which avoids a write on
        // repeated selection.
        if (SaveAndLoad.instance.availableCharacter.currentCharacter != characterIndex)
        {
            SaveAndLoad.instance.availableCharacter.currentCharacter = characterIndex;
            SaveAndLoad.instance.SaveAvailableCharacterData(SaveAndLoad.instance.availableCharacter);
        }

        SoundManager.instance.ItemDone();
    }

    void RifleStyle(int gunIndex)
    {
        // On a preview model, child 3 holds the rifle and child 2 holds the pistol; exactly one of
        // them is shown, and its sprite is set to the gun's shape.
        playerModel.transform.GetChild(2).gameObject.SetActive(false);
        playerModel.transform.GetChild(3).gameObject.SetActive(true);
        playerModel.transform.GetChild(3).GetChild(0).GetComponent<SpriteRenderer>().sprite = CharacterManager.instance.gun[gunIndex].shape;
    }

    void PistolStyle(int gunIndex)
    {
        playerModel.transform.GetChild(2).gameObject.SetActive(true);
        playerModel.transform.GetChild(3).gameObject.SetActive(false);
        playerModel.transform.GetChild(2).GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = CharacterManager.instance.gun[gunIndex].shape;
    }

    /// <summary>
    /// Records the gun index before checking it, so -1 clears the remembered gun. A real index
    /// picks the rifle layout for GunType.Rifle and the pistol layout for every other type.
    /// </summary>
    public void ChangeModel(int gunIndex)
    {
        currentModelGunIndex = gunIndex;
        if (currentModelGunIndex != -1)
        {

            if (CharacterManager.instance.gun[gunIndex].gunType == GunType.Rifle)
            {
                RifleStyle(gunIndex);
            }
            else
            {
                PistolStyle(gunIndex);
            }
        }
        else
        {
            return;
        }

    }
    
    public void BuyGun(int index)
    {
        /// Checking the purchase price
        int priceCheck = SaveAndLoad.instance.CheckingTheDecreaseCoins(CharacterManager.instance.GetPriceOfGun(index));
        // A result of -1 stops the purchase before any inventory change, shows the warning panel
        // and plays a click sound instead of a buy sound.
        if (priceCheck == -1)
        {
            StartCoroutine(WarningCome());
            SoundManager.instance.ButtonClick();
            return;
        }

        /// First Buy 
        if (!SaveAndLoad.instance.availableInventory.myGun.ContainsKey(index))
        {
            // A first purchase stores upgrade level 0. Later purchases of the same gun raise it to
            // 1, 2 and so on.
            SaveAndLoad.instance.availableInventory.myGun.Add(index, 0);
            SaveAndLoad.instance.SaveAvailableInventoryData(SaveAndLoad.instance.availableInventory);

            StartSceneUIManager.instance.BuyGunInventory(index);
            StartSceneUIManager.instance.ReleaseGuns();
            UpdateCoins();
            Analytics.CustomEvent("gun-purchase", new System.Collections.Generic.Dictionary<string, object>
            {

                {CharacterManager.instance.gun[index].name , "bought" },

            });
            SoundManager.instance.GunBuyed();
            return;
        }

        /// Buy Upgrade and set up 
        SaveAndLoad.instance.availableInventory.myGun[index]++;
        // The new level is applied to the gun data and the detail UI is refreshed before the
        // inventory is saved.
        CharacterManager.instance.gun[index].SetUpgrade(SaveAndLoad.instance.availableInventory.myGun[index]);
        StartSceneUIManager.instance.UpdateGunDetails(index);
        SaveAndLoad.instance.SaveAvailableInventoryData(SaveAndLoad.instance.availableInventory);
        StartSceneUIManager.instance.BuyGunInventory(index);
        Analytics.CustomEvent("gun-purchase", new System.Collections.Generic.Dictionary<string, object>
            {

                {CharacterManager.instance.gun[index].name , "Update" },

            });
        UpdateCoins();
        SoundManager.instance.GunBuyed();
    }

    /// <summary>
    /// Shows the warning panel for three seconds. If two of these coroutines overlap, the first to
    /// finish hides the panel.
    /// </summary>
    public IEnumerator WarningCome()
    {
        warningPanel.SetActive(true);
        yield return new WaitForSeconds(3);
        warningPanel.SetActive(false);
    }

    public void UpdateCoins()
    {
        coinText.text = SaveAndLoad.instance.coinsCount.ToString();
    }

    public void BuyItem(int index)
    { 
        // Items have no level requirement, so only the price is checked.
        int priceCheck = SaveAndLoad.instance.CheckingTheDecreaseCoins(CharacterManager.instance.item[index].price);
        if (priceCheck == -1)
        {
            StartCoroutine(WarningCome());
            SoundManager.instance.ButtonClick();
            return;
        }

        if (!SaveAndLoad.instance.availableInventory.myItem.ContainsKey(index))
        {
            // Item counts start at 1 on the first purchase, and each repeat adds 1; two purchases
            // leave a count of 2.
            SaveAndLoad.instance.availableInventory.myItem.Add(index, 1);

            SoundManager.instance.ItemDone();
        }
        else
        {
            SaveAndLoad.instance.availableInventory.myItem[index]++;
        }
        SaveAndLoad.instance.SaveAvailableInventoryData(SaveAndLoad.instance.availableInventory);
        // The saved count is copied to the item data so the game and the label read the same
        // number.
        CharacterManager.instance.item[index].itemNumber = SaveAndLoad.instance.availableInventory.myItem[index];

        StartSceneUIManager.instance.SetItemNumberText(index);
        UpdateCoins();
        Analytics.CustomEvent("item-purchase", new System.Collections.Generic.Dictionary<string, object>
            {

                {CharacterManager.instance.item[index].itemType.ToString() , "Update" },

            });
        SoundManager.instance.ItemDone();

    }

    public void BuyCharacter(int characterIndex)
    {
        // The level check runs before the coin check, so a character locked by level never reaches
        // CheckingTheDecreaseCoins. For example, index 3 needs level 5, so a player at level 4
        // only sees the level warning.
        int levelCheck = CharacterLevelChecker(characterIndex);
        if ((int)SaveAndLoad.instance.playerXPLevel < levelCheck)
        {
            StartCoroutine(StartSceneUIManager.instance.WarningCome(" باید به سطح " + levelCheck + " برسید  "));
            SoundManager.instance.ButtonClick();
            return;
        }

        int priceCheck = SaveAndLoad.instance.CheckingTheDecreaseCoins(CharacterManager.instance.GetPriceOfCharacter(characterIndex));
        if (priceCheck == -1)
        {
            StartCoroutine(WarningCome());
            SoundManager.instance.ButtonClick();
            return;
        }

        if (!SaveAndLoad.instance.availableCharacter.buyedCharacter.ContainsKey(characterIndex))
        {
            SaveAndLoad.instance.availableCharacter.buyedCharacter.Add(characterIndex, 0);
            // A newly bought character also becomes the current character in the same save.
            SaveAndLoad.instance.availableCharacter.currentCharacter = characterIndex;
            SaveAndLoad.instance.SaveAvailableCharacterData(SaveAndLoad.instance.availableCharacter);

            StartSceneUIManager.instance.ReleaseCharacters();
            UpdateCoins();
            Analytics.CustomEvent("character-purchase", new System.Collections.Generic.Dictionary<string, object>
            {

                {CharacterManager.instance.character[characterIndex].name , "bought" },

            });
            SoundManager.instance.ItemDone();
            return;
        }

        // Buying an owned character raises its upgrade level by one and applies it through
        // SetUpgrade.
        SaveAndLoad.instance.availableCharacter.buyedCharacter[characterIndex]++;
        CharacterManager.instance.character[characterIndex].SetUpgrade(SaveAndLoad.instance.availableCharacter.buyedCharacter[characterIndex]);

        StartSceneUIManager.instance.UpdateCharacterDetails(characterIndex);

        SaveAndLoad.instance.SaveAvailableCharacterData(SaveAndLoad.instance.availableCharacter);

        Analytics.CustomEvent("character-purchase", new System.Collections.Generic.Dictionary<string, object>
            {

                {CharacterManager.instance.character[characterIndex].name , "Update" },

            });

        UpdateCoins();
        SoundManager.instance.GunBuyed();
    }

    public void DeactiveAllCharacters()
    {

        // Hides every preview model under the same parent that ShowCharacter uses, looping over
        // CharacterManager's character count.
        Transform characterParent = StartSceneUIManager.instance.shopPanel.transform.GetChild(3).GetChild(0);
        for (int i = 0; i < CharacterManager.instance.character.Length; i++)
        {
            characterParent.GetChild(i).gameObject.SetActive(false);
        }
    }

    public void GetItemPrize(int itemIndex, int count)
    {
        // Adds count units one at a time. With count 3 and no earlier entry, the count goes 1, 2,
        // 3, and the first-time sound plays only once.
        for (int i = 0; i < count; i++)
        {
            if (!SaveAndLoad.instance.availableInventory.myItem.ContainsKey(itemIndex))
            {
                SaveAndLoad.instance.availableInventory.myItem.Add(itemIndex, 1);
                SoundManager.instance.ItemDone();
            }
            else
            {
                SaveAndLoad.instance.availableInventory.myItem[itemIndex]++;
            }
        }

        SaveAndLoad.instance.SaveAvailableInventoryData(SaveAndLoad.instance.availableInventory);
        // One save and one sync after the loop cover all units, whatever the count.
        CharacterManager.instance.item[itemIndex].itemNumber = SaveAndLoad.instance.availableInventory.myItem[itemIndex];

        SoundManager.instance.ItemDone();
    }

    public void GetCharacterPrize(int characterIndex)
    {
        // A prize unlock skips the price and level checks, leaves the current character unchanged
        // and does nothing if the character is already owned.
        if (!SaveAndLoad.instance.availableCharacter.buyedCharacter.ContainsKey(characterIndex))
        {
            SaveAndLoad.instance.availableCharacter.buyedCharacter.Add(characterIndex, 0);
            SaveAndLoad.instance.SaveAvailableCharacterData(SaveAndLoad.instance.availableCharacter);
        }

    }

    public void PurchasedRequest(int index)
    {
        PSBG.instance.PProduct(index);
    }

    public void ShowAdd()
    {
        AdvertisementVideo.instance.ShowAdd(true);
    }

    public int CharacterLevelChecker(int index)
    {
        // Maps a character index to its required player level; indices 0 and 1 need level 1, and
        // any index outside 0 to 6 returns -1.
        switch (index)
        {
            case 0:
                return 1;
            case 1:
                return 1;
            case 2:
                return 2;
            case 3:
                return 5;
            case 4:
                return 3;
            case 5:
                return 7;
            case 6:
                return 12;
            default:
                return -1; /// Error return index
        }
    }


}
