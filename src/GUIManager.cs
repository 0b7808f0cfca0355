/*
 * Runs a Unity menu screen that keeps the saved level and the active character in PlayerPrefs.
 * Start passes each level button through Unlocked once, which records the buttons the saved level
 * opens. Later clicks call Unlocked again: a recorded button stores its character and loads the
 * next scene, while a locked one moves the requirement label onto itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIManager : MonoBehaviour
{
	void Start()
	{
		showLevel = PlayerPrefs.GetInt(showLevelKey);
		lvl = PlayerPrefs.GetInt(lvlKey);
		
		// An empty key falls back to "char1" as the active character.
		if(PlayerPrefs.GetString("playerAct") == string.Empty)
		{
			PlayerPrefs.SetString("playerAct","char1");
		}

		foreach(GameObject button in btnList)
		{
			Unlocked(button);
		}
		Time.timeScale = 1;
		
		if(showLevel == 1)
		{
			playBtn.SendMessage("OnClick");
			// The flag is cleared so that only a return through Menu reopens the play panel.
			PlayerPrefs.SetInt(showLevelKey,0);
		}
	}
	void Update()
	{
		lvlLabel.text = "Level " + lvl.ToString();

		foreach(GameObject button in btnList)
		{
			// Assigning with = keeps exactly one Unlocked handler per button, even though it runs
			// every frame.
			UIEventListener.Get(button).onClick = Unlocked;
		}
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			quitBtn.SendMessage("OnClick");
		}
	}
	void Unlocked(GameObject btn)
	{
		// With lvl 3, button "3" unlocks and "4" does not, and "0" always unlocks. int.Parse
		// throws on a button name that is not numeric.
		if(UnlockedCheck(btn))
		{
			EnableBtn(btn);
		}
		else if(lvl >= int.Parse(btn.name) || int.Parse(btn.name) == 0 )
		{
			unlockedList.Add(btn.name);
			GameObject lockIcon = GameObject.Find(btn.name + "Lock");
			if(lockIcon != null)
			{
				lockIcon.SetActive(false);
			}
		}
		else
		{
			requireLabel.transform.position = btn.transform.position;
			requireLabel.text = "Require level " +btn.name;
		}
		Debug.Log(btn.name + " clicked.");
	}

	bool UnlockedCheck(GameObject btn)
	{
		foreach(string v in unlockedList)
		{
			if(v == btn.name)
			{
				// Button "2" stores "char2".
				PlayerPrefs.SetString("playerAct","char"+btn.name);
				PlayerPrefs.Save();
				return true;
			}
		}
		return false;
	}
	void EnableBtn(GameObject btn)
	{
		// The btn argument is ignored, so every unlocked button loads the same next scene.
		Application.LoadLevel(Application.loadedLevel + 1);
	}
	public void Quit()
	{
		Application.Quit();
	}
	public void More()
	{
		Application.OpenURL("http://www.windowsphone.com/en-US/store/publishers?publisherId=Example%2BPublisher");
	}
	public void TweenHack(TweenColor obj,UILabel label)
	{
		obj.ResetToBeginning();
		obj.PlayForward();
		
		
		// The hint text alternates on each call.
		switch(hintIndex)
		{
		case 0:
			label.text = "Tap to continue";
			hintIndex++;
			break;
			
		case 1:
			label.text = "Back key to exit";
			hintIndex = 0;
			break;
		}
	}
	public void Unpause(GameObject obj)
	{
		Time.timeScale = 1;
		obj.SetActive(false);
		bm = GetComponent<BubbleManager>();
		StartCoroutine(bm.Delay());
	}
	public void Back()
	{
		Application.LoadLevel(Application.loadedLevel - 1);
	}
	public void Menu()
	{
		PlayerPrefs.SetInt(showLevelKey,1);
		Application.LoadLevel(Application.loadedLevel - 1);
	}
	[HideInInspector]
	public List<GameObject> btnList;
	[HideInInspector]
	public string lvlKey;
	[HideInInspector]
	public int lvl;
	public UILabel lvlLabel;
	public UILabel requireLabel;
	public GameObject quitBtn;
	BubbleManager bm;
	public GameObject playBtn;
	//INVISIBLE
	int showLevel;
	string showLevelKey = "showLevel";
	int hintIndex;
	List<string> unlockedList = new List<string>();
}
