/*
 * Drives one numbered task-group marker that appears either as a star or as a tutorial variant.
 * Init picks the variant by whether the group's starNumber is zero and must run first: it stores
 * the task group and the isTutorial flag. Every later SetActive, SetCompleted and SetProgress call
 * uses that flag to reach the one visible Item. OnStartGroup and OnEndGroup forward to the stored
 * group. Each Item skips its optional containers and fill sprite when they are unassigned.
 */
using UnityEngine;
using ME;

public class MissionsTaskGroupItem : MonoBehaviourExt
{
	[System.Serializable]
	public class Item
	{
		public GameObject container;
		public UILabel[] numbers;
		public GameObject activeContainer;
		public GameObject inactiveContainer;
		public GameObject completedContainer;
		public UISprite fillSprite;

		public void Show()
		{
			this.container.SetActive(true);
		}

		public void Hide()
		{
			this.container.SetActive(false);
		}

		public void Init(int number)
		{
			foreach (var numberUILabel in this.numbers)
			{
				numberUILabel.text = number.ToString();
			}
		}

		/// <summary>
		/// activeContainer and inactiveContainer always show opposite states here;
		/// completedContainer is left as it was.
		/// </summary>
		public void SetActive(bool state)
		{
			if (this.activeContainer != null) this.activeContainer.SetActive(state);
			if (this.inactiveContainer != null) this.inactiveContainer.SetActive(!state);
		}

		/// <summary>
		/// activeContainer is hidden whichever state is passed, so SetCompleted(false) leaves only
		/// inactiveContainer showing and SetCompleted(true) leaves only completedContainer.
		/// </summary>
		public void SetCompleted(bool state)
		{
			if (this.activeContainer != null) this.activeContainer.SetActive(false);
			if (this.inactiveContainer != null) this.inactiveContainer.SetActive(!state);
			if (this.completedContainer != null) this.completedContainer.SetActive(state);
		}

		public void SetProgress(float value)
		{
			if (this.fillSprite != null) this.fillSprite.fillAmount = value;
		}
	}

	public MissionsTaskGroupItem.Item star;
	public MissionsTaskGroupItem.Item tutorial;

	private bool isTutorial;

	private MapItemInfo.Mission.Item.TaskGroup taskGroup;

	public void Init(MapItemInfo.Mission.Item.TaskGroup taskGroup, int number, bool isActive)
	{
		this.taskGroup = taskGroup;

		// a starNumber of zero marks the group as tutorial for the lifetime of this marker, until
		// Init runs again.
		this.isTutorial = taskGroup.starNumber == 0;

		// the number is written into the star's labels even when the star is about to be hidden;
		// the tutorial item's labels are never given the number.
		this.star.Init(number);
		if (this.isTutorial == true)
		{
			this.star.Hide();
			this.tutorial.Show();
			// SetActive(false) followed by SetCompleted(false) leaves only the inactive container
			// of the shown item visible.
			this.tutorial.SetActive(false);
			this.tutorial.SetCompleted(false);
		}
		else
		{
			this.star.Show();
			this.tutorial.Hide();

			this.star.SetActive(false);
			this.star.SetCompleted(false);
			
		}
	}

	public void SetCompleted(bool state)
	{
		if (this.isTutorial == true)
		{
			this.tutorial.SetCompleted(state);
		}
		else
		{
			this.star.SetCompleted(state);
		}
	}

	public void SetProgress(float value)
	{
		if (this.isTutorial == true)
		{
			this.tutorial.SetProgress(value);
		}
		else
		{
			this.star.SetProgress(value);
		}
	}

	public void SetActive(bool state)
	{
		if (this.isTutorial == true)
		{
			this.tutorial.SetActive(state);
		}
		else
		{
			this.star.SetActive(state);
		}
	}

	public void OnStartGroup(Window gameUIWindow, DialogsInGameSubmodule dialogsSubmodule, Tweener tweener, System.Action onContinue)
	{
		this.taskGroup.OnStartGroup(gameUIWindow, dialogsSubmodule, tweener, onContinue);
	}

	public void OnEndGroup(Window gameUIWindow, DialogsInGameSubmodule dialogsSubmodule, Tweener tweener, System.Action onContinue)
	{
		this.taskGroup.OnEndGroup(gameUIWindow, dialogsSubmodule, tweener, onContinue);
	}
}
