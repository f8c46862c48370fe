using UnityEngine;

public class ExpAction : MonoBehaviour
{



	private void OnEnable()
	{
		// Each enable shows it for 1.5 seconds, rising 2 units per second, then hides it and
		// resets it to its parent's origin.
		Invoke("Return",1.5f);
	}

	// Update is called once per frame
	void Update ()
		{
			if (gameObject.activeSelf)
				transform.position += Vector3.up * 2f * Time.deltaTime;
		}

	void Return()
	{

		gameObject.SetActive(false);

		//return last position
		transform.localPosition = Vector3.zero;
		CancelInvoke("Return");
	}
}
