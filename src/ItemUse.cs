/*
 * A pickup that applies its item effect when the player touches it, plays its sound and destroys
 * itself.
 */
using DG.Tweening;
using DefendersOfShrine;
using UnityEngine;

public class ItemUse : MonoBehaviour
{



	public ItemType itemType;

	public AudioClip itemSound;

	// Use this for initialization
	void Start ()
	{
		// Copies y into z so that depth follows vertical position.
		transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.y);
	}


	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.CompareTag("Player"))
		{
			// Item types without a case here, such as Grenade, only play the sound and are
			// destroyed.
			switch (itemType)
			{

				case ItemType.Magazine:
					GameController.playerClass.RequestMagzineCharge(2);
					break;
				case ItemType.Health:
					GameController.playerClass.RequestHealthCharge();
					break;
				case ItemType.FullMagazine:
					GameController.playerClass.RequestMagzineCharge(1);
					break;
				case ItemType.Magnet:
					UIManager.instance.StartCoroutine(UIManager.instance.MagnetUse());
					break;
				case ItemType.Armor:
					UIManager.instance.StartCoroutine(UIManager.instance.ArmorUse());
					break;



			}


			SoundManager.instance.PlaySingle(itemSound);
			Destroy(gameObject);
		}
	}
}
