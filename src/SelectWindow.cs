/*
 * Backs one selection slot that holds either a gun or an item. Clicking the slot records it in the
 * static StartSceneUIManager.selectWindow and opens the matching panel, while the Get and Delete
 * methods fill or clear the slot. The chosen entry's sprite goes on child 1 and, for items, its
 * count goes on the text under child 2. A cleared slot shows StartSceneUIManager.instance.uIMask.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DefendersOfShrine;
using CodeStage.AntiCheat.ObscuredTypes;

public class SelectWindow : MonoBehaviour , IPointerClickHandler{

	public WindowType windowType;

	private Gun selectedGun;
	private Item selectedItem;

	public Gun SelectedGun{

		get{
		
			return selectedGun;

		}

		set{
		
			selectedGun = value;

		}

	}

	public Item SelectedItem{

		get{

			return selectedItem;

		}
		set{

			selectedItem = value;

		}

	}

	/// <summary>
	/// The index passed in is first mapped through CharacterManager.GetGunIndex, and only the
	/// result picks from playerData.gun.
	/// </summary>
	public void GetGun (int index){

		int i = CharacterManager.instance.GetGunIndex (index);
		Image gunImage;

		gunImage = transform.GetChild (1).GetComponent<Image> ();
	
		selectedGun = CharacterManager.instance.playerData.gun [i];
		gunImage.sprite = selectedGun.shape;
		gunImage.SetNativeSize ();

	}

	public void DeleteGun (){

		selectedGun = null;
		transform.GetChild (1).GetComponent<Image> ().sprite = StartSceneUIManager.instance.uIMask;

	}

	/// <summary>
	/// Throws NullReferenceException when no gun is selected, and GetItemIndex does the same when
	/// no item is selected.
	/// </summary>
	public int GetGunIndex (){
		
		return selectedGun.indexItem;
	}

	public void GetItem (int index){

	
		int i = CharacterManager.instance.GetItemIndex (index);

		selectedItem = CharacterManager.instance.playerData.item [i];
		transform.GetChild (1).GetComponent<Image> ().sprite = CharacterManager.instance.playerData.item [i].shape;
		transform.GetChild (2).GetChild (0).GetComponent<Text> ().text = CharacterManager.instance.playerData.item [i].itemNumber + "";
	}

	public void DeleteItem (){

		selectedItem = null;
		transform.GetChild (1).GetComponent<Image> ().sprite = StartSceneUIManager.instance.uIMask;
		transform.GetChild (2).GetChild (0).GetComponent<Text> ().text = string.Empty;
	}

	public int GetItemIndex (){

		return selectedItem.index;
	}
	

	public void OnPointerClick (PointerEventData eventData){

		// The field is static and shared by every slot, so it always holds the slot clicked most
		// recently.
		StartSceneUIManager.selectWindow = this;

		switch (windowType) {
		case WindowType.Gun:
			StartSceneUIManager.instance.WeaponPanelCome ();
			StartSceneUIManager.instance.HideSelectedGuns ();
			StartSceneUIManager.instance.ReleaseGuns ();
			break;
		case WindowType.Item:
			StartSceneUIManager.instance.ItemPanelCome ();
			StartSceneUIManager.instance.HideSelectedItems ();
			break;
		}
	}

	public enum  WindowType{

		Item , 
		Gun

	}




}
