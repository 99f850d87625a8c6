/*
 * A board tile's view: it holds a grade clamped to its level's maximum, picks a Spine skin from
 * both, and slides between cells with a DOTween tween. The tween's lifetime defines IsMoving,
 * which Game polls before finishing a turn. Lock state marks tiles the upgrade booster may not
 * touch. The tile rebuilds its skin whenever the grade display style changes in user data.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class Tile : MonoBehaviour
{
    [SerializeField] private SkeletonGraphic _animation = default;

    private int _grade = 1;
    private int _level = 1;
    private Tweener _moveTweener;
    private Direction _direction;
    private Vector2Int _coords;
    private bool _locked;

    public int Grade => _grade;
    public bool IsMoving => _moveTweener != null;
    public Direction MovingDirection => _direction;
    public Vector2Int Coords => _coords;
    public bool IsLocked => _locked;

    void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so destroyed tiles get no style messages.
        MessagesSystem.AddListener<UserDataPropertyChanged>(OnUserDataPropertyChanged);
    }

    void OnDestroy()
    {
        MessagesSystem.RemoveListener<UserDataPropertyChanged>(OnUserDataPropertyChanged);
    }

    void OnUserDataPropertyChanged(object sender, UserDataPropertyChanged msg)
    {
        if (msg.Name != "GradesStyle")
        {
            return;
        }
        UpdateSkin();
    }

    private void Start()
    {
        SpawnAnimation();
    }

    public void SetCoords(int x, int y)
    {
        _coords = new Vector2Int(x, y);
        transform.localPosition = GetLocal(x, y);
    }

    public Direction MoveTo(int x, int y, float duration, bool merged)
    {
        // A running move is stopped first; its completion callback does not run, so no finish
        // animation plays for it.
        if (_moveTweener != null)
        {
            _moveTweener.Kill();

            _direction = Direction.Unknown;
            _moveTweener = null;
        }

        var moveTo = new Vector2Int(x, y);
        _direction = GetMoveDirection(moveTo);
        MoveAnimation(_direction, false);
        // Coords change at once, before the slide ends; only IsMoving shows that the tile is still
        // in transit.
        _coords = moveTo;
        _moveTweener = transform.DOLocalMove(GetLocal(_coords.x, _coords.y), duration);
        _moveTweener.SetEase(Ease.Linear);
        _moveTweener.onComplete += () =>
        {
            if (!merged)
            {
                MoveAnimation(_direction, true);
            }
            else
            {
                MergeAnimation(_direction);
            }

            _direction = Direction.Unknown;
            // Clearing the tweener is what makes IsMoving false.
            _moveTweener = null;
        };
        return _direction;
    }

    public void SetLevel(int level)
    {
        int levelsCount = GameSettings.Instance.GetLevelsCount();
        _level = Mathf.Min(level, levelsCount);
        // Re-applies the current grade so its clamp and skin follow the new level.
        SetGrade(_grade);
    }

    public TileGradeInfo SetGrade(int grade)
    {
        int maxGrade = GameSettings.Instance.GetTileMaxGrade(_level);
        _grade = Mathf.Min(grade, maxGrade);

        TileGradeInfo info = UpdateSkin();
        name = "Tile_" + _level + "_" + _grade;
        return info;
    }

    public void Upgrade()
    {
        // Plays one random merge sound from the new grade's list, if it has any.
        TileGradeInfo info = SetGrade(_grade + 1);
        if (info.MergeSounds.Length > 0)
        {
            SoundId soundID = info.MergeSounds[Random.Range(0, info.MergeSounds.Length)];
            GameApp.Instance.Sounds.Play(soundID);
        }
    }

    public void DestroyAfterAnimation()
    {
        // With nothing playing on track 0 the tile is destroyed now; otherwise it is destroyed
        // when the current animation reports completion.
        if (_animation.AnimationState.GetCurrent(0) == null)
        {
            Destroy(gameObject);
        }
        else
        {
            _animation.AnimationState.Complete += delegate
            {
                Destroy(gameObject);
            };
        }
    }

    public void SetOrderMax()
    {
        // Becoming the last sibling draws the tile above the others.
        transform.SetAsLastSibling();
    }

    #region Locks
    public void Lock()
    {
        if (_locked)
        {
            return;
        }
        _locked = true;
        _animation.AnimationState.SetAnimation(0, "lock", false);
    }

    public void LockTry()
    {
        if (_locked)
        {
            _animation.AnimationState.SetAnimation(0, "try", false);
        }
    }

    /// <summary>
    /// Returns whether the tile was locked, so callers can tell if anything was released.
    /// </summary>
    public bool Unlock()
    {
        if (!_locked)
        {
            return false;
        }

        _animation.AnimationState.SetAnimation(0, "unlock", false);
        _locked = false;
        return true;
    }
    #endregion

    TileGradeInfo UpdateSkin()
    {
        TileGradeInfo info = GameSettings.Instance.GetTileGradeInfo(_level, _grade);
        string skinName = info.SkinName;
        if (GameApp.Instance.UserData.GradesStyle == GradeStyleType.Power)
        {
            // The Power style uses a second skin set whose names carry a "v2" prefix.
            skinName = "v2" + skinName;
        }
        _animation.Skeleton.SetSkin(skinName);
        return info;
    }

    private Vector2 GetLocal(int x, int y)
    {
        // Returns the cell centre, with y growing downward; with TileSize 100 and TilesOffset 10,
        // cell (1,2) gives (110,-220) + (50,-50) = (160,-270).
        return new Vector2(x, -y) * (GameSettings.Instance.TileSize +
               GameSettings.Instance.TilesOffset) + GameSettings.Instance.TileSize * new Vector2(0.5f, -0.5f);

    }

    private Direction GetMoveDirection(Vector2Int moveTo)
    {
        // Horizontal movement takes priority, and a positive y delta means Down because rows grow
        // downward; no movement gives Unknown.
        var delta = moveTo - _coords;
        Direction dir = Direction.Unknown;
        if (delta.x > 0)
        {
            dir = Direction.Right;
        }
        else if (delta.x < 0)
        {
            dir = Direction.Left;
        }
        else if (delta.y > 0)
        {
            dir = Direction.Down;
        }
        else if (delta.y < 0)
        {
            dir = Direction.Up;
        }

        return dir;
    }

    private void MoveAnimation(Direction dir, bool finish)
    {
        if (dir == Direction.Unknown)
        {
            return;
        }

        // Builds names such as "left_start" or "left_finish".
        string name = dir.ToString().ToLower() + (finish ? "_finish" : "_start");
        _animation.AnimationState.SetAnimation(0, name, false);
    }

    private void MergeAnimation(Direction dir)
    {
        string name = dir.ToString().ToLower() + "_merge";
        _animation.AnimationState.SetAnimation(0, name, false);
    }

    private void SpawnAnimation()
    {
        transform.DOPunchScale(Vector3.one*0.15f, 0.2f);
    }

    public void UpgradeAnimation()
    {
        MergeAnimation(Direction.Down);
    }
}
