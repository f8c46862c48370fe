/*
 * Spawns enemies at a fixed interval while the game runs. Each spawn picks a random spawn point
 * and, by percentage rolls, either a boss or a gunner or dagger prefab. normalEnemyCount and
 * bossEnemyCount act as remaining budgets that each spawn lowers. Online, only the master client
 * instantiates, by prefab name through Photon; offline the prefab is instantiated directly.
 * Enemies read the static instance for the damage factor and the spawn points.
 */
using UnityEngine;
using DefendersOfShrine;

public class EnemySpawn : MonoBehaviour
{
    private static EnemySpawn m_instance;
    public static EnemySpawn instance{get{return m_instance;}}

     private void Awake()
    {
        // The latest Awake becomes the instance; enemies read it in their own Awake.
        m_instance = this;
    }
    public GameObject[] spawnPlace;
    public GameObject[] dagger;
    public GameObject[] gunner;
    public GameObject[] boss;

    public float spawnTimer =4f;
    /// <summary>
    /// Enemies per tick. Values 1 to 4 are handled; any other value spawns nothing.
    /// </summary>
    public int spawnCountTime=1;


    public int normalEnemyCount;
    public int bossEnemyCount;

    /// <summary>
    /// Chance out of 100 for a boss roll. normalEnemyPercentage is the chance that a normal spawn
    /// is a gunner rather than a dagger.
    /// </summary>
    public int bossPercent;
    public int normalEnemyPercentage;
    public int coinEnemyFactor=1;
    public int coinBossFactor=1;

    public int enemyHealth = 100;
    public float enemyDamageRateFactor=1f;



    private float timer;
    


    // Start is called before the first frame update
    void Start()
    {
        // The first spawn comes half a second after Start, then every spawnTimer seconds.
        timer = Time.time +.5f;
    }

    // Update is called once per frame
    void Update()
    {
        if(!GameController.gameIsFinished && !GameController.gamePause){
            if(timer<=Time.time){
                    // The next time is set from now, so ticks missed while paused are not made up;
                    // at most one fires on resume.
                    timer=Time.time+spawnTimer;
                    SetSpawn(spawnCountTime);
                    
            }
        }
        
    }

    

    void SetSpawn(int count){

        
        switch (count)
        {
            case 1:
                Spawn();
                break;
            case 2:
                Spawn();Spawn();
                break;
            case 3:
                Spawn();Spawn();Spawn();
                
                break;
            case 4:
                Spawn();Spawn();Spawn();Spawn();
                break;
        }
    }

    void Spawn(){
       int spawnPlaceIndex = Random.Range(0,spawnPlace.Length);
        int randomPercent = Random.Range(0,100);
        if(GameController.instance.gameType == GameType.Network){
            
            if (PhotonNetwork.isMasterClient)
            {
                // With bossPercent 10, a roll of 5 spawns a boss if any remain, and otherwise
                // nothing this time. A roll of 50 spawns a normal enemy if the normal budget
                // allows.
                int random = Random.Range(0,100);
                
                if(random < bossPercent && bossEnemyCount>0){
                    InstantiateBoss();
                    bossEnemyCount--;
                    
                }
                else if(random>=bossPercent && normalEnemyCount>0){
                    GameObject normalEnemy;
                    if(randomPercent<normalEnemyPercentage){
                        // PhotonNetwork.Instantiate loads the prefab by name from a Resources
                        // folder, so only the name is passed.
                        normalEnemy = PhotonNetwork.Instantiate(gunner[Random.Range(0,gunner.Length)].name,
                    spawnPlace[spawnPlaceIndex].transform.position,Quaternion.identity,0);
                    // Set before Start runs on the new enemy, so EnemyHealth picks these values up
                    // in its Start.
                    normalEnemy.GetComponent<EnemyHealth>().factorCoin = coinEnemyFactor;
                    normalEnemy.GetComponent<EnemyHealth>().fullHealth = enemyHealth;
                    }
                    else{
                      normalEnemy =  PhotonNetwork.Instantiate(dagger[Random.Range(0,dagger.Length)].name,
                    spawnPlace[spawnPlaceIndex].transform.position,Quaternion.identity,0);
                    normalEnemy.GetComponent<EnemyHealth>().factorCoin = coinEnemyFactor;
                    normalEnemy.GetComponent<EnemyHealth>().fullHealth = enemyHealth;
                    }
                    normalEnemyCount--;
                    
                }
                                    

          }

        }
        else
        { 
            // The float overload of Random.Range can return 100, unlike the int overload used
            // online, which stops at 99.
            float random = Random.Range(0,100);
                
                if(random < bossPercent && bossEnemyCount>0){

                    
                    InstantiateBoss();
                    bossEnemyCount--;
                    
                    
                    
                }
                else if(random>=bossPercent && normalEnemyCount>0){
                    
                    GameObject normalEnemy;

                    if(randomPercent<normalEnemyPercentage){
                     normalEnemy = Instantiate(gunner[Random.Range(0,gunner.Length)],
                    spawnPlace[spawnPlaceIndex].transform.position,Quaternion.identity);
                    normalEnemy.GetComponent<EnemyHealth>().factorCoin = coinEnemyFactor;
                    normalEnemy.GetComponent<EnemyHealth>().fullHealth = enemyHealth;
                    }
                    else{
                      normalEnemy =  Instantiate(dagger[Random.Range(0,dagger.Length)],
                    spawnPlace[spawnPlaceIndex].transform.position,Quaternion.identity);
                    normalEnemy.GetComponent<EnemyHealth>().factorCoin = coinEnemyFactor;
                    normalEnemy.GetComponent<EnemyHealth>().fullHealth = enemyHealth;
                    }
                    normalEnemyCount--;
                    
                    
                }
        }

        
        
    }

    public void InstantiateBoss(){

        int spawnPlaceIndex = Random.Range(0,spawnPlace.Length);
        if(GameController.instance.gameType == GameType.Network){
            
            
            if (PhotonNetwork.isMasterClient)
            {
                
                // Bosses keep the prefab's fullHealth; only the coin factor is set.
                GameObject bossEnemy = PhotonNetwork.Instantiate(boss[Random.Range(0,boss.Length)].name,
                spawnPlace[spawnPlaceIndex].transform.position,Quaternion.identity,0);
                bossEnemy.GetComponent<EnemyHealth>().factorCoin = coinBossFactor;

            }

        }
        else
        { 
            GameObject bossEnemy = Instantiate(boss[Random.Range(0,boss.Length)],
            spawnPlace[spawnPlaceIndex].transform.position,Quaternion.identity);
            bossEnemy.GetComponent<EnemyHealth>().factorCoin = coinBossFactor;

        }
    }

    /// <summary>
    /// The parameter shadows the boss array, so this spawns exactly the given prefab.
    /// </summary>
    public void InstantiateBoss(GameObject boss){

        int spawnPlaceIndex = Random.Range(0,spawnPlace.Length);
        if(GameController.instance.gameType == GameType.Network){
            
            
            if (PhotonNetwork.isMasterClient)
            {
                
                GameObject bossEnemy = PhotonNetwork.Instantiate(boss.name,
                spawnPlace[spawnPlaceIndex].transform.position,Quaternion.identity,0);
                EnemyHealth enemyHealth = bossEnemy.GetComponent<EnemyHealth>();
                enemyHealth.factorCoin = coinBossFactor;
                // Marks the boss so that its death finishes the mission as won.
                enemyHealth.isBossMission =true;

            }

        }
        else
        { 
            GameObject bossEnemy = Instantiate(boss,
            spawnPlace[spawnPlaceIndex].transform.position,Quaternion.identity);
            EnemyHealth enemyHealth = bossEnemy.GetComponent<EnemyHealth>();
            enemyHealth.factorCoin = coinBossFactor;
            enemyHealth.isBossMission =true;

        }
    }
}
