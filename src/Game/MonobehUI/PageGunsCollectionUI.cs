/*
 * Holds a level number and that level's settings info; Init must run before TitleKey is read.
 */
using UnityEngine;
using DG.Tweening;

public class PageGunsCollectionUI : MonoBehaviour
{
	TileLevelInfo _levelInfo;
	int _level;

	public string TitleKey
	{
		get { return _levelInfo.TitleKey; }
	}

	public int Level
	{
		get { return _level; }
	}

	public void Init(int level)
	{
		_level = level;
		_levelInfo = GameSettings.Instance.GetLevelInfo(level);
	}
}
