using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The mission's input for the player: moves GameController.player from the Horizontal and
/// Vertical axes at speed (set per character by PlayerHealth), turns it the way it moves, and hands
/// the attack and shoot buttons of UIManager on to Player.
/// </summary>
public class PlayerInput : MonoBehaviour
{
    public static float speed = 3f;
    private int moveState = -1;

    private void Start()
    {
        UIManager.instance.attackButton.onClick.AddListener(() =>
        {
            if (GameController.playerClass != null)
                GameController.playerClass.PlayerAttackDagger();
        });
        EventTrigger trigger = UIManager.instance.shootButton.gameObject.AddComponent<EventTrigger>();
        AddTrigger(trigger, EventTriggerType.PointerDown, () => GameController.playerClass.ShotPointerDown());
        AddTrigger(trigger, EventTriggerType.PointerUp, () => GameController.playerClass.ShotPointerUp());
    }

    private void AddTrigger(EventTrigger trigger, EventTriggerType type, System.Action action)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = type;
        entry.callback.AddListener(data =>
        {
            if (GameController.playerClass != null && !GameController.gameIsFinished)
                action();
        });
        trigger.triggers.Add(entry);
    }

    private void Update()
    {
        if (GameController.player == null || GameController.playerClass == null || GameController.gameIsFinished || GameController.gamePause)
            return;
        Vector3 direction = new Vector3(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"), 0);
        Transform player = GameController.player;
        player.position += direction * speed * Time.deltaTime;
        if (direction.x < 0)
            player.localScale = new Vector3(-Mathf.Abs(player.localScale.x), player.localScale.y, player.localScale.z);
        else if (direction.x > 0)
            player.localScale = new Vector3(Mathf.Abs(player.localScale.x), player.localScale.y, player.localScale.z);

        // 0 idle, 1 moving sideways, 2 moving only up or down; animations change only on a change.
        int state = direction.x != 0 ? 1 : direction.y != 0 ? 2 : 0;
        if (state == moveState)
            return;
        moveState = state;
        if (state == 1)
            GameController.playerClass.PlayerMoveAnim();
        else if (state == 2)
            GameController.playerClass.PlayerMoveUpAnim();
        else
            GameController.playerClass.PlayerIdleAnim();
    }
}
