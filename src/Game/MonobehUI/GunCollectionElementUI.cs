/*
 * Fills one collection cell with a grade's open or closed sprite and its label, or hides both for
 * an empty cell.
 */
using UnityEngine;
using UnityEngine.UI;

public class GunCollectionElementUI : MonoBehaviour
{
	[SerializeField] Image _image;
	[SerializeField] Text _text;

	public void InitEmpty()
	{
		_text.enabled = false;
		_image.enabled = false;
	}

	public void Init(int level, int grade, bool open)
	{
		TileGradeInfo info = GameSettings.Instance.GetTileGradeInfo(level, grade);
		_image.sprite = open ? info.SpriteCollectionOpen : info.SpriteCollectionClose;
		_image.SetNativeSize();
		// Power style shows 2 to the power of the grade, e.g. grade 5 shows 32.
		_text.text = GameApp.Instance.UserData.GradesStyle == GradeStyleType.Power ? Mathf.Pow(2, grade).ToString() : grade.ToString();
		_text.enabled = true;
		_image.enabled = true;
	}
}
