/*
 * Collects the username, email and password from input fields, echoes the username and email into
 * Text labels through faConvert, and sends them to PlayFabManager to register or log in.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InputFieldManager : MonoBehaviour {


	public Text emailText;
	public Text usernameText;

	private string username;
	private string password;
	private string email;

	public void InputUsername (string input)
	{
		username = input;
		usernameText.text = username.faConvert ();
	}

	public void InputEmail(string input)
	{
		email = input ;
		emailText.text = email.faConvert ();
	}

	public void InputPassword (string input)
	{
		password = input;
	}

	public void SignIn ()
	{
		// An empty username stops here, before any click sound or server call.
		if (string.IsNullOrEmpty (username)) {
			return;
		}
		SoundManager.instance.ButtonClick ();
		// The address sent is the username plus a fixed domain, and the username also fills the
		// last argument.
		PlayFabManager.instance.Registaration (username, username + "@gmail.com", password, username); //connect app to server
		StartSceneUIManager.instance.LoadingDisplay (1);
	}

	public void LogIn()
	{
		if (string.IsNullOrEmpty (username)) {
			return;
		}
		SoundManager.instance.ButtonClick ();
		PlayFabManager.instance.LoginUserName (username, password); // get game account data from playfab, where the coins and game amounts are
		StartSceneUIManager.instance.LoadingDisplay (1);
	}
}
