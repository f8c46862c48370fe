/*
 * Drives one player character: gun state, hitscan shooting, animations, pickups, a grenade blast,
 * and keeping the character inside the play area. In network games the owning client turns its
 * input into Photon RPCs sent to all clients, so every copy of this player runs the same handler;
 * offline the handlers are called directly. Equipping goes UpdateGunType, then CheckGunType, then
 * a style and an equip method, which set gunParticle and gunLine for Shoot to use. Firing goes
 * through RifleStartShot for automatic guns or PistolStartAnim for the others. Shoot spends from
 * currentCapacity, which the fire paths, pickups and gun switching all share.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DefendersOfShrine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class Player : MonoBehaviour
{
	/// <summary>
	/// Rounds left in the equipped gun. UpdateGunType and SetMagzineItem set it, Shoot lowers it,
	/// and ChangeGun writes it back into the gun data.
	/// </summary>
	public int currentCapacity;
	public static int magazineCapacity;

	public Transform BulletExplod;

	[HideInInspector] public Animator playerAnimationController;
	[HideInInspector] public int characterManagerGunIndex;

	public ParticleSystem rifleParticle;
	public ParticleSystem pistolParticle;

	/// <summary>
	/// Maximum shot distance in world units, used both as the raycast length and as the tracer
	/// length on a miss.
	/// </summary>
	float gunRange = 20f;
	public RaycastHit2D shootHit;

	Sprite gunShape;
	/// <summary>
	/// gunParticle and gunLine are only assigned by RifleEquip or PistolEquip, so a gun must be
	/// equipped before Shoot runs.
	/// </summary>
	SpriteRenderer gunParticle;
	LineRenderer gunLine;
	PlayerHealth playerHealth;

	int gunPower;
	/// <summary>
	/// Interval between automatic shots in RifleStartShot. UpdateGunType replaces this default with
	/// the equipped gun's value.
	/// </summary>
	float shootingDelay = 0.05f;
	/// <summary>
	/// How long the muzzle flash sprite and tracer line stay visible after each shot.
	/// </summary>
	float shootDelay = 0.01f;

	public AudioClip coltSound;
	public AudioClip rifleSound;

	//REFERENCES
	float xPos1;
	/// <summary>
	/// Play-area bounds copied in Start from the UI boundary markers and used by MoveBoundary.
	/// </summary>
	float xPos2;
	float yPos1;
	float yPos2;

	internal PhotonView photonView;
	private GameType gameType;

	/// <summary>
	/// True while an automatic gun keeps firing. StopShot or an empty magazine clears it, which
	/// ends the RifleStartShot loop.
	/// </summary>
	bool shooting;
	GunType gunType;
	/// <summary>
	/// Marks the dagger visuals as active, so PlayerAttackAnim switches to them only once.
	/// CheckGunType clears it.
	/// </summary>
	bool daggerStyle;

	static Dictionary<string, int> hh;
	/// <summary>
	/// gameType is filled here by SetPlayerReferences, so it is ready when Start calls
	/// InitializingGun.
	/// </summary>
	private void Awake()
	{
		photonView = GetComponent<PhotonView>();

		playerAnimationController = this.GetComponent<Animator>();
		playerHealth = this.GetComponent<PlayerHealth>();
		SetPlayerReferences();
	}
	void Start()
	{
		// When the editor test flag disables init, no gun is equipped and the magazine UI is not
		// set.
		if (!EditorTestGame.disableInit)
		{
			InitializingGun();
		}
		xPos1 = UIManager.instance.boundary.x1.position.x;
		xPos2 = UIManager.instance.boundary.x2.position.x;
		yPos1 = UIManager.instance.boundary.y1.position.y;
		yPos2 = UIManager.instance.boundary.y2.position.y;
	}
	private void FixedUpdate()
	{
		// Clamping runs every physics step while the game is neither finished nor paused.
		if (!GameController.gameIsFinished && !GameController.gamePause)
		{
			MoveBoundary(this.transform);
		}
	}
	private void InitializingGun()
	{
		// In network play only the owner reloads and reads its own gun data. It then broadcasts
		// UpdateGunType so every client's copy equips the same gun with the same clip and power.
		if (gameType == GameType.Network)
		{
			if (photonView.isMine)
			{
				CharacterManager.instance.ReloadGunMagazine();

				Gun playerGun = CharacterManager.instance.playerData.gun[characterManagerGunIndex];

				photonView.RPC("UpdateGunType", PhotonTargets.All, playerGun.GetCurrentClip(), playerGun.GetCurrentPower(), playerGun.indexItem);
				UIManager.instance.CheckMagazineText(GameController.playerClass.characterManagerGunIndex);
			}
		}
		else
		{
			CharacterManager.instance.ReloadGunMagazine();

			Gun playerGun = CharacterManager.instance.playerData.gun[characterManagerGunIndex];

			UpdateGunType(playerGun.GetCurrentClip(), playerGun.GetCurrentPower(), playerGun.indexItem);
			UIManager.instance.CheckMagazineText(GameController.playerClass.characterManagerGunIndex);
		}
	}
	/// <summary>
	/// The owning or offline instance registers itself as GameController.player and playerClass. A
	/// remote copy only becomes networkPlayer and shows its floating health bar.
	/// </summary>
	private void SetPlayerReferences()
	{
		gameType = GameController.instance.gameType;
		if (gameType == GameType.Network)
		{
			Debug.Log("PlayerNetworkType");
			if (photonView.isMine)
			{
				Debug.Log("PlayerNetworkType isMine");
				GameController.player = this.transform;
				GameController.playerClass = this.GetComponent<Player>();

				GameController.networkPlayer = gameObject.transform;
				UIManager.instance.CheckGameIsFinished();
				// Only the master client's own player is moved 2 units left and 1 down from where
				// it spawned.
				if (PhotonNetwork.isMasterClient)
				{
					Debug.Log("gfdh");
					GameController.networkPlayer.position = new Vector3(GameController.networkPlayer.position.x - 2, GameController.networkPlayer.position.y - 1, GameController.networkPlayer.position.z);
				}
			}
			else
			{
				Debug.Log("PlayerNetworkType NotisMine");
				GameController.networkPlayer = null;
				GameController.networkPlayer = gameObject.transform;

				playerHealth.EnableNetworkHealth();
				UIManager.instance.CheckGameIsFinished();
			}

		}
		else
		{
			Debug.Log("PlayerUsual");

			GameController.player = this.transform;
			GameController.playerClass = this.GetComponent<Player>();
			GameController.gameIsFinished = false;
		}
	}

	/// <summary>
	/// Spends one round and fires an instant ray. Trace: at 1 round it drops to 0 and the shot
	/// fires; at 0 it drops to -1, is reset to 0, no ray is cast and the magazine icon punches
	/// instead.
	/// </summary>
	public IEnumerator Shoot()
	{
		currentCapacity -= 1;
		if (currentCapacity < 0)
		{
			Debug.Log("*** Current Capacity ");
			currentCapacity = 0;

			UIManager.instance.PunchScaleItems(ItemType.Magazine);
		}
		else
		{
			gunParticle.enabled = true;
			gunLine.positionCount = 2;
			gunLine.SetPosition(0, gunParticle.transform.position);
			// The ray starts at BulletExplod and points along transform.right, flipped by the sign
			// of localScale.x, so it follows the way the character faces. Only the Shootable layer
			// is hit.
			shootHit = Physics2D.Raycast((Vector2)BulletExplod.position, (Vector2)transform.right * Mathf.Sign(transform.localScale.x), gunRange, LayerMask.GetMask("Shootable"));
			if (shootHit.collider != null)
			{
				// The tracer ends at the hit's x but keeps the muzzle's y, so the line stays
				// horizontal.
				gunLine.SetPosition(1, new Vector3(shootHit.point.x, gunParticle.transform.position.y, 0));
				// A collider with any other tag still stops the tracer but takes no damage.
				switch (shootHit.collider.tag)
				{
					case "Enemy":
						{
							shootHit.transform.GetComponent<EnemyHealth>().DecreaseHealth(gunPower);
							shootHit.transform.GetComponent<EnemyHealth>().PlayParticle();
							break;
						}
					case "SmallObject":
						{
							shootHit.collider.GetComponent<ObjectProperty>().DecreaseHealth(gunPower);
							break;
						}
					case "BigObject":
						{
							shootHit.collider.GetComponent<ObjectProperty>().DecreaseHealth(gunPower);
							break;
						}
				}
			}
			else
			{
				gunLine.SetPosition(1, gunParticle.transform.position + Mathf.Sign(transform.localScale.x) * transform.right * gunRange);
			}
			// In network play only the owner's HUD counter changes.
			if (gameType == GameType.Network)
			{
				if (photonView.isMine)
				{
					UIManager.instance.DecreaseMagazineCounter(currentCapacity);
				}
			}
			else
			{
				UIManager.instance.DecreaseMagazineCounter(currentCapacity);
			}
			// The flash and tracer are hidden again after shootDelay.
			yield return new WaitForSeconds(shootDelay);
			gunParticle.enabled = false;
			gunLine.positionCount = 0;
		}
	}

	private void MoveBoundary(Transform objectTrans)
	{
		// Each axis is clamped separately to the stored bounds.
		objectTrans.position = new Vector3(Mathf.Clamp(objectTrans.position.x, xPos1, xPos2), Mathf.Clamp(objectTrans.position.y, yPos1, yPos2), objectTrans.position.z); //Clamps the Position
		// z is set to y, so depth follows vertical position.
		objectTrans.position = new Vector3(objectTrans.position.x, objectTrans.position.y, objectTrans.position.y);
	}

	public void ShotPlayer()
	{
		StartCoroutine(Shoot());
	}
	/// <summary>
	/// Automatic guns start the repeating fire loop. Every other type only starts the pistol
	/// animation. In network play both go out as RPCs from the owner.
	/// </summary>
	public void ShotPointerDown()
	{
		if (gunType == GunType.Rifle || gunType == GunType.Uzi)
		{
			Debug.Log("ShotPointerDown");
			if (gameType == GameType.Network)
			{
				if (photonView.isMine)
				{
					photonView.RPC("RifleStartShot", PhotonTargets.All);
				}

			}
			else
			{
				StartCoroutine(RifleStartShot());
			}

		}
		else
		{
			if (gameType == GameType.Network)
			{
				if (photonView.isMine)
				{
					photonView.RPC("PistolStartAnim", PhotonTargets.All);
				}

			}
			else
			{

				PistolStartAnim();
			}
		}
	}
	[PunRPC]
	public void PistolStartAnim()
	{
		// Nothing plays when the magazine is empty. The animation is not restarted if layer 1 is
		// already in it.
		if (currentCapacity > 0)
		{
			CheckGunType();

			if (!playerAnimationController.GetCurrentAnimatorStateInfo(1).IsName("PlayerPistolAnimation"))
			{
				playerAnimationController.Play("PlayerPistolAnimation");
			}
		}
	}
	/// <summary>
	/// Only automatic guns react to release; pistol fire needs no stop.
	/// </summary>
	public void ShotPointerUp()
	{
		if (gunType == GunType.Rifle || gunType == GunType.Uzi)
		{
			if (gameType == GameType.Network)
			{
				if (photonView.isMine)
				{
					photonView.RPC("StopShot", PhotonTargets.All);
				}
			}
			else
			{
				StopShot();
			}
		}
	}
	/// <summary>
	/// Fires one round every shootingDelay while shooting stays true. The first round comes after
	/// one delay, not at once. The angry face is shown only if rounds remain.
	/// </summary>
	[PunRPC]
	private IEnumerator RifleStartShot()
	{
		if (currentCapacity > 0)
		{
			AttackFace();
		}
		CheckGunType();
		shooting = true;
		while (shooting)
		{
			yield return new WaitForSeconds(shootingDelay);
			if (currentCapacity > 0)
			{
				if (gunType == GunType.Uzi)
				{
					playerAnimationController.Play("PlayerPistolAnimation");
				}
				else
				{
					playerAnimationController.Play("PlayerRifleShoot");
				}
				SoundManager.instance.RandomizeSfx(rifleSound);
				StartCoroutine(Shoot());
				PlayParticle();
			}
			else
			{
				shooting = false;
				UIManager.instance.PunchScaleItems(ItemType.Magazine);
			}
		}
	}
	[PunRPC]
	private void PistolStartShot()
	{
		// StartCoroutine runs Shoot up to its first yield right away, so currentCapacity is
		// already lowered when it is checked below.
		StartCoroutine("Shoot");
		PlayParticle();
		// Only GunType.Pistole plays coltSound here.
		if (gunType == GunType.Pistole)
		{
			SoundManager.instance.RandomizeSfx(coltSound);
		}
		if (currentCapacity <= 0)
		{
			UIManager.instance.PunchScaleItems(ItemType.Magazine);
		}
	}
	/// <summary>
	/// Ends the automatic fire loop, stops the rifle sound and particle, and restores the calm
	/// face.
	/// </summary>
	[PunRPC]
	private void StopShot()
	{
		shooting = false;
		StartCoroutine(SoundManager.instance.StopShoting());
		rifleParticle.Stop();
		CalmFace();
	}
	[PunRPC]
	public void SetMagzineItem(int count)
	{
		// Sets the count outright rather than adding, and refreshes the HUD counter.
		currentCapacity = count;
		UIManager.instance.DecreaseMagazineCounter(currentCapacity);
	}
	/// <summary>
	/// Routes a new magazine count so that in network play every copy of this player receives it
	/// from the owner.
	/// </summary>
	public void CheckMagzineItem(int count)
	{
		if (gameType == GameType.Network)
		{
			if (photonView.isMine)
			{
				photonView.RPC("SetMagzineItem", PhotonTargets.All, count);
			}
		}
		else
		{
			SetMagzineItem(count);
		}
	}
	public void RifleEquip()
	{
		// Muzzle flash sprite and tracer come from fixed child paths: under child 3 for rifles,
		// under child 2 for pistol-style guns in PistolEquip.
		gunParticle = transform.GetChild(3).GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();

		gunLine = transform.GetChild(3).GetChild(0).GetChild(0).GetComponent<LineRenderer>();
	}
	public void PistolEquip()
	{
		gunParticle = transform.GetChild(2).GetChild(1).GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();

		gunLine = transform.GetChild(2).GetChild(1).GetChild(0).GetChild(0).GetComponent<LineRenderer>();
	}
	[PunRPC]
	public void UpdateGunType(int _currentCapacity, int _powerGun, int _gunIndexItem)
	{
		// An index outside CharacterManager's gun list leaves every field unchanged.
		if (_gunIndexItem < 0 || _gunIndexItem >= CharacterManager.instance.gun.Count())
		{
			return;
		}
		gunPower = _powerGun;
		currentCapacity = _currentCapacity;
		gunType = CharacterManager.instance.gun[_gunIndexItem].gunType;
		gunShape = CharacterManager.instance.gun[_gunIndexItem].shape;
		shootingDelay = CharacterManager.instance.gun[_gunIndexItem].shootingDelay;
		CheckGunType();
		SetAudio(CharacterManager.instance.gun[_gunIndexItem].name);

	}
	private void SetAudio(string gunName)
	{
		// Maps gun names to shot clips. Pistol names set coltSound and the rest set rifleSound. An
		// unlisted name keeps the previous clip.
		switch (gunName)
		{
			case "NormalColt":
				{
					coltSound = SoundManager.instance.shot2;
					break;
				}
			case "Rifle":
				{
					rifleSound = SoundManager.instance.mshot4;
					break;
				}
			case "NormalM4":
				{
					rifleSound = SoundManager.instance.mshot3;
					break;
				}
			case "UltraPistol":
				{
					coltSound = SoundManager.instance.shot1;
					break;
				}
			case "UltraM4":
				{
					rifleSound = SoundManager.instance.mshot2;
					break;
				}
			case "GoldPistol":
				{
					coltSound = SoundManager.instance.shot3;
					break;
				}
			case "GoldM4":
				{
					rifleSound = SoundManager.instance.mshot3;
					break;
				}
			case "Uzi":
				{
					rifleSound = SoundManager.instance.mshot1;
					break;
				}
			case "SuperRifle":
				{
					rifleSound = SoundManager.instance.mshot2;
					break;
				}
			case "J3":
				{
					rifleSound = SoundManager.instance.mshot4;
					break;
				}
			case "Ragbar":
				{
					rifleSound = SoundManager.instance.mshot1;
					break;
				}
			case "Troll":
				{
					rifleSound = SoundManager.instance.mshot2;
					break;
				}
			case "Mugnom":
				{
					coltSound = SoundManager.instance.shot2;
					break;
				}
		}
	}
	public void CheckGunType()
	{
		// Any type other than Rifle, Uzi or Pistole changes no visuals but still clears the dagger
		// flag.
		daggerStyle = false;
		if (gunType == GunType.Rifle)
		{
			RifleStyle();
			RifleEquip();
		}
		else if (gunType == GunType.Uzi || gunType == GunType.Pistole)
		{
			PistolStyle();
			PistolEquip();
		}
	}
	public void DaggerStyle()
	{
		// Shows child 2 with its child 0 and hides child 2's child 1 and child 3. This is the
		// reverse of PistolStyle for those two children.
		gameObject.transform.GetChild(2).gameObject.SetActive(true);
		gameObject.transform.GetChild(2).GetChild(1).gameObject.SetActive(false);
		gameObject.transform.GetChild(2).GetChild(0).gameObject.SetActive(true);
		gameObject.transform.GetChild(3).gameObject.SetActive(false);
		daggerStyle = true;
	}
	public void RifleStyle()
	{
		gameObject.transform.GetChild(2).gameObject.SetActive(false);
		gameObject.transform.GetChild(3).gameObject.SetActive(true);
		gameObject.transform.GetChild(3).GetChild(0).GetComponent<SpriteRenderer>().sprite = gunShape;
	}
	public void PistolStyle()
	{
		gameObject.transform.GetChild(2).gameObject.SetActive(true);
		gameObject.transform.GetChild(2).GetChild(1).gameObject.SetActive(true);
		gameObject.transform.GetChild(2).GetChild(0).gameObject.SetActive(false);
		gameObject.transform.GetChild(3).gameObject.SetActive(false);
		gameObject.transform.GetChild(2).GetChild(1).GetChild(0).GetComponent<SpriteRenderer>().sprite = gunShape;
	}
	public void DecreaseHealthAmount(int count)
	{
		// Damage is also ignored during the save-me state, and PlayerHealth applies its own
		// checks.
		if (!GameController.gamePause && !(bool)GameController.isSaveme)
		{
			playerHealth.DecreaseHealthAmount(count);
		}
	}
	public void RequestMagzineCharge(int number)
	{
		// In network play the request goes through MissionEnd instead of being applied here.
		if (gameType == GameType.Network)
		{
			MissionEnd.instance.RequestMagzineCharge(number);
		}
		else
		{
			MagazineCharge(number);
		}
	}
	public void RequestHealthCharge()
	{
		if (gameType == GameType.Network)
		{
			MissionEnd.instance.RequestHealthCharge();
		}
		else
		{
			HealthCharge();
		}
	}
	[PunRPC]
	public void HealthCharge()
	{
		// Restores half of maxHealth, capped at the maximum. Example: health 70, max 100 gives
		// 70+50=120, capped to 100.
		int holder = playerHealth.healthAmount;
		holder += playerHealth.maxHealth / 2;
		if (holder > playerHealth.maxHealth)
			holder = playerHealth.maxHealth;
		playerHealth.HealthItemCharge(holder);
		UIManager.instance.StopBloodyPageTween();

		// Random.Range with ints excludes the upper bound, so one of four messages (0–3) is shown.
		int randResult = UnityEngine.Random.Range(0, 4);
		if (randResult == 0)
		{
			UIManager.instance.TextCome(Fa.faConvert("تجهیزات جون استفاده شد "), Color.green, 5);
		}
		if (randResult == 1)
		{
			UIManager.instance.TextCome(Fa.faConvert("آیتم جون خیلی کمکت میکنه"), Color.red, 5);
		}
		if (randResult == 2)
		{
			UIManager.instance.TextCome(Fa.faConvert("آفرین , از آیتم جون استفاده کردی"), Color.green, 5);
		}
		if (randResult == 3)
		{
			UIManager.instance.TextCome(Fa.faConvert(" تجهیزات جون اضافه شد  "), Color.green, 5);
		}
	}
	public void NetworkHealthCharge()
	{
		photonView.RPC("HealthCharge", PhotonTargets.All);
	}
	public void NetworkMagzineCharge(int number)
	{
		photonView.RPC("MagazineCharge", PhotonTargets.All, number);
	}
	/// <summary>
	/// Adds clip/divisor to the current count, capped at the clip. Only the equipped gun's result
	/// is applied. Example: clip 30, divisor 2, 5 rounds left gives 5+15=20. Integer division by a
	/// zero divisor throws.
	/// </summary>
	[PunRPC]
	public void MagazineCharge(int divisor)
	{
		List<Gun> guns = CharacterManager.instance.playerData.gun;
		for (int i = 0; i < guns.Count; i++)
		{
			int holder = currentCapacity;

			holder += guns[i].GetCurrentClip() / divisor;
			if (holder > guns[i].GetCurrentClip())
				holder = guns[i].GetCurrentClip();
			if (i == characterManagerGunIndex)
				CheckMagzineItem(holder);
		}

		// Picks one of three messages (0–2).
		int randResult = Random.Range(0, 3);
		if (randResult == 0)
		{
			UIManager.instance.TextCome(Fa.faConvert("تجهیزات خشاب استفاده شد "), Color.green, 5);
		}
		if (randResult == 1)
		{
			UIManager.instance.TextCome(Fa.faConvert("خشاب تفنگ پر شد"), Color.red, 5);
		}
		if (randResult == 2)
		{
			UIManager.instance.TextCome(Fa.faConvert("آفرین از آیتم خشاب استفاده کردی"), Color.green, 5);
		}
	}
	/// <summary>
	/// Saves the current gun's remaining rounds, then steps to the next gun cyclically and equips
	/// it with that gun's own saved count.
	/// </summary>
	public void ChangeGun()
	{
		if (gameType == GameType.Network)
		{
			if (photonView.isMine)
			{
				CharacterManager.instance.playerData.gun[characterManagerGunIndex].currentCapicity = currentCapacity;
				characterManagerGunIndex++;
				// Wraps around: with 3 guns, index 2 becomes 3, then 0.
				characterManagerGunIndex %= CharacterManager.instance.playerData.gun.Count;
				Gun playerGun = CharacterManager.instance.playerData.gun[characterManagerGunIndex];
				photonView.RPC("UpdateGunType", PhotonTargets.All, playerGun.currentCapicity, playerGun.GetCurrentPower(), playerGun.indexItem);
			}
		}
		else
		{
			CharacterManager.instance.playerData.gun[characterManagerGunIndex].currentCapicity = currentCapacity;
			characterManagerGunIndex++;
			characterManagerGunIndex %= CharacterManager.instance.playerData.gun.Count;
			Gun playerGun = CharacterManager.instance.playerData.gun[characterManagerGunIndex];
			UpdateGunType(playerGun.currentCapicity, playerGun.GetCurrentPower(), playerGun.indexItem);
		}
	}
	public void PlayerMoveAnim()
	{
		// The two movement bools are always set opposite, and PlayerIdleAnim clears both.
		playerAnimationController.SetBool("isMoving", true);
		playerAnimationController.SetBool("isMovingUp", false);
	}
	public void PlayerMoveUpAnim()
	{
		playerAnimationController.SetBool("isMovingUp", true);
		playerAnimationController.SetBool("isMoving", false);
	}
	public void PlayerAttackDagger()
	{
		if (gameType == GameType.Network)
		{
			if (photonView.isMine)
			{
				photonView.RPC("PlayerAttackAnim", PhotonTargets.All);
			}
		}
		else
		{
			PlayerAttackAnim();
		}
	}
	[PunRPC]
	public void PlayerAttackAnim()
	{
		if (!daggerStyle)
		{
			DaggerStyle();
		}
		if (!playerAnimationController.GetCurrentAnimatorStateInfo(1).IsName("PlayerDaggerHit"))
		{
			playerAnimationController.Play("PlayerDaggerHit");
		}
	}
	public void PlayerIdleAnim()
	{
		playerAnimationController.SetBool("isMoving", false);
		playerAnimationController.SetBool("isMovingUp", false);
	}
	public void PlayerHitAnim()
	{
		// A hit reaction never interrupts a dagger swing playing on layer 1.
		if (!playerAnimationController.GetCurrentAnimatorStateInfo(1).IsName("PlayerDaggerHit"))
		{
			playerAnimationController.Play("PlayerHit");
		}
	}
	public void AttackFace()
	{
		// Swaps the face children: child 7 shows while attacking and child 0 when calm.
		transform.GetChild(0).gameObject.SetActive(false);
		transform.GetChild(7).gameObject.SetActive(true);
	}
	public void CalmFace()
	{
		transform.GetChild(0).gameObject.SetActive(true);
		transform.GetChild(7).gameObject.SetActive(false);
	}
	public void PlayParticle()
	{
		// Every type except Rifle, Uzi included, uses the pistol particle.
		if (gunType == GunType.Rifle)
		{
			rifleParticle.Play();
		}
		else
		{
			pistolParticle.Play();
		}
	}
	[PunRPC]
	public void ImplementGrenadeItemFeature()
	{
		ParticleManager.instance.PlayExplosionParticle(transform.position);
		Camera.main.transform.DOShakePosition(0.8f, 1, 10);
		// A zero direction makes this an overlap test, collecting everything within radius 7.
		RaycastHit2D[] hits = Physics2D.CircleCastAll(transform.position, 7f, Vector2.zero);
		SoundManager.instance.Exclusion();
		foreach (RaycastHit2D enemy in hits)
		{
			if (enemy.transform.CompareTag("Enemy") && enemy.transform.GetComponent<EnemyHealth>() != null)
			{
				// Damage falls off with the whole-unit distance. Example: 3.6 units truncates to
				// 3, giving 2*(80-3)=154; anything under 1 unit gives 160.
				int range = (int)Vector3.Magnitude(transform.position - enemy.transform.position);
				// Each enemy is knocked one unit away from the blast.
				enemy.transform.DOPunchPosition(-(transform.position - enemy.transform.position).normalized, 0.5f, 0, 0f);
				if (range != 0)
					enemy.transform.GetComponent<EnemyHealth>().DecreaseHealth(2 * (80 - range));
				else
					enemy.transform.GetComponent<EnemyHealth>().DecreaseHealth(2 * 80);
			}
		}
	}
	public void PlayGrenadeItemFeature()
	{
		if (GameController.instance.gameType == GameType.Network)
		{
			if (photonView.isMine)
			{
				photonView.RPC("ImplementGrenadeItemFeature", PhotonTargets.All);
			}
		}
		else
		{
			ImplementGrenadeItemFeature();
		}
	}
}
