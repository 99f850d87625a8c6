/*
 * Shows one grade tile for a level and grade. Init takes the sprite from game settings and resets
 * the tile to closed, or shows it as already open. When closed, the image is fully transparent and
 * the Spine "boom" animation is set but frozen. OpenGun runs the reveal: it plays that animation,
 * fades the image in, and disables the animation once it ends.
 */
using System.Collections;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class GunGradeElementUI : MonoBehaviour
{
    [SerializeField] SkeletonGraphic _animation; 
    
    Image   _image;
    int     _level;
    int     _grade;
    
    public int Grade    => _grade;
    public bool IsOpened   { get; private set; }
    
//-----------------------------------------------------------------------------
    
    void Awake()
    {
        _image = GetComponent<Image>();
    }
    
    /// <summary>
    /// Needs the Image cached in Awake. ResetGun always runs first, so opened=true only overrides a
    /// fresh closed state.
    /// </summary>
    public void Init(int level, int grade, bool opened)
    {
        _level = level;
        _grade = grade;
        
        var gradeInfo       = GameSettings.Instance.GetTileGradeInfo(_level, _grade);
        _image.sprite       = gradeInfo.Sprite;
        
        name      = "Grade " + level + "_" + grade;
        
        ResetGun();
        
        if (opened)
        {
            IsOpened = true;
            _image.color     = new Color(1f, 1f, 1f, 1f);
            _animation.enabled = false;
        }
    }
    
//-----------------------------------------------------------------------------
    
    public Coroutine OpenGun(bool playSound)
    {
        // An already opened tile gives null, so a caller that yields on the result just waits one
        // frame.
        if (IsOpened) return null;
        
        return StartCoroutine(OpenCoroutine(playSound));
    }
    
    public void ResetGun()
    {
        IsOpened = false;
        _image.color     = new Color(1f, 1f, 1f, 0f);
        _animation.enabled = true;
        
        // A time scale of 0 holds "boom" at its start pose until OpenCoroutine sets the scale back
        // to 1.
        _animation.AnimationState.SetAnimation(0, "boom", false).TimeScale = 0f;
    }
    
    IEnumerator OpenCoroutine(bool playSound)
    {
        // This is set before any waiting, so a second OpenGun call during the reveal returns null.
        IsOpened = true;
        
        if (playSound) SoundController.Instance.Play(SoundId.GradesBoxExplosion);
        
        _animation.enabled = true;
        var track = _animation.AnimationState.SetAnimation(0, "boom", false);
        track.TimeScale = 1f;
        
        // After 0.6 s the image goes transparent again and fades to opaque white over 0.5 s while
        // "boom" keeps playing. The animation is disabled only after its track completes.
        yield return new WaitForSeconds(0.6f);
        _image.color = new Color(1f, 1f, 1f, 0f);
        yield return _image.DOColor(Color.white, 0.5f).WaitForCompletion();
        
        yield return new WaitForSpineAnimationComplete(track);
        _animation.enabled = false;
    }
}
