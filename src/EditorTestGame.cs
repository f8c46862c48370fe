/*
 * Sets up a test scene: it raises disableInit, spawns the game controller, switches to General
 * mode and edit mode, and gives the player one rifle and one health item.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DefendersOfShrine;
using UnityEngine;

public class EditorTestGame : MonoBehaviour
{
    public GameObject gameController;
    public Sprite cSprite;
    public Sprite healthSprite;
    public static bool disableInit = false;

    private void Awake()
    {
        disableInit = true;

        Instantiate(gameController,transform.position,transform.rotation);
        GameController.instance.gameType = GameType.General;
        GameController.isEditMode = true;


        // Cleared before InitializeItems runs, so the health item is created with a null sprite.
        healthSprite = null;
        InitializeGuns();
        InitializeItems();
    }
    
    void InitializeGuns()
    {
        CharacterManager.instance.playerData.gun.Add(new Gun("Rifle",GunType.Rifle,cSprite,new int[4] { 50, 55, 60, 68 },
            new int[4] { 11, 12, 13, 14 },new int[4] { 40, 70, 120, 70 },1,0.1f));
    }

    void InitializeItems()
    {
        CharacterManager.instance.playerData.item.Add(new Item(ItemType.Health, healthSprite, 1500, 1,1)); //Health Item
    }
}
