using System;
using System.Collections.Generic;
using UnityEngine;

namespace DefendersOfShrine
{
    public enum MISSION
    {
        KILLENEMIES,
        SURVIVE,
        REACHTARGET,
        PROTECTCIVILIAN,
        PROTECTSHRINE,
        KILLBOSS
    }

    public enum GameType
    {
        General,
        Network
    }

    /// <summary>
    /// Values follow the item table in GameEditor.InitializeItems; they are used as indices into it.
    /// </summary>
    public enum ItemType
    {
        Magazine = 0,
        Health = 1,
        FullMagazine = 2,
        Magnet = 3,
        Armor = 4,
        Grenade = 5
    }

    public enum GunType
    {
        Pistole,
        Rifle,
        Uzi
    }

    public enum MarketType
    {
        bazaar,
        myket,
        ario,
        iranapps
    }

    public enum ObjectType
    {
        NORMAL,
        BOSSLAIR
    }

    public enum INPUTTYPE
    {
        JOYSTICK,
        KEYBOARD
    }

    public class GameData
    {
        public List<Gun> gun;
        public List<Item> item;
    }

    public class ItemOfferRequest
    {
        public string description;
        public int count;
        public ItemType item;
        public Sprite sprite;
        public int index;
    }

    /// <summary>
    /// Saved layout of owned characters: character index to upgrade level.
    /// </summary>
    public class AvailableCharacter
    {
        public Dictionary<int, int> buyedCharacter;
        public int currentCharacter;
    }

    /// <summary>
    /// Older saved layout of owned characters: a plain list of indices. SaveAndLoad converts it.
    /// </summary>
    public class AvailableCharacterData
    {
        public List<int> buyedCharacter;
        public int currentCharacter;
    }

    /// <summary>
    /// Saved inventory: gun index to upgrade level, item index to count.
    /// </summary>
    public class AvailableInventory
    {
        public Dictionary<int, int> myGun;
        public Dictionary<int, int> myItem;
    }

    public class RegistrationData
    {
        public string username;
        public string email;
        public string password;
    }

    public class Tutorial
    {
        public Dictionary<string, bool> tutorial;
    }

    public class VideoCount
    {
        public int count;
        public DateTime time;
    }

    [Serializable]
    public class Boundary
    {
        public Transform x1, x2, y1, y2;
    }

    [Serializable]
    public class InventoryPanel
    {
        public GameObject weaponPanel;
        public GameObject itemPanel;
    }

    [Serializable]
    public class ShopPanel
    {
        public GameObject weaponPanel;
        public GameObject itemPanel;
        public GameObject characterPanel;
    }

    [Serializable]
    public class ReadyPanel
    {
        public Transform weaponPanel;
        public Transform itemPanel;
    }

    /// <summary>
    /// A discounted pack from the title data; indexPack is the pack's place in the buy panel.
    /// </summary>
    public class Offers
    {
        public int indexPack;
        public string finalprice;
        public int percentage;
    }
}
