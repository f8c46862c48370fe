/*
 * Holds the in-match coin and XP counters and shows them in UI text through DOTween text tweens.
 * Awake stores the instance that woke last as the static instance, reads the game type and finds
 * the text objects, so it must run before any coins or XP are counted. Coin pickups call
 * IncreaseCoinCount, and spawners call InstantiateCoins, which creates the coins through Photon in
 * network games.
 */
using PlayFab.ClientModels;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

public class CoinUI : MonoBehaviour
{

	// instance of class
	private static CoinUI m_instance;

	public GameObject coin;


	/// <summary>
	/// Static pickup radius that coins compare their distance to the player against, outside the
	/// protect-shrine mission.
	/// </summary>
	public static float distGravity = 2.0f;
	[HideInInspector]
	public Text coinText;

	private Text courageTextCount,networkCourageTextCount;
	public ObscuredInt coinCounter = 0, xpCounter = 0;
	private DefendersOfShrine.GameType gameType;

	public object GameControl { get; private set; }

	//Since it's marked with a property it'll be public
	public static CoinUI instance
	{
		get { return m_instance; }

	}




	private void Awake()
	{
		m_instance = this;
		// Expects the coin Text to be on the second child of this object.
		coinText = transform.GetChild(1).GetComponent<Text>();
		gameType = GameController.instance.gameType;
		GetObjects();
	}


	public void IncreaseCoinCount()
	{
		coinCounter++;
		coinText.DOText(coinCounter.ToString(), .2f);
	}



	public void DecreaseCoinCount(int count)
	{
		coinCounter -= count;
		coinText.DOText(coinCounter.ToString(), .2f);
	}

	public void IncreaseXPCount(int count)
	{
		xpCounter += count;
		//update text
		courageTextCount.DOText(xpCounter.ToString(), .5f);

		//in photon game we send this data in another script therefore we need to send to there
		if (gameType == DefendersOfShrine.GameType.Network)
		{
			// Network games also pass the running total on to MissionEnd for display.
			MissionEnd.instance.DisplayXPCountForNetwork(xpCounter);

		}
	}

	public void IncreaseXPNetworkCount(int count) // Network Means Photon
	{
		networkCourageTextCount.DOText(count.ToString(), .5f);
	}


	public void InstantiateCoins(int number, Transform position)
	{


		if (gameType == DefendersOfShrine.GameType.Network)
		{
			InstantiateNetworkCoins(number, position);
			return;
		}


		for (int i = 0; i < number; i++)

		{
			// Each coin lands at a random offset within radius 2 of the given transform; for
			// example, insideUnitCircle (0.5, -0.25) gives an offset of (1, -0.5, 0).
			var pos = (Vector3)Random.insideUnitCircle * 2 + position.position;
			Instantiate(coin, pos, Quaternion.identity);
		}
	}

	public void InstantiateNetworkCoins(int number, Transform position)
	{

		for (int i = 0; i < number; i++)
		{
			var pos = (Vector3)Random.insideUnitCircle * 2 + position.position;
			PhotonNetwork.Instantiate("Coin", pos, Quaternion.identity, 0);

		}

	}

	private void GetObjects()
	{
		courageTextCount = GameObject.Find("courage-count").GetComponent<Text>();
		if (gameType == DefendersOfShrine.GameType.Network)
		{
			var parent = GameObject.Find("network-courage-parent").transform.GetChild(0);
			parent.gameObject.SetActive(true);
			networkCourageTextCount = parent.GetChild(0).GetComponent<Text>();
		}
	}



}
