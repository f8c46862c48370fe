using System.Collections;
using UnityEngine;

/// <summary>
/// Store purchases through Ario's in-app billing. The first instance is kept across scene loads. A
/// paid result grants the product and consumes it; any other result grants nothing and tells the
/// player. skus and coinAmounts are set per product index in the inspector.
/// </summary>
public class PSBG : MonoBehaviour
{
    private static PSBG m_instance;
    public static PSBG instance
    {
        get
        {
            return m_instance;
        }
    }

    public string[] skus;
    public int[] coinAmounts;
    public string iabPublicKey;

    /// <summary>
    /// The product that makes the online charge infinite.
    /// </summary>
    public const int InfiniteChargeProduct = 6;

    private static bool isInitialized;

    private void Awake()
    {
        if (m_instance == null)
        {
            m_instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        if (m_instance == this && !isInitialized)
        {
            Ario.Result result = Ario.Init(Application.identifier, iabPublicKey);
            isInitialized = result == Ario.Result.Ok;
            Debug.Log("Ario.Init : " + result);
        }
    }

    /// <summary>
    /// A purchase from the buy panel of the menu.
    /// </summary>
    public void PProduct(int index)
    {
        SoundManager.instance.ButtonClick();
        Purchase(index, false);
    }

    /// <summary>
    /// A purchase offered inside a mission.
    /// </summary>
    public void PProductInGamePurchased(int index)
    {
        Purchase(index, true);
    }

    private void Purchase(int index, bool inGame)
    {
        if (!isInitialized)
        {
            Tell("فروشگاه در دسترس نیست", inGame);
            return;
        }
        Ario.IAB.LaunchPurchaseFlow(skus[index], Ario.SkuType.Purchase, index.ToString(), (Ario.IAB.PurchaseInvoice invoice) =>
        {
            if (invoice.result == Ario.Result.Ok && invoice.purchaseState == 0)
            {
                Grant(index);
                Ario.IAB.Consume(invoice.purchaseToken, (Ario.IAB.ConsumeInvoice consume) =>
                {
                    Debug.Log("Consume " + skus[index] + " : " + consume.result);
                });
            }
            else
            {
                Debug.Log("Purchase " + skus[index] + " : " + invoice.result);
                Tell("خرید انجام نشد", inGame);
            }
        });
    }

    private void Grant(int index)
    {
        if (index == InfiniteChargeProduct)
        {
            ScrChargeManager.Instance.Infinity = true;
        }
        else
        {
            SaveAndLoad.instance.IncreaseCoins(coinAmounts[index]);
            if (ShopManager.instance != null)
            {
                ShopManager.instance.UpdateCoins();
            }
        }
        SoundManager.instance.PurchaseDone();
    }

    private void Tell(string text, bool inGame)
    {
        if (inGame && UIManager.instance != null)
        {
            UIManager.instance.TextCome(Fa.faConvert(text), Color.red, 5);
        }
        else if (StartSceneUIManager.instance != null)
        {
            StartSceneUIManager.instance.InfoPanelDisplay(text);
        }
    }
}
