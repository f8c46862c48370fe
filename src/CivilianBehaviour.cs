using UnityEngine;

/// <summary>
/// The civilian of the protect-civilian missions. Enemies hurt it; when its health runs out the
/// mission fails.
/// </summary>
public class CivilianBehaviour : MonoBehaviour
{
    public int healthBar = 100;
    private int fullHealth;
    private Transform health;

    private void Awake()
    {
        fullHealth = healthBar;
        // The health bar is the first child of the first child, as on ObjectProperty.
        health = transform.GetChild(0).GetChild(0);
        GameController.civilianClass = this;
    }

    public void DecreaseHealth(int count)
    {
        if (!GameController.gameIsFinished && !GameController.gamePause)
        {
            healthBar -= count;
            if (healthBar <= 0)
            {
                healthBar = 0;
                MissionEnd.instance.Finish(false);
            }
            ShowHealth();
        }
    }

    public void IncreaseHealth(int count)
    {
        healthBar = System.Math.Min(healthBar + count, fullHealth);
        ShowHealth();
    }

    private void ShowHealth()
    {
        health.localScale = new Vector3((float)healthBar / fullHealth, 1, 1);
    }
}
