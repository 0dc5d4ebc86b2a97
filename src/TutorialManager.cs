using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Queues tutorials and shows them one at a time on the scene's tutorial panel. A tutorial counts
/// as shown once it starts: the flag is the scenario row named after it (TB_Local_ScenarioInfo,
/// CurrProcess 1), so it is kept in the database and its backups. The panel ends a tutorial with
/// GoToNextTutorial; where the scene has no tutorial panel, nothing can be shown and the next
/// one follows at once.
/// </summary>
public class TutorialManager : MonoBehaviour {
	public static TutorialManager instance { get; private set; }

	/// <summary>
	/// Stage number to the tutorial queued when that stage starts.
	/// </summary>
	public Dictionary<string, Tutorial> stageStartTutorials = new Dictionary<string, Tutorial>();

	public Tutorial currentTutorial { get; private set; }

	private Queue<Tutorial> tutorialQueue = new Queue<Tutorial>();

	void Awake() {
		instance = this;
	}

	/// <summary>
	/// Queues a tutorial not yet shown, once.
	/// </summary>
	public void InitTutorial(Tutorial tutorial) {
		if (tutorial == currentTutorial || tutorialQueue.Contains(tutorial) || CheckTutorialShown(tutorial))
			return;
		tutorialQueue.Enqueue(tutorial);
	}

	/// <summary>
	/// Shows the next queued tutorial unless one is showing.
	/// </summary>
	public void StartTutorial() {
		if (currentTutorial != Tutorial.None)
			return;
		while (tutorialQueue.Count > 0) {
			Tutorial next = tutorialQueue.Dequeue();
			if (CheckTutorialShown(next))
				continue;

			currentTutorial = next;
			Scenario flag = StoryManager.instance.GetTutorialScenario(next);
			if (flag != null) {
				flag.currProcess = 1;
				DataManager.instance.UpdateScenario(flag);
			}
			Debug.Log("[TutorialManager] tutorial " + next);

			if (UITutorial.instance != null)
				UITutorial.instance.gameObject.SetActive(true);
			else
				GoToNextTutorial();
			return;
		}
	}

	/// <summary>
	/// Ends the tutorial showing, if any, and starts the next queued one.
	/// </summary>
	public void GoToNextTutorial() {
		if (currentTutorial != Tutorial.None) {
			currentTutorial = Tutorial.None;
			if (UITutorial.instance != null)
				UITutorial.instance.gameObject.SetActive(false);
		}
		StartTutorial();
	}

	public bool CheckTutorialShown(Tutorial tutorial) {
		Scenario flag = StoryManager.instance.GetTutorialScenario(tutorial);
		return flag != null && flag.currProcess > 0;
	}
}
