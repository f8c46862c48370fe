/*
 * Tracks an enemy's health, shrinks its health bar and plays hit feedback; at zero it hands out
 * rewards and removes the enemy. Offline a hit is applied at once. Online the owner forwards it as
 * an RPC, so every client subtracts the same amount, and the master client destroys the networked
 * object. The spawner sets factorCoin and fullHealth right after instantiating, before Start
 * copies them into expPoint and healthBar.
 */
using UnityEngine;
using DefendersOfShrine;
using DG.Tweening;

public class EnemyHealth : MonoBehaviour
{
    public float fullHealth = 100f;
    public GameObject bloodParticle;
    [HideInInspector]
    public int factorCoin =1;
    [HideInInspector]
    public int enemyDamageRate=1;

    [HideInInspector]
    public bool isBossMission;
    private float healthBar;
    private Transform health;
    private int expPoint;
    private MISSION missionGoal;
    private EnemyAttack.EnemyType enemyType;
    private PhotonView photonView;
    private Animator enemyAnim;

    private float timer;
    void Start()
    {
        missionGoal=MissionEnd.instance.missionGoal;
        enemyType=GetComponent<EnemyAttack>().enemyType;
        photonView=GetComponent<PhotonView>();
        // The bar is the first grandchild; its x scale is the remaining fraction of health.
        health = transform.GetChild(0).GetChild(0);
        enemyAnim=GetComponent<Animator>();
        expPoint=factorCoin;
        healthBar =fullHealth;
        timer =Time.time;
    }

    public void DecreaseHealth(int count)
    {
        
        // An enemy already at zero has died; hits that reach it before it is gone change nothing.
        if(!GameController.gameIsFinished && !GameController.gamePause && healthBar > 0){
            if(GameController.instance.gameType==GameType.Network){
                if(photonView.isMine){
                    photonView.RPC("DecreaseNetworkHealth",PhotonTargets.All,count);

                }
            }
            else{
                healthBar-=count;
                 if (healthBar <= 0)
                {
                    healthBar = 0;
                    Die();
                    Destroy(gameObject);
                }
                // Destroy takes effect at the end of the frame, so the bar and the hit animation
                // still update. For example, 100 health hit for 40 gives a scale of 0.6.
                health.localScale = new Vector3(healthBar / fullHealth, 1, 1);
                EnemyHit();

            }
        
        }
        
    }

    [PunRPC]
    public void PlayParticles(){
        ParticleManager.instance.PlayHitParticle(transform.position);
    }
    [PunRPC]
    public void DecreaseNetworkHealth(int count)
    {
        Debug.Log(" && DecreaseNetworkHealth");
        // Hits that arrive after the death, before the networked destroy, are dropped, so the death
        // rewards and the destroy run once.
        if (healthBar <= 0) return;
        healthBar-=count;
        if (healthBar <= 0)
        {
            healthBar = 0;
            // Each client that reaches zero runs Die, so the rewards are granted locally on every
            // client.
            Die();
            photonView.RPC("DestroyEnemyNetwork",PhotonTargets.All);
        }
        health.localScale = new Vector3(healthBar / fullHealth, 1, 1);
        EnemyHit();
    }

    [PunRPC]
    public void DestroyEnemyNetwork(){
        Debug.Log("DestroyEnemyNetwork");
        // Only the master client performs the networked destroy.
        if(PhotonNetwork.isMasterClient){
            PhotonNetwork.Destroy(photonView);
        }
    }

      public void Die()
    {
        // Each death also adds one back to the spawner's normal-enemy budget, which lets another
        // normal enemy spawn.
        CoinUI.instance.IncreaseXPCount(expPoint);

        if (missionGoal == MISSION.KILLENEMIES)
            MissionEnd.instance.AddOrKill(1);

        // Set only for bosses spawned from a given prefab; their death ends the mission as won.
        if(isBossMission){
            MissionEnd.instance.Finish(true);
        }
        


        EXPManager.instance.ExpFollow(transform.position, expPoint);
        CoinUI.instance.InstantiateCoins(factorCoin,transform);
        EnemySpawn.instance.normalEnemyCount++;
    }

    public void PlayParticle(){

        // Throttled to one particle per half second.
        if(Time.time>=timer){
            if(GameController.instance.gameType==GameType.Network){
                photonView.RPC("PlayParticles",PhotonTargets.All);
            }
            else{
                ParticleManager.instance.PlayHitParticle(GameController.playerClass.shootHit.point);
            }
            timer=Time.time+.5f;

           
           
        }
        
    }

    public void BottomHitEffect(){
        if(enemyType!=EnemyAttack.EnemyType.Boss){
            // Pushes the enemy back 0.2 units against its facing for half a second, with no
            // vibration; bosses are not moved.
            transform.DOPunchPosition(-transform.localScale.x*transform.right*.2f,.5f,0,0f);
        }
    }

    public void EnemyHit(){
        
        if(enemyType==EnemyAttack.EnemyType.Gunner){
            enemyAnim.Play("EnemyHit");
        }
        else{
            // Non-gunners skip the hit animation while attacking, so the attack animation is not
            // cut off.
            if(!enemyAnim.GetCurrentAnimatorStateInfo(0).IsName("EnemyAttack")){
                enemyAnim.Play("EnemyHit");
            }
        }
    }
}
