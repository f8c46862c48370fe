/*
 * Makes a spawned coin drift toward the player and, on touching the player, add to CoinUI's count,
 * play its sound and vanish. In the protect-shrine mission it follows the player at any distance;
 * otherwise it follows only within CoinUI.distGravity.
 */
using Photon;
using UnityEngine;
using DefendersOfShrine;

public class CoinStuff : MonoBehaviour{

	public MISSION missionGoal;

	public AudioClip coinSound;
	public float moveTowardSpeed = .1f;
	int speedFactor = 8;


	
	private void Start()
	{
		Destroy(gameObject,10 );
		missionGoal = MissionEnd.instance.missionGoal;

	}


	private void Update()
	{
		if (!GameController.gameIsFinished)
		{
			//gravity coin
			if (missionGoal == MISSION.PROTECTSHRINE)
			{
				// This is scheduled again on every frame, so following starts about a second after
				// the coin appears.
				Invoke("MoveTowardPlayer", 1f);

			}
			else
			{
				if (Vector3.Distance(transform.position, GameController.player.transform.position) < CoinUI.distGravity)
					MoveTowardPlayer();
			}







		}
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		

		if (other.CompareTag("Player"))
		{
			//increase coin
			CoinUI.instance.IncreaseCoinCount(); //coin


		

			SoundManager.instance.PlaySingle(coinSound);
			Destroy(gameObject); //to destroy obj
		}
	}

	public void MoveTowardPlayer()
	{
		transform.position = Vector3.MoveTowards(transform.position, GameController.player.transform.position,
			Time.deltaTime * speedFactor);
	}
}
