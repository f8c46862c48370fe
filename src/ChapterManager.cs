/*
 * Drives a chapter map that is swiped sideways. Chapter k is parked at local x 1952 - 300k, and
 * one dot per chapter in circleShine is lit for the current chapter j. Drags follow the pointer
 * and, on release, either step one chapter or snap back, while the other public calls tween
 * straight to a chapter. isMoving blocks dragging until each 0.25-second tween ends.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ChapterManager : MonoBehaviour { 

	//Singleton
	private static ChapterManager m_instance;

	public static ChapterManager instance {

		get{ 
			return m_instance;
		}

	}

	public GameObject[] circleShine;

	private float mapWidth;
	private float xPos;
	private float offset;

	int xvalue = 1952;

	private int j;

	private bool isMoving;
	private bool isDragging;

	private void Awake (){

		m_instance = this;

		xPos = transform.localPosition.x;
		mapWidth = transform.GetChild (0).GetComponent<RectTransform> ().rect.width;
	}

	private void Start (){

		InitializingCircleIndex ();

	}

	public void OnBeginDrag (){
		
		if (!isMoving && !isDragging) {

			isDragging = true;

			xPos = transform.localPosition.x;

			// Keeps the map's gap to the pointer so the map doesn't jump to the cursor when the
			// drag starts.
			offset = xPos - Input.mousePosition.x;
		
		}
	}

	public void OnDrag (){
		
		if (!isMoving && isDragging) {

			Vector2 dragPosition = Input.mousePosition;

			transform.localPosition = new Vector3 (offset + dragPosition.x , transform.localPosition.y , transform.localPosition.z);

		}
	}

	public void OnEndDrag (){

		if (isDragging) {

			isMoving = true;

			isDragging = false;

			// A drag of at least a quarter of mapWidth in either direction steps one chapter;
			// anything shorter tweens back to xPos, the position where the drag began.
			if (DeltaX () >= (mapWidth / 4)) { // LeftToRight
				
				xPos = Mathf.Clamp (xPos - mapWidth, ((xvalue) - (300 * (circleShine.Length - 1))), xvalue);

				circleShine [j].gameObject.SetActive (false);

				j = Mathf.Clamp (j + 1, 0, circleShine.Length - 1);

				circleShine [j].gameObject.SetActive (true);

			} else if (DeltaX () <= -(mapWidth / 4)) { // RightToLeft
				
				xPos = Mathf.Clamp (xPos + mapWidth, ((xvalue) - (300 * (circleShine.Length - 1))), xvalue);

				circleShine [j].gameObject.SetActive (false);

				j = Mathf.Clamp (j - 1, 0, circleShine.Length - 1);

				circleShine [j].gameObject.SetActive (true);

			}

			transform.DOLocalMoveX (xPos , 0.25f, false).SetEase (Ease.InOutQuad).OnComplete (() => {
				isMoving = false;
			});
		}
	}

	private float DeltaX(){

		return xPos - transform.localPosition.x;

	}


	public void ArrayEqualNumber(GameObject gameObject){

		isMoving = true;

		for (int i = 0; i < circleShine.Length; i++) {

			if(gameObject == circleShine[i]){

				circleShine [i].SetActive (true);

				j = i;

			}else{

				circleShine [i].SetActive (false);

			}
		}

		transform.DOLocalMoveX (((xvalue) - (300 * j)), 0.25f, false).SetEase (Ease.InOutQuad).OnComplete (() => {
			isMoving = false;
		});
	}

	private void InitializingCircleIndex(){

		// Three levels share a dot: levels 1 to 3 give j 0, level 4 gives 4/3 = 1, and level 6
		// gives 6/3 - 1 = 1.
		int index = (int)SaveAndLoad.instance.gameLevel ; 

		if (index % 3 == 0) {

			j = (index / 3) - 1;

		} else {

			j = (index / 3);

		}

		circleShine [j].SetActive (true);

	}

	public void ChapterCome (int x){

		isMoving = true;

		// The lit dot and j follow the map to chapter x.
		circleShine [j].SetActive (false);

		j = x;

		circleShine [j].SetActive (true);

		transform.DOLocalMoveX (((xvalue) - (300 * x)), 0.25f, false).SetEase (Ease.InOutQuad).OnComplete (() => {
			isMoving = false;
		});

	}

	/// <summary>
	/// The local j hides the field. The loop returns the first chapter that is closer to x than the
	/// next one; for x 1700, chapter 0 is 252 away and chapter 1 is 48 away, then chapter 2 is 348
	/// away, so 1 is returned.
	/// </summary>
	public int NearestChapter (float x){

		int j = 0;

		for (int i = 0; i < 11; i++) {
			
			float x1 = Mathf.Abs (x - ((xvalue) - (300 * i)));
			float x2 = Mathf.Abs (x - ((xvalue) - (300 * (i + 1))));

			if (x1 < x2) {

				j = i;
				break;

			} else {

				j = i + 1;
			}
		} // end of for

		return j;
	}
}
