/*
 * Drives a name-entry screen. On start it restores a saved name from PlayerPrefs and locks the
 * field. CallRegister then starts the Register coroutine, which posts the name to a server and,
 * when the reply starts with '0', stores it and loads scene 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Registration : MonoBehaviour
{

	public InputField nameField;

	public Button submitButton;

	private bool hasAddress;
	private string address;


	// Start is called before the first frame update
	void Start()
	{
		if (PlayerPrefs.HasKey("address"))
		{
			Debug.Log("Has address");
			hasAddress = true;
			address = PlayerPrefs.GetString("address");
			// The field now shows the greeting, so CallRegister must keep the stored address
			// rather than reading this text.
			nameField.text = "Welcome back, " + address;
			nameField.interactable = false;
		}
		else
		{
			hasAddress = false;
		}
	}

	public void CallRegister()
	{
		if (!hasAddress)
		{
			address = nameField.text;
		}

		StartCoroutine(Register());
	}

	IEnumerator Register()
	{
		WWWForm form = new WWWForm();
		form.AddField("name", address);
		WWW req = new WWW("http://orbit-server.example/orbitmmo/login.php", form);
		yield return req;
		Debug.Log(req.text);
		if (!string.IsNullOrEmpty(req.text) && req.text[0] == '0')
		{
			PlayerPrefs.SetString("address", address);
			PlayerPrefs.Save();
			SceneManager.LoadScene(1);
		}
	}

	public void VerifyInputs()
	{
		// Submit stays disabled until the field holds at least five characters.
		submitButton.interactable = (nameField.text.Length >= 5);
	}
}
