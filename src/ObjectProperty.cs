/*
 * Gives a destructible scene object health, a shrinking health bar and a shake on each hit. Once
 * health drops below zero it is destroyed with an explosion and may drop a pickup or coins. In
 * General mode damage is applied locally; otherwise the owner broadcasts an RPC so every client
 * subtracts the same damage, while only the master client handles destruction, drops and blast
 * damage. If the mission is to protect the shrine, destroying the object ends the mission as a
 * failure instead of dropping loot.
 */
using UnityEngine;
using DG.Tweening;
using DefendersOfShrine;

public class ObjectProperty : MonoBehaviour
{
    public GameObject coin;
    public GameObject explosionParticle;
    public ObjectType objectType;
    public AudioClip explosionSound;
    private MISSION missionGoal;
    /// <summary>
    /// Current health; the value set in the Inspector becomes the full value in Awake.
    /// </summary>
    public int healthBar = 100;
    public int coinFactor = 1;
    private int fullHealth;
    /// <summary>
    /// Bar graphic, taken as the first child of the first child; only its x scale changes.
    /// </summary>
    private Transform health;
    private PhotonView photonView;
    private void Awake()
    {
        fullHealth = healthBar;
        health = transform.GetChild(0).GetChild(0);
        photonView = GetComponent<PhotonView>();
    }

    private void Start()
    {
        // Read in Start, so damage taken before Start runs compares against the enum's default
        // value.
        missionGoal = MissionEnd.instance.missionGoal;
        // Copies y into z, so depth follows vertical position.
        transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.y);
    }

    /// <summary>
    /// Ignored while the game is finished or paused.
    /// </summary>
    public void DecreaseHealth(int count)
    {
        if (!GameController.gameIsFinished && GameController.gamePause == false)
        {
            if (GameController.instance.gameType == GameType.General)
            {
                healthBar -= count;
                // Only dropping below 0 destroys the object; exactly 0 leaves it alive at an empty
                // bar.
                if (healthBar < 0)
                {
                    healthBar = 0;
                    if (missionGoal != MISSION.PROTECTSHRINE)
                    {
                        // Random.value lies in [0,1] and picks the drop from the table in
                        // SpawnItem.
                        SpawnItem(Random.value);
                    }
                    else
                    {
                        MissionEnd.instance.Finish(false);
                    }
                    // Unity destroys at the end of the frame, so PlayParticle can still read this
                    // object's position.
                    Destroy(gameObject);
                    PlayParticle();
                }
                DecreaseEffect();
                // The bar shows the fraction left: 40 of 100 gives an x scale of 0.4.
                health.localScale = new Vector3((float)healthBar / fullHealth, 1, 1);
            }
            else
            {
                if (photonView.isMine)
                {
                    // Only the owner sends the RPC, so one hit is applied once on every client
                    // rather than once per client.
                    photonView.RPC("DecreaseNetworkHealth", PhotonTargets.All, count);
                }
            }
        }
    }

    [PunRPC]
    private void DecreaseNetworkHealth(int count)
    {
         
        // Runs on every client, so all clients keep the same health; only the master then handles
        // death.
        healthBar -= count;
        if (healthBar < 0 && PhotonNetwork.isMasterClient)
        {
           
            healthBar = 0;
            if (missionGoal != MISSION.PROTECTSHRINE)
            {
                // One roll made on the master is sent to all clients, so each client sees the same
                // drop outcome.
                photonView.RPC("SpawnItemNetwork", PhotonTargets.All, Random.value);
            }
            else
            {
                MissionEnd.instance.Finish(false);
            }
            photonView.RPC("PlayParticle", PhotonTargets.All);
            PhotonNetwork.Destroy(photonView);
        }
        DecreaseEffect();
        health.localScale = new Vector3((float)healthBar / fullHealth, 1, 1);
    }

    [PunRPC]
    private void PlayParticle()
    {
        ParticleManager.instance.PlayExplosionParticle(transform.position);
        if (GameController.instance.gameType == GameType.General)
        {
            if (objectType == ObjectType.BOSSLAIR)
            {
                ExplodeEffect();
            }
        }
        else
        {
            // Only the master deals blast damage, so enemies are not hit once per client.
            if (PhotonNetwork.isMasterClient && objectType == ObjectType.BOSSLAIR)
            {
                ExplodeEffect();
            }
        }

    }

    private void ExplodeEffect()
    {
        Camera.main.transform.DOShakePosition(0.8f, 1, 10, 90);
        // A zero-length cast acts as an overlap test: it finds everything within 7 units.
        RaycastHit2D[] hits = Physics2D.CircleCastAll(transform.position, 7, Vector2.zero);
        SoundManager.instance.PlaySingle(explosionSound);
        foreach (var hit in hits)
        {
            if (hit.transform.CompareTag("Enemy"))
            {
                if (hit.transform.GetComponent<EnemyHealth>() != null)
                {
                    // Distance is truncated to an int. Damage is 2*(80-range): 3 units gives 154,
                    // 1 unit gives 158, and under 1 unit gives 160.
                    int range = (int)Vector3.Magnitude(transform.position - hit.transform.position);
                    // Knocks each enemy one unit away from the blast centre.
                    hit.transform.DOPunchPosition(-(transform.position - hit.transform.position).normalized, 0.5f, 0, 0);
                    if (range != 0)
                    {
                        hit.transform.GetComponent<EnemyHealth>().DecreaseHealth(2 * (80 - range));
                    }
                    else
                    {
                        hit.transform.GetComponent<EnemyHealth>().DecreaseHealth(2 * 80);
                    }

                }
            }
        }
    }

    /// <summary>
    /// Drop table for a roll in [0,1]: 0.97 gives armor, 0.92 health, 0.87 a full magazine, 0.82 a
    /// magazine, 0.77 a magnet, 0.1 to 0.75 coins scaled by coinFactor, and below 0.1 nothing.
    /// </summary>
    public void SpawnItem(float percent)
    {
        if (percent >= 0.95f)
        {
            Instantiate(SceneItemManager.instance.armor, transform.position, transform.rotation);
            return;
        }
        if (percent >= 0.9f)
        {
            Instantiate(SceneItemManager.instance.health, transform.position, transform.rotation);
            return;
        }
        if (percent >= 0.85f)
        {
            Instantiate(SceneItemManager.instance.fullmagazine, transform.position, transform.rotation);
            return;
        }
        if (percent >= 0.8f)
        {
            Instantiate(SceneItemManager.instance.magazine, transform.position, transform.rotation);
            return;
        }
        if (percent >= 0.75f)
        {
            Instantiate(SceneItemManager.instance.magnet, transform.position, transform.rotation);
            return;
        }
        if (percent >= 0.1f)
        {
            CoinUI.instance.InstantiateCoins(coinFactor, this.transform);
            return;
        }
    }

    /// <summary>
    /// Same table, but coins start at 0.2, so 20% of rolls drop nothing. Pickups are spawned by
    /// prefab name at the origin, so each prefab must be loadable by that name. A pickup is a
    /// network object that reaches every client, so only the master makes it; coins are local, so
    /// every client drops its own.
    /// </summary>
    [PunRPC]
    public void SpawnItemNetwork(float percent)
    {
        // A roll below 0.75 still continues on every client, so each client makes its own coins.
        if (percent >= 0.75f && !PhotonNetwork.isMasterClient) return;
        if (percent >= 0.95f)
        {
            PhotonNetwork.Instantiate(SceneItemManager.instance.armor.name, Vector3.zero, Quaternion.identity, 0);
            return;
        }
        if (percent >= 0.9f)
        {
            PhotonNetwork.Instantiate(SceneItemManager.instance.health.name, Vector3.zero, Quaternion.identity, 0);
            return;
        }
        if (percent >= 0.85f)
        {
            PhotonNetwork.Instantiate(SceneItemManager.instance.fullmagazine.name, Vector3.zero, Quaternion.identity, 0);
            return;
        }
        if (percent >= 0.8f)
        {
            PhotonNetwork.Instantiate(SceneItemManager.instance.magazine.name, Vector3.zero, Quaternion.identity, 0);
            return;
        }
        if (percent >= 0.75f)
        {
            PhotonNetwork.Instantiate(SceneItemManager.instance.magnet.name, Vector3.zero, Quaternion.identity, 0);
            return;
        }
        if (percent >= 0.2f)
        {
            CoinUI.instance.InstantiateCoins(coinFactor, this.transform);
            return;
        }
    }
    /// <summary>
    /// Shakes the scale for one second on each hit.
    /// </summary>
    public void DecreaseEffect()
    {
        transform.DOShakeScale(1, 0.1f, 5, 90, true);
    }


}
