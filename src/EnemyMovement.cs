/*
 * Steers an enemy on each unpaused frame. A target rule, chosen once in Start by game type and
 * mission, sets destination and direction. MoveManager then moves or sidesteps based on a short
 * ray ahead, and the facing flips toward the direction of travel. TransformLimit keeps the enemy
 * inside the vertical play area and, outside the shrine mission, sends far-off enemies back to a
 * spawn point. Online, the owner picks the chased player and sends the choice as an RPC so all
 * clients agree. Target codes are 1 for the local player, 2 for the network player and 3 for the
 * civilian.
 */
using UnityEngine;
using DefendersOfShrine;

public class EnemyMovement : MonoBehaviour
{
    private delegate void MoveType();
    private event MoveType CheckTargetEvent;

    private GameType gameType;
    private EnemyAttack.EnemyType enemyType;
    private Transform destination;
    
    public float distanceBetweenEnemies = 0.5f;
    public float speed = 1f;
    private Vector3 direction;
    private Transform controlEnemyDist;

    /// <summary>
    /// Serves both as the stopping distance from the target and as the range at which something
    /// ahead blocks the way.
    /// </summary>
    private float bufferDistance = 0.5f;
    private bool turnLeft;
    private bool turnRight;

    private MISSION missionGoal;

    private PhotonView photonView;
    

    bool disableMovement;

    void Awake()
    {
        photonView=GetComponent<PhotonView>();
    }
    void Start()
    {
        missionGoal=MissionEnd.instance.missionGoal;
        enemyType=GetComponent<EnemyAttack>().enemyType;
        gameType=GameController.instance.gameType;
        CheckMoveType();
    }

    // Update is called once per frame
    void Update()
    {
        if(!GameController.gameIsFinished && !GameController.gamePause){
                // The target is picked first, so the move uses this frame's direction.
                CheckTargetEvent();
                MoveManager();
                TransformLimit();
        }
        
    }

    void TransformLimit()
    {
        transform.position=new Vector3(transform.position.x,
        Mathf.Clamp(transform.position.y,UIManager.instance.boundary.y1.position.y,
        UIManager.instance.boundary.y2.position.y),transform.position.z);

        // z follows y, so depth order follows height on screen.
        transform.position=new Vector3(transform.position.x,transform.position.y,transform.position.y);

        if(missionGoal!=MISSION.PROTECTSHRINE){
            // Enemies more than 20 units from the player (online: from both players) are moved back
            // to a random spawn point; online the owner picks it and every client moves there.
            if(Vector3.Distance(transform.position,GameController.player.position)>20){
                if(gameType!=GameType.Network){
                    RePosition(EnemySpawn.instance.spawnPlace[Random.Range(0,EnemySpawn.instance.spawnPlace.Length)].transform.position);
                }
                else if(photonView.isMine && Vector3.Distance(transform.position,GameController.networkPlayer.position)>20){
                    photonView.RPC("RePosition",PhotonTargets.All,EnemySpawn.instance.spawnPlace[Random.Range(0,EnemySpawn.instance.spawnPlace.Length)].transform.position);
                }
            }
        }
    }

    public void UsualType(){
        if(GameController.player!=null){
            destination=GameController.player;
            direction=destination.position-transform.position;
        }
    }

    public void CivilianUsualType(){

        // The two conditions are complementary, so one of them applies until destination matches.
        // A tie goes to the civilian: with the civilian 3 units away and the player 5, the enemy
        // chases the civilian.
        if(Vector3.Distance(MissionEnd.civilianTarget.position,transform.position) <= Vector3.Distance(GameController.player.position,transform.position)&& destination!=MissionEnd.civilianTarget){
            SwitchPlayer(3);
        }
        if(Vector3.Distance(MissionEnd.civilianTarget.position,transform.position) > Vector3.Distance(GameController.player.position,transform.position) && destination!=GameController.player){
            SwitchPlayer(1);
        }

        direction=destination.position-transform.position;
    }

    public void ProtectShrineType()
    {
        // Walks straight left; destination only feeds the distance check in GeneralMove.
        direction=-Vector3.right;
        destination=UIManager.instance.boundary.x1;
    }

    public void NetworkType(){

        // Only the owner chooses the target and recomputes direction; a tie goes to the network
        // player.
        if(photonView.isMine)
        {
            if(Vector3.Distance(GameController.networkPlayer.position,transform.position)<= Vector3.Distance(GameController.player.position,transform.position) && destination!=GameController.networkPlayer)
            {
                photonView.RPC("SwitchPlayer",PhotonTargets.All,2);
            }
            if(Vector3.Distance(GameController.networkPlayer.position,transform.position)>Vector3.Distance(GameController.player.position,transform.position) && destination!=GameController.player)
            {
                photonView.RPC("SwitchPlayer",PhotonTargets.All,1);
            }

            direction=destination.position-transform.position;
        }
    }

    public void CivilianNetworkType(){

        float minV=Mathf.Min( Vector3.Distance(GameController.player.position,transform.position),
                    Vector3.Distance(GameController.networkPlayer.position,transform.position),
                    Vector3.Distance(MissionEnd.civilianTarget.position,transform.position));
                    
        // Checked in order, so on a tie the later match wins: if the player and the civilian are
        // both nearest, the enemy ends on the civilian. This runs on every client, without an RPC.
        if(minV==Vector3.Distance(GameController.player.position,transform.position) && destination!=GameController.player)
        {
            SwitchPlayer(1);
        }
        if(minV==Vector3.Distance(GameController.networkPlayer.position,transform.position) && destination!=GameController.networkPlayer)
        {
            SwitchPlayer(2);
        }
        if(minV==Vector3.Distance(MissionEnd.civilianTarget.position,transform.position) && destination!= MissionEnd.civilianTarget)
        {
            SwitchPlayer(3);
        }

       direction=destination.position-transform.position;
    }

    [PunRPC]
    public void SwitchPlayer(int x){
        Debug.Log("X : "+x);
        // Codes other than 1, 2 and 3 leave destination unchanged.
        if(x==1)
        {
            destination=GameController.player;
        }
        if(x==2)
        {
            destination=GameController.networkPlayer;
        }
        if(x==3)
        {
            destination=MissionEnd.civilianTarget;
        }
    }



    public void GeneralMove()    
    {    
        // Falls back to the network player when no rule has set a target.
        if(destination==null){
            destination=GameController.networkPlayer;
        }
        float distance = Vector3.Distance(transform.position,destination.position);
        // Gunners keep their range. Above 4 units they close in, between 2 and 4 they only line up
        // vertically, and at 2 or less they back away. At 3 units with a y gap of 1 and speed 1,
        // the gunner moves up 1 unit per second.
        if(enemyType==EnemyAttack.EnemyType.Gunner){
            if(distance<=4 && distance>2){
                transform.position+=Vector3.up*direction.y*speed*Time.deltaTime;
            }
            else if(distance<=2)
            {
                MoveNearPlayer();
            }
            else
            {
                transform.position+=direction.normalized*speed*Time.deltaTime;
            }

        }
        else{
            // Other types stop once they are within bufferDistance of the target.
            if(distance>=bufferDistance){
                transform.position+=direction.normalized*speed*Time.deltaTime;
            }
        }
    }


    public void MoveNearPlayer()
    {
        transform.position-=direction.normalized*speed*Time.deltaTime;
    }

    public void PassObstacle(){
        transform.position+=transform.up*speed*Time.deltaTime;
    }

    public void CheckMoveType()
    {
        switch (gameType)
        {
            case GameType.Network:
                if (MissionEnd.civilianExists)
                {
                    CheckTargetEvent += CivilianNetworkType;
                }
                else
                {
                    if (missionGoal == MISSION.PROTECTSHRINE)
                        CheckTargetEvent += ProtectShrineType;
                    else
                        CheckTargetEvent += NetworkType;
                }
                break;
            case GameType.General:
                if (MissionEnd.civilianExists)
                {
                    CheckTargetEvent += CivilianUsualType;
                }
                else
                {
                    if (missionGoal == MISSION.PROTECTSHRINE)
                        CheckTargetEvent += ProtectShrineType;
                    else
                        CheckTargetEvent += UsualType;
                }
                break;
        }
    }

    public void MoveManager()
    {
       
        // No range is given; with no hit there is no collider, so the plain move below runs.
        RaycastHit2D hit=Physics2D.Raycast(transform.position,EnemyFront() * transform.right);
        // Raycast without a range; with no hit there is no collider (and hit.point is zero), so a
        // missing hit takes the plain move below.
        if(hit.collider!=null && Vector2.Distance(transform.position,hit.point)<=bufferDistance){
            
            // Obstacles within reach are passed by stepping up. In the shrine mission the enemy
            // stands still in front of them.
            if(hit.transform.CompareTag("SmallObject") || hit.transform.CompareTag("BigObject"))
            {
                if(missionGoal!=MISSION.PROTECTSHRINE){
                    PassObstacle();
                    TurnMoveManager();
                }
            }
            else if(hit.transform.CompareTag("Enemy") || hit.transform.CompareTag("Item"))
            {

                // Other enemies or items ahead do not block movement. Any other tag within reach
                // stops both movement and turning.
                GeneralMove();
                TurnMoveManager();
            }
        }
        else
        {
            
            GeneralMove();
            TurnMoveManager();
        }
    }

    public void TurnLeft(){
        transform.localScale=new Vector3(-Mathf.Abs(transform.localScale.x),transform.localScale.y,transform.localScale.z);
        turnLeft=false;
    }
    public void TurnRight(){
        transform.localScale=new Vector3(Mathf.Abs(transform.localScale.x),transform.localScale.y,transform.localScale.z);
        turnRight=false;
    }
    
    public void TurnMoveCheck(){
        // A zero x component leaves the facing as it is.
        if(direction.x<0){
            turnLeft=true;
        }
        if (direction.x>0){
            turnRight=true;
        }
    }
    public void TurnMoveManager(){
     
        TurnMoveCheck();
        if(turnLeft){
            TurnLeft();
        }
        if(turnRight){
            TurnRight();
        }
        
    }
    
    
    float EnemyFront()
    {
        // Returns 1 or -1; the same sign of localScale.x also aims the ray in EnemyAttack.
        return Mathf.Sign(transform.localScale.x);
    }

    [PunRPC]
    public void RePosition(Vector3 position)
    {
        transform.position=position;   
    }

    private void OnTriggerStay2D(Collider2D other){
        if(other.CompareTag("Enemy")){
            // Overlapping enemies push apart along the line between their centres.
            transform.position+=(transform.position-other.transform.position).normalized*speed*Time.deltaTime;
        }
        else if(other.CompareTag("Player")||other.CompareTag("Civilian")){
            // Against a player or civilian, the enemy steps back, opposite its facing.
            transform.position-=Mathf.Sign(transform.localScale.x)*Vector3.right*speed*Time.deltaTime;

        }
    }

  

}
