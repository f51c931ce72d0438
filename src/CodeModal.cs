/*
 * Shows a random nine-digit link code in a modal and posts it to the server as a setlinkcode
 * action. Start finds both labels, sets a 90-second countdown and then generates the code. Update
 * counts down each frame and closes the modal through ModalController once time runs out.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

public class CodeModal : MonoBehaviour
{
	Text CodeText;
	float timeLeft;
	Text Timer;

	// Use this for initialization
	void Start()
	{
		CodeText = GameObject.Find("CodeText").GetComponent<Text>();
		Timer = GameObject.Find("CountdownLabel").GetComponent<Text>();
		timeLeft = 90;
		GenerateLinkCode();
	}

	// Update is called once per frame
	void Update()
	{
		timeLeft -= Time.deltaTime;
		// Convert.ToInt32 rounds instead of truncating, so 89.6 seconds left displays as 90.
		Timer.text = System.Convert.ToInt32(timeLeft).ToString();
		if(timeLeft <= 0)
		{
			ModalController.Instance().closeModal();
		}

	}

	void GenerateLinkCode()
	{
		int code = SecureRange(100000000, 999999999);
		CodeText.text = code.ToString();
		GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
		AjaxRequest ajaxRequest = gameManager.gameObject.GetComponent<AjaxRequest>();

		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("postaction", "setlinkcode");
		parameters.Add("linkcode", code.ToString());
		ajaxRequest.Post(parameters, LinkCodeCallBack);
	}

	static int SecureRange(int min, int max)
	{
		using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
		{
			byte[] bytes = new byte[4];
			rng.GetBytes(bytes);
			uint value = System.BitConverter.ToUInt32(bytes, 0);
			// The result runs from min to max - 1, here 100000000 to 999999998, so the code always
			// has nine digits.
			return min + (int)(value % (uint)(max - min));
		}
	}

	public void LinkCodeCallBack(WWW response)
	{

	}
}
