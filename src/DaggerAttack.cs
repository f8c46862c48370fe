/*
 * Deals dagger damage to whatever the player's dagger collider touches, but only while animator
 * layer 1 is in the PlayerDaggerHit state. The damage per hit is chosen once in Start from the
 * selected character.
 */
using UnityEngine;

public class DaggerAttack : MonoBehaviour {


	public AudioClip bottomSound;
	public int fireRate = 10;
	private Animator playerAnimationController;


	// Use this for initialization
	void Start () {


		playerAnimationController = GameController.playerClass.playerAnimationController;
		SetDaggerPower();
	}

	void SetDaggerPower()
	{
		//change weapon upgrade
		switch (CharacterManager.instance.characterIndex)
		{
			// Indices 0 and 1 give 10, rising to 100 at index 6; any other index keeps the
			// inspector value.
			case 0:
				fireRate = 10;
				break;
			case 1:
				fireRate = 10;
				break;
			case 2:
				fireRate = 20;
				break;
			case 3:
				fireRate = 40;
				break;
			case 4:
				fireRate = 60;
				break;
			case 5:
				fireRate = 80;
				break;
			case 6:
				fireRate = 100;
				break;
			
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{

		if (playerAnimationController.GetCurrentAnimatorStateInfo(1).IsName("PlayerDaggerHit") && other != null)
		{
			Debug.Log(other.name);
			if (other.CompareTag("Enemy"))
			{
				
				EnemyHealth enemyHealth = other.GetComponent<EnemyHealth>();
				if(enemyHealth == null)return;
				SoundManager.instance.RandomizeSfx(bottomSound);
				enemyHealth.DecreaseHealth(fireRate);
				enemyHealth.BottomHitEffect();
			}

			else if ((other.CompareTag("SmallObject") || other.CompareTag("BigObject") ) )
			{
				// Small and big objects take a fixed 5 damage, and none at all in the
				// protect-shrine mission.
				if (MissionEnd.instance.missionGoal != DefendersOfShrine.MISSION.PROTECTSHRINE)
				{

					SoundManager.instance.RandomizeSfx(bottomSound);
					other.GetComponent<ObjectProperty>().DecreaseHealth(5);
				}
				
			}

		}
	}
}
