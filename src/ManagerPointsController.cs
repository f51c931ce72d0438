/*
 * Animates the top bar's manager-points text and fill width from a start value to an end value
 * over two seconds, driven from OnGUI while a transition is active. A level change plays in two
 * passes: first the bar fills up to the old level's threshold, then the level-up screen is
 * requested, the level label changes, an analytics event is sent, and a second pass runs for the
 * new level. Only one transition runs at a time; further requests are printed and dropped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class ManagerPointsController : MonoBehaviour
{
	private int managerPointsStart;

	private int managerPointsEnd;

	private int managerPointsAnimEnd;

	private int pointsNextLevel;

	private string pointsAppend;

	private int managerLevelStart = 1;

	private int managerLevelEnd = 1;

	private Text managerLevelText;

	private Text managerPointsText;

	private RectTransform managerPointsBarOuter;

	private RectTransform managerPointsBarInner;

	private bool transitionInProgress;

	private float fullWidth;

	private float progressChunkWidth;

	private float t;

	private float animateTime;

	private void Awake()
	{
		managerLevelText = GameObject.Find("TopBarLevelText").GetComponent<Text>();
		managerPointsText = GameObject.Find("TopBarPointsText").GetComponent<Text>();
		managerPointsBarOuter = GameObject.Find("TopBarLevelPanel").GetComponent<RectTransform>();
		managerPointsBarInner = GameObject.Find("TopBarLevelInner").GetComponent<RectTransform>();
	}

	/// <summary>
	/// OnGUI can run more than once per frame, once for each GUI event, and every call advances t
	/// by deltaTime.
	/// </summary>
	private void OnGUI()
	{
		if (transitionInProgress)
		{
			UpdateManagerPoints();
		}
	}

	public void SetManagerPoints(int level, int points)
	{
		managerLevelStart = level;
		managerPointsStart = points;
		managerLevelText.text = managerLevelStart.ToString();
		StartManagerPointsTransition(points, level, 0f);
	}

	public void StartManagerPointsTransition(int endPoints, int endLevel, float time)
	{
		// The clan page is drawn when the level crosses from below 2 to 2 or higher. This check
		// runs before the busy test, so it fires even when the transition itself is rejected.
		if (endLevel != managerLevelStart && managerLevelStart < 2 && endLevel >= 2)
		{
			GameManager.Instance().DrawClanPage();
		}
		if (!transitionInProgress)
		{
			transitionInProgress = true;
			animateTime = 2f;
			t = 0f;
			managerLevelEnd = endLevel;
			managerPointsEnd = endPoints;
			pointsNextLevel = Util.GetNextManagerLevelXP(managerLevelStart);
			pointsAppend = " / " + pointsNextLevel;
			fullWidth = managerPointsBarOuter.rect.width;
			// Pixels per point; for example, a width of 300 with a 150-point threshold gives 2 px,
			// so 60 points fill 120 px.
			progressChunkWidth = fullWidth / (float)pointsNextLevel;
			// With a level change, the first pass stops at the threshold, which is a full bar.
			if (managerLevelEnd != managerLevelStart)
			{
				managerPointsAnimEnd = pointsNextLevel;
			}
			else
			{
				managerPointsAnimEnd = managerPointsEnd;
			}
		}
		else
		{
			MonoBehaviour.print("A transition is already in progress for this bar");
		}
	}

	private void UpdateManagerPoints()
	{
		managerPointsText.text = Mathf.Round(Mathf.Lerp(managerPointsStart, managerPointsAnimEnd, t)) + pointsAppend;
		managerPointsBarInner.sizeDelta = new Vector2(Mathf.Lerp((float)managerPointsStart * progressChunkWidth, (float)managerPointsAnimEnd * progressChunkWidth, t), managerPointsBarInner.sizeDelta.y);
		if (t < 1f)
		{
			t += Time.deltaTime / animateTime;
			return;
		}
		// This is cleared before the restart below so that StartManagerPointsTransition accepts
		// the second pass.
		transitionInProgress = false;
		if (managerLevelEnd != managerLevelStart)
		{
			GameObject.Find("GameManager").GetComponent<GameManager>().DrawManagerLevelUpScreen(managerLevelStart);
			managerLevelStart = managerLevelEnd;
			managerLevelText.text = managerLevelStart.ToString();
			StartManagerPointsTransition(managerPointsEnd, managerLevelEnd, 0f);
			string eventName = "ManagerLevelUp";
			Dictionary<string, object> eventData = new Dictionary<string, object>();
			eventData.Add("NewLevel", managerLevelEnd);
			Analytics.CustomEvent(eventName, eventData);
		}
		// This runs after the second pass is armed, so that pass lerps between equal values and
		// holds the final points against the new level's threshold.
		managerPointsStart = managerPointsEnd;
	}
}
