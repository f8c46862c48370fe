/*
 * Shows a loading overlay with a progress bar, a percentage and a random tip while a scene loads
 * asynchronously. A single instance survives scene changes. Either LoadLevel resets the overlay,
 * waits 2.5 seconds, starts SceneManager.LoadSceneAsync and sets startLoading so that Update polls
 * the operation each frame. Update copies the progress into the bar and text and hides the overlay
 * once the load is done. This still works after the scene switches because the object is kept
 * through DontDestroyOnLoad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class Loading : MonoBehaviour {
	
	//Singleton
	private static Loading m_instance;

	public static Loading instance {

		get {
			return m_instance;
		}
	}


	public GameObject loadingObj;

	public Text progressText;

	public Image loadingProgress;

	public Text loadingText;

	private AsyncOperation async;

	private int progressPercent;

	private bool startLoading;


	/// <summary>
	/// Keeps the first instance and marks it to survive scene loads; any later copy destroys its
	/// own GameObject, so m_instance keeps pointing at the first one.
	/// </summary>
	private void Awake (){

		if (m_instance == null) {
	
			m_instance = this;

			DontDestroyOnLoad (gameObject);
	
		} else {
			Destroy (gameObject);
		}

	}

	/// <summary>
	/// StartCoroutine runs the coroutine up to its first yield before returning, so Reset has
	/// already shown the overlay when the tip text is picked.
	/// </summary>
	public void LoadLevel (int level){

		StartCoroutine (IELoadLevel (level));
		SetLoadingText ();
	}

	public IEnumerator IELoadLevel (int level){

		Reset ();

		yield return new WaitForSeconds (2.5f);

		// No yield lies between this line and the assignment of async, so Update never sees
		// startLoading set while this load's operation is still unassigned.
		startLoading = true;

		Debug.Log ("level : " + level);

		async = SceneManager.LoadSceneAsync (level);

		yield return async;
	}

	/// <summary>
	/// This overload returns the enumerator without starting it, so a caller must pass it to
	/// StartCoroutine. Unlike the int version, it does not pick a tip.
	/// </summary>
	public IEnumerator LoadLevel (string level){
		Debug.Log ("name level : " + level);
		Reset ();

		yield return new WaitForSeconds (2.5f);

		startLoading = true;

		async = SceneManager.LoadSceneAsync (level);

		yield return async;

	}

	private void Update (){
	
		if (startLoading) {

			// progress runs from 0 to 1; a value of 0.537 fills the bar 53.7% and shows "53%",
			// because FloorToInt rounds down.
			loadingProgress.fillAmount = async.progress;

			progressPercent = Mathf.FloorToInt (async.progress * 100);

			progressText.text = progressPercent + "%";

			if (async.isDone) {
				
				// Clearing the flag stops polling until the next load sets it again.
				startLoading = false;
				loadingObj.SetActive (false);

			}

		}

	}

	private void SetLoadingText(){

		// The int overload of Random.Range excludes its upper bound, so index falls in 0 to 40.
		int index = Random.Range (0, 41);

		switch (index) {

		case 0:
			loadingText.text = Fa.faConvert ("کسانی را که در راه خدا کشته شده اند مرده مپندار،بلکه زنده اند و نزد پروردگارشان به ایشان روزی می دهد ");
			break;
		case 1:
			loadingText.text = Fa.faConvert ("اسلحه های قویتر دشمنان رو راحتتر نابود میکنند ");
			break;
		case 2:
			loadingText.text = Fa.faConvert ("تقوا است که انسان را به اخلاص می رساند و با اخلاص درهای حکمت نیز بر قلب گشوده می شود ");
			break;
		case 3:
			loadingText.text = Fa.faConvert ("زندگی زیباست اما شهادت از آن زیبا تر است ");
			break;
		case 4:
			loadingText.text = Fa.faConvert ("با قلبي پاك نماز به جاي آوريد و با انجام فرامين مقدس اسلام، خود را به خدا نزديكتر كنيد ");
			break;
		case 5:
			loadingText.text = Fa.faConvert (" سن و سال نمیشناسند, تمام آنچه که دارند و در توانشان هست رامیگذارم تا حرم پابرجا بماند");
			break;
		case 6:
			loadingText.text = Fa.faConvert (" مدافعان حرم اسطوره های رشادت و بزرگی هستند");
			break;
		case 7:
			loadingText.text = Fa.faConvert (" سرزمین های اشغالی خط قرمز ما است. همانجایی که می\u200Cتواند معراج ما و گورستان شما باشد");
			break;

		case 8:
			loadingText.text = Fa.faConvert ("در ماموریت ها از تجهیزات جنگی استفاده کنید");
			break;

		case 9:
			loadingText.text = Fa.faConvert ("برای موفقیت در ماموریت ها از اسلحه های قوی استفاده کنید ");
			break;
		case 10:
			loadingText.text = Fa.faConvert ("شهدا همیشه زنده اند");
			break;
		case 11:
			loadingText.text = Fa.faConvert ("از کاراکتر های جدید استفاده کنید");
			break;
		case 12:
			loadingText.text = Fa.faConvert ("برای قویتر شدن در ماموریت ها کاراکتر خود را عوض کنید ");
			break;
		case 13:
			loadingText.text = Fa.faConvert ("با آپگرید کردن قدرت سلاح ها را افزایش دهید ");
			break;
		case 14:
			loadingText.text = Fa.faConvert ("با گرفتن کاراکتر هایی جدید قدرت خود را افزایش دهید ");
			break;
		
		case 15:
			loadingText.text = Fa.faConvert ("حتما با کاراکتر هایی قدرتمند به انجام ماموریت ها بروید ");
			break;
		case 16:
			loadingText.text = Fa.faConvert ("کاراکتر های جدید باعث افزایش قدرت در ماموریت ها میشوند ");
			break;
		case 17:
			loadingText.text = Fa.faConvert (" از سلاح های جدید استفاده کنید");
			break;
		case 18:
			loadingText.text = Fa.faConvert (" با آزاد کردن کاراکتر های جدید با قدرت بیشتری تروریست هارا نابود کنید");
			break;
		case 19:

			// This line and the one in case 34 are assigned as written, without passing through
			// Fa.faConvert.
			loadingText.text = "  ﻦﻴﺴﺤﻟﺍ ِﻪﻠﻟﺍ ِﺪْﺒَﻋ ﺎَﺑﺃ ﺎَﻳ َﻚْﻴَﻠَﻋ ﻡﻼﱠﺴﻟﺍ ";

			break;
		case 20:
			loadingText.text = Fa.faConvert ("  السلام عليك ياأم المصائب يازينب الكبرى ");
			break;
		case 21:
			loadingText.text = Fa.faConvert ("  از تجهیزات جنگی برای ماموریت ها استفاده کنید ");
			break;
		case 22:
			loadingText.text = Fa.faConvert (" با عوض کردن کاراکتر های جدید  افزایش قدرت خود را احساس کنید  ");

			break;
		case 24:
			loadingText.text = Fa.faConvert ("اسلحه های جدید دشمنان را راحتتر نابود میکنند");
			break;
		case 25:
			loadingText.text = Fa.faConvert ("با افزایش سطح شجاعت امتیاز خود را در لیدربرد محک بزنید");
			break;
		case 26:
			loadingText.text = Fa.faConvert ("استفاده از یار کمکی میتواند تمرین خوبی برای کسب امتیاز و نشان باشد  ");
			break;
		case 27:
			loadingText.text = Fa.faConvert ("از سلاح های جدید استفاده کنید تا قدرتتان زیاد شود  ");
			break;
		case 28:
			loadingText.text = Fa.faConvert ("کاراکتر های جدید باعث استحکام قدرت در برابر تروریست ها میشود   ");
			break;
		case 29:
			loadingText.text = Fa.faConvert (" اگر شهدای مدافع نبودند ما نیز نبودیم  ");
			break;
		case 30:
			loadingText.text = Fa.faConvert (" اگر ماموریت ها سخت هستند. حتما از سلاح ها و کاراکتر های جدید استفاده کنید  ");
			break;
		case 31:
			loadingText.text = Fa.faConvert ("با آپگرید کردن کاراکتر ها قدرت مبارزه را افزایش دهید ");
			break;
		case 32:
			loadingText.text = Fa.faConvert ("کاراکتر های قدرتمند انجام ماموریت ها را راحتتر میکنند ");
			break;
		case 33:
			loadingText.text = Fa.faConvert ("کاراکتر هایی را که دوست دارید انتخاب کنید و آن هارا آپگرید کنید");
			break;
		case 34:
			loadingText.text = "ِﺀﺍَﺮﻬﱠﺰﻟﺍ َﺔَﻤِﻃﺎَﻓ ﺎَﻳ ﺎَﻳ َﻚْﻴَﻠَﻋ ﻡﻼﱠﺴﻟﺍ";
			break;
		case 35:
			loadingText.text = Fa.faConvert (" شهادت یک افتخار است که با تقوا نسیب هر کس میشود ");
			break;
		case 36:
			loadingText.text = Fa.faConvert (" با معرفی بازی به دوستانتان از ما حمایت کنید ");
			break;
		case 37:
			loadingText.text = Fa.faConvert (" با خرید درون برنامه ای از توسعه دهنده های ایرانی حمایت کنید ");

			break;
		case 38:
			loadingText.text = Fa.faConvert (" خداوندا مرا ببخش که نتوانستیم راه شهدا را ادامه دهیم ");
			break;
		case 39:
			loadingText.text = Fa.faConvert ("  سعی کنیم در همه کار ها رضای خدا را در پیش بگیریم ");
			break;
		case 40:
			loadingText.text = Fa.faConvert (" همه چیز خداست پس به او توکل کنیم ");
			break;


		}



	
	}

	/// <summary>
	/// Makes the overlay visible again and puts the bar and text back to 0% before each load.
	/// </summary>
	private void Reset (){
		
		Debug.Log ("RESRT");

		loadingObj.SetActive (true);
		loadingProgress.fillAmount = 0;
		progressPercent = 0;
		progressText.text = progressPercent + "%";

	}

}
