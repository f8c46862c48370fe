/*
 * Tracks the player's hit points, applies damage and healing, and drives the HUD or a remote
 * player's floating bar. Start loads health, max health and speed from the chosen character
 * through SetPlayerParams. In network play only the owner subtracts damage and broadcasts the new
 * ratio through SetNetworkHealth. When health hits zero, DestroyPlayer opens the save-me flow.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DefendersOfShrine;
using DG.Tweening;

public class PlayerHealth : MonoBehaviour
{
	public int healthAmount=100;
	public int maxHealth=100;
	public Transform networkHealtbar;
	
	private PhotonView photonView;
	private GameType gameType;
	Tweener tw;
	private void Awake()
	{
		photonView=GetComponent<PhotonView>();
	}
	void Start()
	{
		// SetPlayerParams overwrites the 100 defaults before the HUD text is written.
		SetPlayerParams();
		gameType=GameController.instance.gameType;

		UIManager.instance.healthAmountText.text=healthAmount.ToString();
	}

	public void DecreaseHealthAmount(int count)
	{
		// Damage is ignored once the game is finished, while paused, or while invulnerable.
		if(!GameController.gameIsFinished&&!GameController.gamePause&&!GameController.invulnerable)
		{
			if (gameType ==GameType.Network)
			{
				if (photonView.isMine)
				{
					healthAmount-=count;
					photonView.RPC("SetNetworkHealth",PhotonTargets.All,healthAmount,maxHealth);
					UIManager.instance.SetPlayerHealth(healthAmount,maxHealth);
					GameController.playerClass.PlayerHitAnim();
					DecreaseFeature();
					// Health may go negative here; DestroyPlayer then sets it to 0.
					if (healthAmount<=0)
					{
						DestroyPlayer();
					}
				}
			}
			else
			{
				healthAmount-=count;
				UIManager.instance.SetPlayerHealth(healthAmount,maxHealth);
				GameController.playerClass.PlayerHitAnim();
				DecreaseFeature();
				if (healthAmount<=0)
				{
					DestroyPlayer();
				}
			}
		}
	}
	private void DestroyPlayer()
	{
		healthAmount=0;
		UIManager.instance.SetPlayerHealth(healthAmount,maxHealth);
		if (gameType==GameType.Network)
		{
			if (photonView.isMine)
			{
				UIManager.instance.SavemeNetwork();
			}
		}
		else
		{
			// Offline death freezes time and pauses the game before the save panel opens.
			Time.timeScale=0;
			GameController.gamePause=true;
			UIManager.instance.SavePanel_Come();
		}
	}
	public void EnableNetworkHealth()
	{
		networkHealtbar.gameObject.SetActive(true);
		networkHealtbar.GetChild(2).GetComponent<TextMesh>().text=PhotonNetwork.playerName;
	}
	[PunRPC]
	public void SetNetworkHealth(int count,int maxHealth)
	{
		// Scales the bar's child 0 by the health ratio, e.g. 50 of 100 gives 0.5. The maxHealth
		// parameter shadows the field.
		networkHealtbar.GetChild(0).transform.localScale=new Vector3((float)count/maxHealth,1,1);
	}
	/// <summary>
	/// Takes an absolute value, not an amount to add, and updates the local HUD or the remote
	/// copy's bar.
	/// </summary>
	public void HealthItemCharge(int holder)
	{
		healthAmount=holder;
		if(gameType==GameType.General)
		{
			UIManager.instance.SetPlayerHealth(healthAmount,maxHealth);
		}
		else if (gameType==GameType.Network&&photonView.isMine)
		{
			UIManager.instance.SetPlayerHealth(healthAmount,maxHealth);
		}
		else if(gameType==GameType.Network&&!photonView.isMine)
		{
			SetNetworkHealth(healthAmount,maxHealth);
		}
	}
	public void SetPlayerParams()
	{
		// A retry with a valid character index uses that character. Otherwise the saved current
		// character is used. Max health starts equal to that character's health.
		if (CharacterManager.instance.ischaracterRetry&&CharacterManager.instance.characterIndexretry!=-1)
		{
			int characterIndex=(int)CharacterManager.instance.characterIndexretry;
			healthAmount=CharacterManager.instance.character[characterIndex].GetHealth();
			PlayerInput.speed=CharacterManager.instance.character[characterIndex].GetSpeed();
			maxHealth=healthAmount;
		}
		else
		{
			int characterIndex=SaveAndLoad.instance.availableCharacter.currentCharacter;
			healthAmount=CharacterManager.instance.character[characterIndex].GetHealth();
			PlayerInput.speed=CharacterManager.instance.character[characterIndex].GetSpeed();
			maxHealth=healthAmount;
		}
	}
	public void DecreaseFeature()
	{
		UIManager.instance.healthSlider.transform.parent.DOShakePosition(0.3f,1,10);
		ParticleManager.instance.PlayHitParticle(transform.position);
	}
}
