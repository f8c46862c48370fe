using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The charge that an online co-op request spends. The charge and the infinite flag are saved, so
/// every scene's instance reads the same values; the last instance to run Awake is Instance.
/// </summary>
public class ScrChargeManager : MonoBehaviour
{
    private static ScrChargeManager m_instance;
    public static ScrChargeManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    public int maxCharge = 3;
    public Text chargeText;

    private void Awake()
    {
        m_instance = this;
        if (!ObscuredPrefs.HasKey("charge"))
        {
            SaveCharge(maxCharge);
        }
        DisplayCharge();
    }

    public int Charge
    {
        get
        {
            return ObscuredPrefs.GetInt("charge");
        }
    }

    /// <summary>
    /// Set by buying product 6; from then on a request never runs out of charge.
    /// </summary>
    public bool Infinity
    {
        get
        {
            return ObscuredPrefs.GetInt("chargeInfinity") == 1;
        }
        set
        {
            ObscuredPrefs.SetInt("chargeInfinity", value ? 1 : 0);
            ObscuredPrefs.Save();
            DisplayCharge();
        }
    }

    /// <summary>
    /// Spends one charge. False when the charge is empty.
    /// </summary>
    public bool SubtractCharge()
    {
        if (Infinity)
            return true;
        if (Charge <= 0)
            return false;
        SaveCharge(Charge - 1);
        return true;
    }

    /// <summary>
    /// Gives back the charge of a request that ended without a match.
    /// </summary>
    public void ReturnCharge()
    {
        if (!Infinity && Charge < maxCharge)
            SaveCharge(Charge + 1);
    }

    public void FullCharge()
    {
        SaveCharge(maxCharge);
    }

    /// <summary>
    /// True while there is room to fill.
    /// </summary>
    public bool CheckIsFreeCharge()
    {
        return !Infinity && Charge < maxCharge;
    }

    private void SaveCharge(int charge)
    {
        ObscuredPrefs.SetInt("charge", charge);
        ObscuredPrefs.Save();
        DisplayCharge();
    }

    private void DisplayCharge()
    {
        if (chargeText != null)
            chargeText.text = Infinity ? "∞" : Charge + "/" + maxCharge;
    }
}
