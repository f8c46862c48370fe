/*
 * Captures the current screen as a PNG in the persistent data folder. Outside the editor, it hands
 * the file to an Android ACTION_SEND intent along with text that includes
 * SaveAndLoad.instance.scoreCount. GameShare starts the coroutine only while isProcessing is
 * false, so repeated taps do not start overlapping captures.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DefendersOfShrine;
using UnityEngine;

public class Share : MonoBehaviour
{

    /// <summary>
    /// Stays true from the start of ShareScreenshot until the share activity has been started.
    /// </summary>
    bool isProcessing;
    public void GameShare()
    {
        if (!isProcessing)
            StartCoroutine(ShareScreenshot());
    }

    public IEnumerator ShareScreenshot()
    {
        Debug.Log("ifydgviuhv");

        isProcessing = true;
        // ReadPixels reads the current render target, so the capture waits for the end of the
        // frame, after rendering is done.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        // Copies the full screen into an RGB24 texture. The texture is encoded to PNG before it is
        // destroyed, so the bytes stay valid.
        Texture2D screenShotTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        screenShotTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenShotTexture.Apply();
        byte[] dataToSave = screenShotTexture.EncodeToPNG();
        Destroy(screenShotTexture);
        // The file name uses local time to the second, so two shares within the same second write
        // to the same file.
        string destination = Path.Combine(Application.persistentDataPath, System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
        Debug.Log("ifydgviuhv 2");

        File.WriteAllBytes(destination, dataToSave);

        // In the editor, the PNG is still written but no intent is sent.
        if (!Application.isEditor)
        {
            Debug.Log("ifydgviuhv 3");
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);

            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            string customTxt = string.Empty;

            // A market type not listed here leaves customTxt empty, so the intent's text extra is
            // an empty string.
            switch (GameController.instance.marketType)
            {
                case DefendersOfShrine.MarketType.bazaar:
                    customTxt = "بازی مدافعان آزادی \n  پیشنهاد میکنم حتما دانلود کنید\n \n : شجاعت کسب شده من\n"+SaveAndLoad.instance.scoreCount +"\n https://cafebazaar.ir/app/ir.Evlenor.FreedomFighters/?l=fa";
                    break;
                case DefendersOfShrine.MarketType.myket:
                    customTxt = "بازی مدافعان آزادی \n پیشنهاد میکنم حتما دانلود کنید\n \n : شجاعت کسب شده من\n" + SaveAndLoad.instance.scoreCount + "\nhttps://myket.ir/app/ir.Evlenor.FreedomFighters";
                    break;
                case DefendersOfShrine.MarketType.ario:
                    customTxt = "بازی مدافعان آزادی \n پیشنهاد میکنم حتما دانلود کنید\n \n : شجاعت کسب شده من\n" + SaveAndLoad.instance.scoreCount + "\nhttps://myket.ir/app/ir.Evlenor.FreedomFighters";
                    break;
                case DefendersOfShrine.MarketType.iranapps:
                    customTxt = "بازی مدافعان آزادی \n پیشنهاد میکنم حتما دانلود کنید\n \n : شجاعت کسب شده من\n" + SaveAndLoad.instance.scoreCount + "\nhttps://myket.ir/app/ir.Evlenor.FreedomFighters";
                    break;
            }
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), customTxt);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "SUBJECT");
            intentObject.Call<AndroidJavaObject>("setType", "image/jpeg");
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            // The share activity is started from Unity's current activity. isProcessing is cleared
            // right after this call, not when the user finishes sharing.
            currentActivity.Call("startActivity", intentObject);
        }
        isProcessing = false;
    }
}
