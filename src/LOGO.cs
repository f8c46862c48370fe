/*
 * Plays a two-logo splash with DOTween colour fades while scene index 1 loads in the background.
 * The new scene may activate only after the second logo has faded to black. LogoFade drives the
 * timing, and LoadALevel holds the load until it is released.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;

public class LOGO : MonoBehaviour
{
    public Image blackPage;
    public Image marsLogo;
    public Image galbezaLogo;
    private AsyncOperation async;
    private void Start()
    {
        AnimationLogoPlay();
        StartCoroutine("LogoFade");
    }
    private void AnimationLogoPlay()
    {
        marsLogo.gameObject.SetActive(true);
    }
    IEnumerator LoadALevel(int level)
    {
        async = SceneManager.LoadSceneAsync(level);
        // Keeps the loaded scene from replacing the splash; the completion callback of the last
        // fade sets this back to true.
        async.allowSceneActivation = false;
        yield return async;
    }
    IEnumerator LogoFade()
    {
        marsLogo.DOColor(Color.white, 2);
        blackPage.DOColor(Color.white, 2);

        yield return new WaitForSeconds(2);
        marsLogo.DOColor(Color.black, 1);
        blackPage.DOColor(Color.black, 1).OnComplete(() =>
         {
             marsLogo.gameObject.SetActive(false);
         });
        // Starts the load two seconds in, so loading overlaps the rest of the splash.
        StartCoroutine("LoadALevel", 1);
        yield return new WaitForSeconds(1);
        galbezaLogo.gameObject.SetActive(true);
        galbezaLogo.DOColor(Color.white, 2);
        blackPage.DOColor(Color.black, 2);
        yield return new WaitForSeconds(2);
        galbezaLogo.DOColor(Color.black, 2).OnComplete(() =>
        {
            async.allowSceneActivation = true;
        });
    }
}
