/*
 * Shows one grade sprite looked up by level and grade, and hides or shows it through the Image's
 * enabled flag.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class GunGradeUI : MonoBehaviour
{
    [SerializeField] Image _image;
    
    void Awake()
    {
        _image = GetComponent<Image>();
    }
    
    public void Visibility(bool enabled)
    {
        _image.enabled = enabled;
    }
    
    public void Setup(int level, int grade)
    {
        TileGradeInfo gradeInfo = GameSettings.Instance.GetTileGradeInfo(level, grade);
        _image.sprite = gradeInfo.Sprite;
    }
}
