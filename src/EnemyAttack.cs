/*
 * Decides, on each unpaused frame, whether this enemy should be attacking, and applies the damage
 * of its attack. Start picks the checks for the current mission and subscribes them to
 * SceneTypeEvent. Update fires that event. Each check casts a ray along the enemy's facing and
 * switches between the attack and move animations when its target appears or leaves. Online, only
 * the owning client sends the start or stop as an RPC to every client. DaggerAttack and GunAttack
 * apply the hit itself: melee damage scaled by the spawner's damage factor, or the next pooled
 * bullet.
 */
using UnityEngine;
using DefendersOfShrine;

public class EnemyAttack : MonoBehaviour
{
    public enum EnemyType{
        Dagger,
        Gunner,
        Boss
    }

    public EnemyType enemyType;
    public float detectRange;
    public ParticleSystem shootParticle;

    private delegate void SeenType();
    private event SeenType SceneTypeEvent;

    private delegate void AttackType();
    private event AttackType AttackTypeEvent;
    
    private bool playerSeen;
    private bool objectSeen;
    private bool civilianSeen;

    private MISSION missionGoal;
    private GameObject[] bullets;
    private int bulletCount;
    /// <summary>
    /// Cached by the ray methods when they hit a SmallObject in the shrine mission; DaggerAttack
    /// damages it without casting again.
    /// </summary>
    private ObjectProperty objectProperty;

    private Transform bulletPool;

    private bool isAttacking;
    private float timeAttacking;

    private int daggerPowerAttack=5;
    private float bulletTime=.2f;

    internal GameType gameType;
    internal PhotonView photonView;
    private Animator enemyAnim;
    public Collider2D coliderKnife;
    private float enemyDamageRateFactor=1f;

    void Awake()
    {
        photonView=GetComponent<PhotonView>();
        enemyAnim=GetComponent<Animator>();
        // Read in Awake, so EnemySpawn.instance must already exist. With a factor of 1.5, a dagger
        // hit of 5 deals (int)7.5 = 7.
        enemyDamageRateFactor=EnemySpawn.instance.enemyDamageRateFactor;
    }
    void Start()
    {
        missionGoal=MissionEnd.instance.missionGoal;
        gameType=GameController.instance.gameType;
        if(enemyType==EnemyType.Gunner){
            // Gunner bullets are the children of this object's second child.
            bulletPool=transform.GetChild(1);
        }
        SceneTypeManager();
        AttackTypeManager();

        if(enemyType==EnemyType.Gunner){
            GetBullets();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(!GameController.gameIsFinished&&!GameController.gamePause){
            // SceneTypeManager always subscribes at least one check in Start, which runs before
            // the first Update, so the event has a handler here.
            SceneTypeEvent();
        }
        
    }

    public void GunAttack(){
        ShootBullets();
    }

    public void DaggerAttack(){
        // In the shrine mission the hit goes to the object cached by the last ray that saw a
        // SmallObject, with no touch check.
        if(missionGoal==MISSION.PROTECTSHRINE){
            objectProperty.DecreaseHealth((int)(daggerPowerAttack*enemyDamageRateFactor));
        }
        else{
            GameObject hittedObject =  RayDetectObject();
            // Melee only lands while the knife collider touches the first non-enemy that the ray
            // finds.
            if(hittedObject!=null && coliderKnife.IsTouching(hittedObject.GetComponent<Collider2D>())){
                    if(hittedObject.tag.Equals("Player")){
                        hittedObject.GetComponent<Player>().DecreaseHealthAmount((int)(daggerPowerAttack*enemyDamageRateFactor));
                    }
                    else if(RayDetect().Equals("Civilian")){
                        GameController.civilianClass.DecreaseHealth((int)(daggerPowerAttack*enemyDamageRateFactor));
                    }
            }
        }

        
    }
    public string RayDetect()
    {
        // The sign of localScale.x gives the facing. Other enemies are skipped and the first other
        // hit decides: hits of [Enemy, Player] yield Player, and no hits yield an empty string.
        RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, transform.localScale.x * transform.right,detectRange);
        for (int i = 0; i < hits.Length; i++)
        {
           
            if (hits[i].transform.CompareTag("Enemy"))
            {
                continue;
            }
            if(missionGoal==MISSION.PROTECTSHRINE){
                if(hits[i].transform.CompareTag("SmallObject"))
                    objectProperty= hits[i].transform.GetComponent<ObjectProperty>();
            }


            return hits[i].transform.tag;
        }
        return string.Empty;
    }

     /// <summary>
     /// Same walk as RayDetect, but it returns the object instead of its tag, or null.
     /// </summary>
     public GameObject RayDetectObject()
    {
        RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, transform.localScale.x * transform.right,detectRange);
        for (int i = 0; i < hits.Length; i++)
        {
           
            if (hits[i].transform.CompareTag("Enemy"))
            {
                continue;
            }
            if(missionGoal==MISSION.PROTECTSHRINE){
                if(hits[i].transform.CompareTag("SmallObject"))
                    objectProperty= hits[i].transform.GetComponent<ObjectProperty>();
            }


            return hits[i].transform.gameObject;
        }
        return null;
    }

    public void PlayerSeen(){
        // Acts only on changes. The attack starts when the player first appears and stops when any
        // other tag, or nothing, is first hit, so the RPCs are not sent every frame.
        if(playerSeen==false){
            if(RayDetect().Equals("Player")){
                playerSeen=true;
                CheckStartAttack();
            }
        }
        else{
            if(RayDetect()!="Player"){
                playerSeen=false;
                CheckStopAttack();
            }
        }
    }

    /// <summary>
    /// Same change-only rule as PlayerSeen, with its own flag.
    /// </summary>
    public void CivilianSeen(){
         if(civilianSeen==false){
            if(RayDetect().Equals("Civilian")){
                civilianSeen=true;
                CheckStartAttack();
            }
        }
        else{   
            if(RayDetect()!="Civilian"){
                civilianSeen=false;
                CheckStopAttack();
            }
        }
    }

    public void ProtectShrineObjectSeen(){

         if(objectSeen==false){
            if(RayDetect().Equals("SmallObject")){
                objectSeen=true;
                CheckStartAttack();
            }
        }
        else{
            if(RayDetect()!="SmallObject")
                {
                    objectSeen=false;
                    CheckStopAttack();
                }
        }
    }

  

    private void CheckStartAttack(){
        if(gameType==GameType.Network){
                // Every client runs Update, but only the owner sends, so each client runs
                // StartAttack once per change.
                if(photonView.isMine){
                    photonView.RPC("StartAttack",PhotonTargets.All);
                }
        }
        else{
            StartAttack();
            
        }
    }

    private void CheckStopAttack(){
        if(gameType==GameType.Network){
                if(photonView.isMine){
                    photonView.RPC("StopAttack",PhotonTargets.All);
                }
        }
        else{
            StopAttack();
        }
    }



    [PunRPC]
    private void StartAttack(){
            timeAttacking = Time.time;
            EnemyAttackAnim();
    }

    [PunRPC]
    private void StopAttack(){
            EnemyMoveAnim();
    }

    public void SceneTypeManager(){
        
        // PROTECTCIVILIAN runs both the civilian and the player check each frame, each with its
        // own seen flag; any other non-shrine mission only looks for the player.
        if(missionGoal==MISSION.PROTECTSHRINE){
            SceneTypeEvent+=ProtectShrineObjectSeen;
        }
        else if(missionGoal==MISSION.PROTECTCIVILIAN){
            SceneTypeEvent+=CivilianSeen;
            SceneTypeEvent+=PlayerSeen;
        }
        else{
            SceneTypeEvent+=PlayerSeen;
        }
    }

    public void AttackTypeManager(){
        if(enemyType==EnemyType.Dagger){
            AttackTypeEvent+=DaggerAttack;
        }
    }

    public void GetBullets(){
        // The pool size is the child count at Start; bullets are reused, never created.
        bullets=new GameObject[bulletPool.childCount];
        for (int i = 0; i < bullets.Length; i++)
        {
            bullets[i]=bulletPool.GetChild(i).gameObject;
        }
    }

    public void ShootBullets(){
        // A bullet that is still active is skipped for this shot, yet the index still advances.
        // After index 6 it wraps to 0.
        if(!bullets[bulletCount].activeSelf){
            bullets[bulletCount].SetActive(true);
            bullets[bulletCount].transform.localPosition=Vector3.zero;
            shootParticle.Play();
        }
        bulletCount++;
        bulletCount%=7;
    }

    public void ChangeSceneType(){
        // Swaps the shrine object check for the player check; removing a handler that was not
        // subscribed does nothing.
        SceneTypeEvent-=ProtectShrineObjectSeen;
        SceneTypeEvent+=PlayerSeen;
    }

    public void EnemyAttackAnim(){
        enemyAnim.SetBool("enemyAttack",true);
    }

     public void EnemyMoveAnim(){
        enemyAnim.SetBool("enemyAttack",false);
    }


}
