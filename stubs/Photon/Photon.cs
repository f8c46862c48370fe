// Stand-in for Photon PUN classic: a game server and its client are not rebuilt. One client in
// one process: connect, join a random room or create one (this client is then master), callbacks
// on later frames, Instantiate by the prefab names the host registered, RPC to All runs the
// [PunRPC] method here and to Others reaches nobody. PhotonNetwork.StandIn lets the host or a test
// bring a second player in, take it away, or offer an open room to join.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)] public class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }
public enum PhotonLogLevel { ErrorsOnly, Informational, Full }
public class TypedLobby { }

public class PhotonPlayer
{
    public int ID { get; }
    public string NickName { get; set; }
    public bool IsMasterClient { get; internal set; }
    public PhotonPlayer(int id, string name) { ID = id; NickName = name; }
    public override string ToString() => "#" + ID.ToString("00") + " '" + NickName + "'" + (IsMasterClient ? "(master)" : "");
}

public class RoomOptions { public byte MaxPlayers; public bool IsVisible = true; public bool IsOpen = true; }

public class Room
{
    public string Name { get; internal set; }
    public int MaxPlayers { get; set; }
    public int PlayerCount => PhotonNetwork.playerList.Length;
}

public struct PhotonMessageInfo
{
    public PhotonPlayer sender;
    public PhotonView photonView;
    public double timestamp;
    public override string ToString() => "[PhotonMessageInfo: Sender='" + sender + "' PhotonView=" + photonView?.name + "]";
}

public class PhotonView : MonoBehaviour
{
    public int viewID;
    internal int ownerId;
    public bool isMine => ownerId != 0 ? ownerId == PhotonNetwork.player.ID : (PhotonNetwork.isMasterClient || !PhotonNetwork.connected);
    /// <summary>
    /// This gives null for any owner but the local player, while PUN's owner returns the player
    /// whose ID the view holds, remote players included.
    /// </summary>
    public PhotonPlayer owner => ownerId == PhotonNetwork.player.ID ? PhotonNetwork.player : null;

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered) { PhotonNetwork.sentToOthers.Add(methodName); return; }
        if (target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient) { PhotonNetwork.sentToOthers.Add(methodName); return; }
        // Buffered and ViaServer targets run like All: nothing is kept for players who join later,
        // whereas PUN keeps buffered RPCs for them.
        var info = new PhotonMessageInfo { sender = PhotonNetwork.player, photonView = this, timestamp = Time.time };
        bool found = false;
        foreach (var mb in gameObject.GetComponents<MonoBehaviour>())
        {
            var m = Reflect.Method(mb.GetType(), methodName);
            if (m == null || m.GetCustomAttributes(typeof(PunRPC), true).Length == 0) continue;
            found = true;
            var ps = m.GetParameters();
            var args = parameters ?? new object[0];
            if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo)) args = args.Concat(new object[] { info }).ToArray();
            var r = m.Invoke(mb, args);
            if (r is IEnumerator e) mb.StartCoroutine(e);
        }
        if (!found) Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) property!");
    }
}

namespace Photon
{
    public class PunBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
        public virtual void OnConnectedToPhoton() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnFailedToConnectToPhoton(object cause) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }
    }
}

public static class PhotonNetwork
{
    static readonly Queue<Action> pending = new Queue<Action>();
    internal static readonly List<string> sentToOthers = new List<string>();
    static PhotonPlayer remote;
    static bool remoteRoomOpen;
    static int lastViewId;

    public static PhotonLogLevel logLevel;
    public static bool autoJoinLobby = true;
    public static bool automaticallySyncScene;
    public static string gameVersion;
    public static PhotonPlayer player { get; private set; } = new PhotonPlayer(1, "");
    public static string playerName { get => player.NickName; set => player.NickName = value; }
    public static bool connected { get; private set; }
    public static bool inRoom => room != null;
    public static Room room { get; private set; }
    public static bool isMasterClient => inRoom && player.IsMasterClient;
    public static PhotonPlayer[] playerList => !inRoom ? new PhotonPlayer[0] : remote == null ? new[] { player } : new[] { player, remote };

    static PhotonNetwork()
    {
        Host.OnFrame += () => { int n = pending.Count; for (int i = 0; i < n; i++) pending.Dequeue()(); };
        Host.OnReset += () => { pending.Clear(); sentToOthers.Clear(); remote = null; remoteRoomOpen = false; connected = false; room = null; player = new PhotonPlayer(1, ""); lastViewId = 0; };
    }

    static void Later(Action a) => pending.Enqueue(a);
    static void Callback(string name, params object[] args)
    {
        foreach (var go in Host.Objects)
            foreach (var mb in go.GetComponents<UnityEngine.MonoBehaviour>())
            {
                var m = Reflect.Method(mb.GetType(), name);
                if (m != null && m.GetParameters().Length == args.Length) Host.Guard(() => m.Invoke(mb, args));
            }
    }

    public static bool ConnectUsingSettings(string version)
    {
        gameVersion = version;
        Later(() =>
        {
            connected = true;
            Callback("OnConnectedToPhoton");
            if (autoJoinLobby) Callback("OnJoinedLobby"); else Callback("OnConnectedToMaster");
        });
        return true;
    }

    public static bool JoinRandomRoom()
    {
        if (!connected) return false;
        Later(() =>
        {
            if (!connected) return;
            if (remoteRoomOpen)
            {
                remoteRoomOpen = false;
                remote = new PhotonPlayer(2, "Player") { IsMasterClient = true };
                player.IsMasterClient = false;
                room = new Room { Name = "remote-room", MaxPlayers = 2 };
                Callback("OnJoinedRoom");
            }
            else Callback("OnPhotonRandomJoinFailed", new object[] { new object[] { (short)32760, "No match found" } });
        });
        return true;
    }

    /// <summary>
    /// IsVisible, IsOpen and lobby are ignored here; PUN sends them to the server, which then hides
    /// or closes the room to other clients.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby lobby)
    {
        if (!connected) return false;
        Later(() =>
        {
            if (!connected) return;
            player.IsMasterClient = true;
            room = new Room { Name = roomName ?? Guid.NewGuid().ToString(), MaxPlayers = options?.MaxPlayers ?? 0 };
            Callback("OnCreatedRoom");
            Callback("OnJoinedRoom");
        });
        return true;
    }

    public static void Disconnect()
    {
        if (!connected) return;
        bool hadRoom = inRoom;
        connected = false; room = null; remote = null; player.IsMasterClient = false;
        Later(() => { if (hadRoom) Callback("OnLeftRoom"); Callback("OnDisconnectedFromPhoton"); });
    }

    /// <summary>
    /// group is ignored, and only connected is checked, so this works outside a room; PUN logs an
    /// error and returns null unless the client is in a room.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        var prefab = Host.Prefab(prefabName);
        if (prefab == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)"); return null; }
        if (!connected) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: Disconnected"); return null; }
        return Spawn(prefab, position, rotation, player);
    }

    static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, PhotonPlayer owner)
    {
        // As PUN does, the views of the blueprint get their owner and id before the copy, so they hold in Awake.
        var views = prefab.GetComponentsInChildrenAll<PhotonView>().ToList();
        foreach (var v in views) { v.ownerId = owner.ID; v.viewID = owner.ID * 1000 + ++lastViewId; }
        GameObject go;
        try { go = UnityEngine.Object.Instantiate(prefab, position, rotation); }
        finally { foreach (var v in views) { v.ownerId = 0; v.viewID = 0; } }
        var info = new PhotonMessageInfo { sender = owner, photonView = go.GetComponent<PhotonView>(), timestamp = Time.time };
        go.SendMessage("OnPhotonInstantiate", info);
        return go;
    }

    static IEnumerable<T> GetComponentsInChildrenAll<T>(this GameObject go)
    {
        foreach (var c in go.GetComponents<T>()) yield return c;
        foreach (Transform child in go.transform) foreach (var c in child.gameObject.GetComponentsInChildrenAll<T>()) yield return c;
    }

    /// <summary>
    /// This destroys only the local object and does not check ownership; PUN's Destroy also removes
    /// the object on the other clients and refuses views that this client may not destroy.
    /// </summary>
    public static void Destroy(PhotonView view) { if (view != null) UnityEngine.Object.Destroy(view.gameObject); }
    public static void Destroy(GameObject go) { if (go != null) UnityEngine.Object.Destroy(go); }

    /// <summary>Stand-in only: what the other end of the network would do.</summary>
    public static class StandIn
    {
        /// <summary>A second player joins this client's room (OnPhotonPlayerConnected on a later frame).</summary>
        public static void PartnerJoins(string name = "Partner")
        {
            Later(() =>
            {
                if (!inRoom || remote != null) return;
                remote = new PhotonPlayer(2, name);
                Callback("OnPhotonPlayerConnected", remote);
            });
        }
        /// <summary>The second player leaves (OnPhotonPlayerDisconnected on a later frame).</summary>
        public static void PartnerLeaves()
        {
            Later(() =>
            {
                if (remote == null) return;
                var who = remote; remote = null;
                if (who.IsMasterClient) player.IsMasterClient = true;
                Callback("OnPhotonPlayerDisconnected", who);
            });
        }
        /// <summary>The partner's client instantiates a networked prefab (its own player, say): the copy appears here, not owned by this client.</summary>
        public static void PartnerInstantiates(string prefabName, Vector3 position)
        {
            Later(() =>
            {
                var prefab = Host.Prefab(prefabName);
                if (remote == null || prefab == null) { Debug.LogError("partner cannot instantiate " + prefabName); return; }
                Spawn(prefab, position, Quaternion.identity, remote);
            });
        }
        /// <summary>The room's master (the other player) loads a scene; with automaticallySyncScene this client follows.</summary>
        public static void MasterLoadsScene(int buildIndex)
        {
            Later(() => { if (inRoom && !player.IsMasterClient && automaticallySyncScene) UnityEngine.SceneManagement.SceneManager.LoadScene(buildIndex); });
        }
        /// <summary>Another player's open room exists, so the next JoinRandomRoom joins it and that player is master.</summary>
        public static void OpenRoomElsewhere() { remoteRoomOpen = true; }
        /// <summary>The names of RPCs sent to the other players (they reach nobody here).</summary>
        public static IReadOnlyList<string> SentToOthers => sentToOthers;
    }
}
