/*
 * A ScriptableObject singleton holds game configuration set in the inspector: boards, tile size
 * and spacing, tile move speed, per-level tile grades, the shop, audio, rewards, the ad-view
 * cooldown, fonts and background resource paths. Most members are read-only properties over
 * serialized fields. The lookup methods take 1-based level and grade numbers and subtract one to
 * index the arrays. Sound, music and font lookups each build a dictionary on first use and reuse
 * it afterwards. Serializable data classes follow that describe fonts, audio clips, tile grades
 * and levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;

[CreateAssetMenu(fileName = "GameSettings", menuName = "SO/GameSettings")]
public class GameSettings : ScriptableSingleton<GameSettings>
{
    public BoardInfo[] Boards => _boards;
    public Vector2 TileSize => _tileSize;
    public Vector2 TilesOffset => _tilesOffset;
    public Tile TilePrefab => _tilePrefab;
    public float TilesMoveSpeed => _tilesMoveSpeed;


    public ShopData ShopData => _shopData;
    public SoundData[] SoundsData => _soundsData;
    public MusicData[] MusicsData => _musicsData;

    public RewardBase GameCompleteReward => _gameCompleteReward;
    public RewardBase InviterReward => _inviterReward;
    public RewardBase InvitedReward => _invitedReward;
    public RewardBase AdsViewCountersReward => _adsViewCountersReward;

    public ICooldown AdsViewCountersCooldown => _adsViewCounterCooldown;

    public LocalizationFont[] FontsData => _fontsData;
    public string LevelComingSoonKey => _levelComingSoonKey;
    public Sprite ComingSoonSprite => _comingSoonSprite;

    /// <summary>
    /// This is the only settable property, and it writes straight to the serialized field.
    /// </summary>
    public bool DisableAds { get => _disableAds; set => _disableAds = value; }
    [SerializeField, ArrayElementTitle("_boardSize")]
    private BoardInfo[] _boards;

    [SerializeField]
    private Vector2 _tileSize;

    [SerializeField]
    private Vector2 _tilesOffset;

    [SerializeField]
    private float _tilesMoveSpeed;

    /// <summary>
    /// Not exposed by any property; the SpineSkin attribute on TileGradeInfo._skinName refers to it
    /// by name.
    /// </summary>
    [SerializeField]
    private Spine.Unity.SkeletonDataAsset _tileSpineData;

    /// <summary>
    /// Element i describes level i + 1, and element g of its Grades array describes grade g + 1.
    /// </summary>
    [SerializeField, Space(15)]
    private TileLevelInfo[] _tileLevels;

    [SerializeField]
    private Sprite _comingSoonSprite;

    [SerializeField, LocalizationKey]
    private string _levelComingSoonKey;

    [SerializeField, Space(15)]
    private Tile _tilePrefab;

    [SerializeField]
    private ShopData _shopData;

    [SerializeField, ArrayElementTitle("_id")]
    private SoundData[] _soundsData;

    [SerializeField, ArrayElementTitle("_id")]
    private MusicData[] _musicsData;

    [SerializeField]
    private RewardBase _gameCompleteReward;

    [SerializeField]
    private RewardBase _inviterReward;

    [SerializeField]
    private RewardBase _invitedReward;
    
    [SerializeField]
    private RewardBase _adsViewCountersReward;

    [SerializeField]
    private DayTimeCooldown _adsViewCounterCooldown;

    [SerializeField, ArrayElementTitle("_language")]
    private LocalizationFont[] _fontsData;

    /// <summary>
    /// Resource paths loaded through Resources.Load by GetRandomBackground.
    /// </summary>
    [SerializeField]
    private string[] _backgrounds;

    [SerializeField]
    private bool _disableAds;
    
    /// <summary>
    /// Lookup caches that stay null until the first matching Get call fills them.
    /// </summary>
    private Dictionary<SoundId, SoundData> _soundData;
    private Dictionary<MusicId, MusicData> _musicData;
    private Dictionary<GameLanguage, LocalizationFont> _fontData;


    /// <summary>
    /// Returns the first board whose Size matches, or the default value when none does.
    /// </summary>
    public BoardInfo FindBoardInfo(BoardSize boardSize)
    {
        return _boards.FirstOrDefault(b => b.Size == boardSize);
    }

    /// <summary>
    /// The maximum grade is the number of grade entries for that level, so level 2 with 8 grades
    /// returns 8. Level 0, negative levels and levels past the array return -1.
    /// </summary>
    public int GetTileMaxGrade(int level)
    {
        if (level <= 0 || level > _tileLevels.Length) return -1;
        return _tileLevels[level - 1].Grades.Length;
    }

    public int GetLevelsCount()
    {
        return _tileLevels.Length;
    }

    /// <summary>
    /// Uses the same 1-based range check, but returns null instead of -1.
    /// </summary>
    public TileLevelInfo GetLevelInfo(int level)
    {
        if (level <= 0 || level > _tileLevels.Length) return null;
        return _tileLevels[level - 1];
    }

    /// <summary>
    /// No range check is made here. Level 1 grade 1 reads _tileLevels[0].Grades[0], and any
    /// out-of-range number throws IndexOutOfRangeException.
    /// </summary>
    public TileGradeInfo GetTileGradeInfo(int level, int grade)
    {
        return _tileLevels[level - 1].Grades[grade - 1];
    }

    public SoundData GetSoundData(SoundId id)
    {
        // ToDictionary throws ArgumentException on duplicate ids, and the indexer throws
        // KeyNotFoundException for an id missing from the array. Once built, the cache does not
        // reflect later changes to the array; the same applies to the next two lookups.
        _soundData ??= SoundsData.ToDictionary(k => k.Id, v => v);
        return _soundData[id];
    }
    public MusicData GetMusicData(MusicId id)
    {
        _musicData ??= MusicsData.ToDictionary(k => k.Id, v => v);
        return _musicData[id];
    }
    public LocalizationFont GetFontData(GameLanguage language)
    {
        _fontData ??= FontsData.ToDictionary(k => k.Language, v => v);
        return _fontData[language];
    }

    /// <summary>
    /// Random.Range with int arguments excludes the maximum, so the index falls in 0..Length-1. The
    /// index is returned with the sprite so callers can identify which background was picked.
    /// Resources.Load returns null for a path it cannot find.
    /// </summary>
    public Tuple<Sprite, int> GetRandomBackground()
    {
        var indexBackground = Random.Range(0, _backgrounds.Length);
        return new Tuple<Sprite, int>(Resources.Load<Sprite>(_backgrounds[indexBackground]), indexBackground);
    }
}

[Serializable]
public class LocalizationFont
{
    public GameLanguage Language => _language;
    public Font Font => _font;
    public int Order => _order;
    [SerializeField]
    private GameLanguage _language;

    [SerializeField]
    private Font _font;

    [SerializeField]
    private int _order;

    
}

[Serializable]
public class MusicData
{
    public MusicId Id => _id;
    public AudioClip Clip => _clip;
    public float Volume => _volume; 
    [SerializeField]
    private MusicId _id;

    [SerializeField]
    private AudioClip _clip;
    /// <summary>
    /// A public field limited to 0..1 in the inspector, defaulting to full volume.
    /// </summary>
    [SerializeField, Range(0, 1)]
    public float _volume = 1;
}

[Serializable]
public class SoundData
{
    public SoundId Id => _id;
    public AudioClip Clip => _clip;
    
    [SerializeField]
    private SoundId _id;

    [SerializeField]
    private AudioClip _clip;
}

[Serializable]
public class TileGradeInfo
{
    public string SkinName => _skinName;
    public Sprite Sprite => _sprite;
    public Sprite SpriteCollectionOpen => _spriteCollectionOpen;
    public Sprite SpriteCollectionClose => _spriteCollectionClose;
    public SoundId[] MergeSounds => _mergeSounds;
    public TileGradeType Type => _tileGradeType;

    /// <summary>
    /// Skin names are offered from the Spine data field named "_tileSpineData".
    /// </summary>
    [SerializeField, SpineSkin(dataField: "_tileSpineData")]
    private string _skinName;

    [SerializeField]
    private Sprite _sprite;

    [SerializeField]
    private Sprite _spriteCollectionOpen;

    [SerializeField]
    private Sprite _spriteCollectionClose;

    [SerializeField]
    private TileGradeType _tileGradeType;

    [SerializeField]
    private SoundId[] _mergeSounds;
}

[Serializable]
public class TileLevelInfo
{
    public TileGradeInfo[] Grades => _grades;
    public Sprite LevelSprite => _levelSprite;
    public string TitleKey => _titleKey;
    public string DescriptionKey => _descriptionKey;
    public string UnlockTextKey => _unlockTextKey;
    [SerializeField]
    private TileGradeInfo[] _grades;

    [SerializeField]
    private Sprite _levelSprite;

    /// <summary>
    /// The next three fields hold localization keys rather than display text.
    /// </summary>
    [SerializeField, LocalizationKey]
    private string _titleKey;

    [SerializeField, LocalizationKey]
    private string _descriptionKey;

    [SerializeField, LocalizationKey]
    private string _unlockTextKey;
}
