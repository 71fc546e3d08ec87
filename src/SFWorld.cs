/*
 * Describes one world of levels and keeps its progress in PlayerPrefs under keys built from the
 * world name and each level name. The lock state, finished flags and star counts are read and
 * written through these keys, and star changes feed platform achievements.
 */
using UnityEngine;
using System;

[Serializable]
public class SFWorld 
{
	public string Name;
	public string DisplayName;
	public Sprite ThumbnailSprite;
	public string SceneName;
	public string RequiredWorld;
	public string[] Levels;
	public AudioClip WorldMusic;
	public int Cost = 10;

	public bool Locked
	{
		get
		{
			// A world with no saved key counts as locked.
			return PlayerPrefs.GetInt(Name + "_locked", 1) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(Name + "_locked", value?1:0);
		}
	}

	public static int CurrentWorld = 0;
	public static int CurrentLevel = 0;

	public bool Completed
	{
		get
		{
			// A world is completed once its last level is finished; an empty Levels array gives
			// index -1, which throws.
			return IsLevelFinished(Levels.Length - 1);
		}
	}

	public bool IsLevelFinished(int index)
	{
		return PlayerPrefs.GetInt(Levels[index] + "_finished", 0) == 1;
	}

	public void SetLevelFinished(int index, bool finished = true)
	{
		PlayerPrefs.SetInt(Levels[index] + "_finished", (finished)?1:0);
	}

	public int GetLevelStars(int index)
	{
		return PlayerPrefs.GetInt(Levels[index] + "_stars", 0);
	}

	public void SetLevelStars(int index, int stars, bool incrementAchievements = true)
	{
		if(stars == 3)
		{
			if(incrementAchievements) 
			{
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("perfectionist");
			}

			bool perfectWorld = true;
			for(int i=0;i<Levels.Length;i++)
			{
				// The level being set is checked with the new stars, since they are not saved
				// until further down.
				if((i == index ? stars : GetLevelStars(i)) != 3)
					perfectWorld = false;
			}

			if(perfectWorld && incrementAchievements)
			{
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("perfect_world");
			}
		}

		int prevStars = GetLevelStars(index);
		PlayerPrefs.SetInt(Levels[index] + "_stars", stars);

		// Only gains count here: going from 1 to 3 stars adds two increments, while a lower score
		// makes the loop run zero times.
		int addStars = stars - prevStars;
		if(incrementAchievements)
		{
			for(int i=0;i<addStars;i++)
			{
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("stars");
			}
		}
	}

	public bool IsLevelUnlocked(int index)
	{
		if(index == 0) return !Locked;
		return IsLevelFinished(index - 1);
	}

	public int GetNumStars()
	{
		int sum = 0;
		for(int i=0;i<Levels.Length;i++)
		{
			sum += GetLevelStars(i);
		}

		return sum;
	}
}
