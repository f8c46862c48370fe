/*
 * Keeps one persistent Photon manager that takes a player from the start scene into a two-player
 * room. Connect first probes reachability with a web request. On success, StartConnection names
 * the player, connects with the game version and starts a 30-second timer, which Update reports to
 * the start-scene UI when it runs out. On reaching the master server the client joins a random
 * room or creates one for two players. When the second player arrives, the master loads the
 * network scene, which Photon syncs to the other client. DisConnect resets the game type to
 * General.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NetworkManager : Photon.PunBehaviour
{
    static NetworkManager m_instance;
    public static NetworkManager instance { get { return m_instance; } }


    /// <summary>
    /// Set by StartConnection; cleared when the timer expires or by DisConnect.
    /// </summary>
    internal bool isConnecting = false;
    /// <summary>
    /// Arms the deadline check in Update; StartCountingTime sets it and both exit paths clear it.
    /// </summary>
    internal bool isTimer;

    float timer;

    string _room = "test";
    /// <summary>
    /// Passed to ConnectUsingSettings; Photon matches only clients that connect with the same
    /// version string.
    /// </summary>
    string _gameVersion = "v4.2.3.1";


    private void Awake()
    {
        // The first instance survives scene loads; later copies, for example from reloading the
        // start scene, destroy themselves.
        if (m_instance == null)
        {
            m_instance = this;
            DontDestroyOnLoad(gameObject);

        }
        else
        {
            Destroy(gameObject);
        }
        PhotonNetwork.logLevel = PhotonLogLevel.ErrorsOnly;
        // With the lobby off, OnConnectedToMaster rather than OnJoinedLobby starts matchmaking.
        PhotonNetwork.autoJoinLobby = false;
        // Lets the master's LoadNetworkScene move the other client into the same scene.
        PhotonNetwork.automaticallySyncScene = true;
    }
    public void Connect()
    {
        Debug.Log("Connection");
        StartCoroutine(CheckConnection(() =>
        {
            //success
            StartConnection();
        }, () =>
        {
            //failed 
            NoConnection();
        }));

    }
    public void NoConnection()
    {
        Debug.Log("NoConnection");

        StartSceneUIManager.instance.NoConnection();
    }

    public IEnumerator CheckConnection(System.Action onSuccess, System.Action onFailure)
    {
        float time = 0;
        bool success = false;
        WWW testRequest = new WWW("http://www.google.com");
        // Polls on each fixed update for up to 30 seconds, counted by adding fixedDeltaTime;
        // success needs the request to finish in time and report no error.
        while (time < 30)
        {
            yield return new WaitForFixedUpdate();
            if (testRequest.isDone)
            {
                success = true;
                break;
            }
            time += Time.fixedDeltaTime;
        }
        if (success && string.IsNullOrEmpty(testRequest.error))
        {
            onSuccess.Invoke();
        }
        else
        {
            onFailure.Invoke();
        }
        testRequest.Dispose();
        StopAllCoroutines();
    }
    private void Update()
    {
        // Fires once, 30 seconds after StartConnection, unless DisConnect cleared isTimer first;
        // joining a room does not clear it.
        if (Time.time > timer && isTimer)
        {
            StartSceneUIManager.instance.DisplayMovafaghiat();

            isConnecting = false;
            isTimer = false;

        }
    }
    private void StartCountingTime()
    {
        Debug.Log("%%Starttting");
        timer = Time.time + 30f;
        isTimer = true;

    }
    private void StartConnection()
    {
        isConnecting = true;
        StartCountingTime();
        // Only a null username falls back to "Player"; an empty one is used as it is.
        if (SaveAndLoad.instance.registrationData.username != null)
        {
            PhotonNetwork.playerName = SaveAndLoad.instance.registrationData.username;
        }
        else
        {
            PhotonNetwork.playerName = "Player";
        }
        PhotonNetwork.ConnectUsingSettings(_gameVersion);

    }
    public void DisConnect()
    {
        Debug.Log("** Disconnected Network");
        isConnecting = false;
        isTimer = false;
        // Switching back to General sends MissionEnd and other code down their offline branches.
        GameController.instance.gameType = DefendersOfShrine.GameType.General;

        PhotonNetwork.Disconnect();
    }
    




    public override void OnConnectedToPhoton()
    {
        Debug.Log("OnConnectedToPhoton   ");
    }
    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        Debug.Log("OnPhotonRandomJoinFailed : " + codeAndMsg);
        // A null name lets the server pick a unique room name; the room holds two players.
        PhotonNetwork.CreateRoom(null, new RoomOptions() { MaxPlayers = 2 }, null);


    }
    public override void OnConnectedToMaster()
    {
        Debug.Log("OnConnectedToMaster   ");


        PhotonNetwork.JoinRandomRoom();
    }
    public override void OnDisconnectedFromPhoton()
    {
        Debug.Log("OnDisconnectedFromPhoton   ");

        // Only outside the Start scene does losing the connection bring up UIManager's disconnect
        // handling.
        if (SceneManager.GetActiveScene().name != "Start")
        {
            StartCoroutine(UIManager.instance.NetworkDisconnected());
        }


    }
    public override void OnLeftLobby()
    {
        Debug.Log("OnLeftLobby   ");
    }
    public override void OnLeftRoom()
    {
        Debug.Log("OnLeftRoom   ");
    }
    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        Debug.Log("newPlayer : " + newPlayer);
        if (PhotonNetwork.isMasterClient)
        {
            Debug.Log(" newPlayer.ID " + newPlayer.ID);
            // Only the master loads the shared scene, and only once a second player is in the
            // room.
            GameController.instance.LoadNetworkScene();
        }
        else if( PhotonNetwork.playerName == "Player")
        {
            // A client that is not the master hears of a later player only; the joining client
            // itself is renamed in OnJoinedRoom.
            PhotonNetwork.playerName = "P2";
        }
    }
    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        // Any departure of the partner also disconnects this client and returns it to General
        // mode.
        DisConnect();
        Debug.Log("otherPlayer : " + otherPlayer);
        if (PhotonNetwork.isMasterClient)
        {
            DisConnect();
            
        }
        Debug.Log("OnPhotonPlayerConnected isMasterClient " + PhotonNetwork.isMasterClient);
        Debug.Log("OnPhotonPlayerDisconnected  : " + otherPlayer);
    }
    public override void OnCreatedRoom()
    {
        Debug.Log("OnCreatedRoom ");

        PhotonNetwork.room.MaxPlayers = 2;

    }
    public override void OnJoinedLobby()
    {
        Debug.Log("joined lobby");
        PhotonNetwork.room.MaxPlayers = 2;
        PhotonNetwork.JoinRandomRoom();
    }
    public override void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        Debug.Log("OnPhotonInstantiate : " + info);
    }

    public override void OnJoinedRoom()
    {
        Debug.Log("OnJoinedRoom");
        // The joining client is renamed, so two default players end up as "Player" and "P2".
        if (!PhotonNetwork.isMasterClient && PhotonNetwork.playerName == "Player")
        {
            PhotonNetwork.playerName = "P2";
        }
        // From here on MissionEnd and other code take their network branches.
        GameController.instance.gameType = DefendersOfShrine.GameType.Network;
        StartSceneUIManager.instance.ConnectionIsReady();


    }
}
