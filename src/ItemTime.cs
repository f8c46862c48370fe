/*
 * Shows countdown fills for up to two timed items in two UI slots. ItemUseTime restarts a slot
 * that already shows the item's sprite, or else takes the first slot whose fill is empty. If both
 * slots are busy with other items, the call does nothing. When a fill reaches zero, that slot's
 * sprite goes back to uiMask.
 */
using DefendersOfShrine;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ItemTime : MonoBehaviour
{

	public static ItemTime itemTime = null;

	public Image item1, item2;
	public Sprite uiMask;
	public Image itemTime1, itemTime2;
	// Use this for initialization
	void Awake ()
	{
		// A second instance removes only this component and keeps the first one as the static
		// itemTime.
		if (itemTime == null)
		{
			itemTime = this;
		}

		else 	Destroy(this);
	}

	void Start()
	{
		// Empty fills at start mark both slots as free.
		itemTime1.fillAmount = 0;
		itemTime2.fillAmount = 0;
	}

	public void ItemUseTime(Item item, int time)
	{
		// The same item again restarts its timer: the running one is killed first, so it can't end it.
		if (item1.sprite.name.Equals(item.shape.name))
		{
			itemTime1.DOKill();
			itemTime1.fillAmount = 1;
			itemTime1.DOFillAmount(0, time).OnComplete(() =>
			{
				if (itemTime1.fillAmount == 0)
				{
					item1.sprite = uiMask;
				}
			}).Restart();
		}	
		else if (item2.sprite.name.Equals(item.shape.name))
		{
			itemTime2.DOKill();
			itemTime2.fillAmount = 1;
			itemTime2.DOFillAmount(0, time).OnComplete(() =>
			{
				if (itemTime2.fillAmount == 0)
				{
					item2.sprite = uiMask;
				}
			}).Restart();
		}	
		else if (itemTime1.fillAmount == 0)
		{
			item1.sprite = item.shape;
			itemTime1.fillAmount = 1;
			itemTime1.DOFillAmount(0, time).OnComplete(() =>
			{
				if (itemTime1.fillAmount == 0)
				{
					item1.sprite = uiMask;
				}
			}).Restart();
			
		}
		else if (itemTime2.fillAmount == 0)
		{
			item2.sprite = item.shape;
			itemTime2.fillAmount = 1;
			itemTime2.DOFillAmount(0, time).OnComplete(() =>
			{
				if (itemTime2.fillAmount == 0)
				{
					item2.sprite= uiMask;
				}
			}).Restart();

		}

	}
}
