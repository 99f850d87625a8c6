/*
 * Save data shaped for Json.NET. GameStateData holds the current board snapshot with level, score,
 * turns and elapsed time. UserData holds resource counts, best grades per level, settings flags
 * and the nested GameStateData. Private fields carry the JsonProperty names and the public
 * properties are JsonIgnore'd, so the JSON shape comes from the fields alone. UserData's setters
 * and Set broadcast each change through MessagesSystem, and each save is stamped with the
 * application version.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using UnityEngine;

[Serializable][JsonObject]
public class GameStateData {
    /// <summary>
    /// Null means no board is stored; SizeType, IsBoardEmpty and ClearBoard all work from that.
    /// </summary>
    [JsonProperty("BoardSnapshot")] private BoardSnapshot _boardSnapshot;


    [JsonProperty("TilesLevel")] private int _tilesLevel;
    [JsonProperty("Scores")] private int _scores;
    [JsonProperty("Turns")] private int _turns;
    [JsonProperty("Timer")] private TimeSpan _timer;

    [JsonIgnore] public int TilesLevel {
        get => _tilesLevel;
        set => _tilesLevel = value;
    }
    [JsonIgnore] public int Scores {
        get => _scores;
        set => _scores = value;
    }
    [JsonIgnore] public int Turns {
        get => _turns;
        set => _turns = value;
    }

    [JsonIgnore] public TimeSpan Timer {
        get => _timer;
        set => _timer = value;
    }

    /// <summary>
    /// With no snapshot stored, the size falls back to 4x4.
    /// </summary>
    [JsonIgnore]
    public BoardSize SizeType => Snapshot?.Size ?? BoardSize.Size4x4;

    [JsonIgnore]
    public BoardSnapshot Snapshot => _boardSnapshot;

    /// <summary>
    /// TilesLevel is left as it is, so a reset keeps the current level.
    /// </summary>
    public void Reset() {
        ClearBoard();
        Scores = 0;
        Turns = 0;
        Timer = TimeSpan.Zero;
    }

    public bool IsBoardEmpty() {
        return Snapshot == null || Snapshot.IsEmpty;
    }
    
    public void ClearBoard() {
        _boardSnapshot = null;
    }

    public void UpdateBoard(BoardSnapshot board) {
        // A new BoardSnapshot is built from the argument instead of storing the caller's object.
        _boardSnapshot = new BoardSnapshot(board);
    }
    
    public int ReadBoard(int x, int y) {
        // Requires a stored snapshot; with none, Snapshot is null and this call throws.
        return Snapshot.GetGrade(x, y);
    }
    
}

[Serializable][JsonObject]
public class UserData {
    /// <summary>
    /// Filled only while serializing, from Application.version.
    /// </summary>
    [JsonProperty("AppDataVersion")]
    private string _version;
    [JsonProperty("Resources")]
    private Dictionary<Resource, long> _resources;
    [JsonProperty("GameData")]
    private GameStateData _gameStateData;



    /// <summary>
    /// Index level-1 holds the best grade for that level.
    /// </summary>
    [JsonProperty("LevelsTopGrade")] private List<int> _topLevelGrade;
    [JsonProperty("Language")] private GameLanguage _language;
    [JsonProperty("SoundsEnabled")] private bool _soundsEnabled;
    [JsonProperty("MusicEnabled")] private bool _musicEnabled;

    [JsonProperty("RateUsShown")]
    private DateTime _rateUsShown;
    [JsonProperty("RateUsDisabled")]
    private bool _rateUsDisabled;

    [JsonProperty("AllowNotificationsShown")]
    private DateTime _allowNotificationsShown;
    [JsonProperty("NotificationsActive")]
    private bool _notificationsActive;
    
    [JsonProperty("GameHint1Shown")]
    private bool _gameHint1Shown;
    
    [JsonProperty("GradeStyle")]
    private GradeStyleType _gradeStyle;
    
    /// <summary>
    /// Version.Parse throws on a null string, so this works only once _version has been written by
    /// a save or read from one.
    /// </summary>
    [JsonIgnore]
    public Version DataVersion => Version.Parse(_version);

    [JsonIgnore]
    public bool SoundsEnabled {
        get => _soundsEnabled;
        set {
            _soundsEnabled = value;
            PropertyChanged(nameof(SoundsEnabled));
        }
    }
    [JsonIgnore] 
    public bool MusicEnabled {
        get => _musicEnabled;
        set {
            _musicEnabled = value;
            PropertyChanged(nameof(MusicEnabled));
        }
    }
    
    [JsonIgnore]
    public GameStateData GameStateData => _gameStateData;

    [JsonIgnore]
    public GameLanguage Language {
        get => _language;
        set {
            _language = value;
            PropertyChanged(nameof(Language));
        }
    }

    [JsonIgnore]
    public GradeStyleType GradesStyle {
        get => _gradeStyle;
        set {
            _gradeStyle = value;
            PropertyChanged(nameof(GradesStyle));
        }
    }

    [JsonIgnore]
    public DateTime RateUsShown {
        get => _rateUsShown;
        set { 
            _rateUsShown = value;
            PropertyChanged(nameof(RateUsShown));
        }
    }

    [JsonIgnore]
    public bool RateUsDisabled {
        get => _rateUsDisabled;
        set {
            _rateUsDisabled = value;
            PropertyChanged(nameof(RateUsDisabled));
        }
    }
    [JsonIgnore]
    public int InviterCounter {
        // Kept as the InviterRewardCounter resource and cast to int. It starts at -1, which
        // CheckInviteRewardCoroutine treats as unsynced.
        get => (int)Get(Resource.InviterRewardCounter);
        set => Set(Resource.InviterRewardCounter, value);
    }

    [JsonIgnore]
    public DateTime AllowNotificationsShown {
        get => _allowNotificationsShown;
        set { 
            _allowNotificationsShown = value;
            PropertyChanged(nameof(AllowNotificationsShown));
        }
    }

    [JsonIgnore]
    public bool NotificationsActive {
        get => _notificationsActive;
        set {
            _notificationsActive = value;
            PropertyChanged(nameof(NotificationsActive));
        }
    }
    
    [JsonIgnore]
    public bool GameHint1Shown {
        get => _gameHint1Shown;
        set {
            _gameHint1Shown = value;
            PropertyChanged(nameof(GameHint1Shown));
        }
    }

    /// <summary>
    /// Defaults for a new player. Json.NET runs this constructor before filling fields from a save,
    /// so fields absent from the save keep these values.
    /// </summary>
    public UserData() {
        _resources = new Dictionary<Resource, long>();
        // Every Resource value gets an entry of 0 before the specific starting amounts are set.
        foreach (Resource r in Enum.GetValues(typeof(Resource)))
            _resources[r] = 0;

        _gameStateData = new GameStateData();
        _gameStateData.Reset();

        _gameStateData.TilesLevel = 1;
        
        _topLevelGrade = new List<int>();


        _resources[Resource.UndoBooster] = 20;
        _resources[Resource.UpgradeBooster] = 5;
        _resources[Resource.ClearBooster] = 10;
        _resources[Resource.HammerBooster] = 10;
        _resources[Resource.OpenLevel] = 1;
        // -1 marks the inviter counter as not yet synced with the server.
        _resources[Resource.InviterRewardCounter] = -1;
        _soundsEnabled = true;
        _musicEnabled = true;
        _gradeStyle = GradeStyleType.Numbers;
        _language = GameLanguage.English;
    }
    
    [OnSerializing]
    private void OnSerializing(StreamingContext context) {
        // Stamps the running app version into each save.
        _version = Application.version;
    }

    public int GetLevelTopGrade(int level) {
        // Levels are 1-based; a level past the end of the list reads as 0.
        if (_topLevelGrade == null || _topLevelGrade.Count < level)
            return 0;
        return _topLevelGrade[level - 1];
    }

    public bool SetLevelTopGrade(int level, int grade) {
        // Pads with zeros until level-1 is a valid index; for example, level 3 on an empty list
        // adds three zeros. Returns true only when grade beats the stored best.
        while (_topLevelGrade.Count < level)
            _topLevelGrade.Add(0);
        if (_topLevelGrade[level - 1] < grade) {
            _topLevelGrade[level - 1] = grade;
            return true;
        }
        return false;
    }

    public long Get(Resource resource) {
        if (!_resources.ContainsKey(resource))
            return 0;
        return _resources[resource];
    }

    public void Add(Resource resource, long value) {
        // Negative amounts are ignored; Consume is the way to subtract.
        if (value < 0)
            return;
        long curr = Get(resource);
        Set(resource, curr + value);
    }

    public bool Consume(Resource resource, long value) {
        long curr = Get(resource);
        // Fails without changing anything if the balance would drop below zero; for example, 3
        // minus 5 returns false and keeps 3.
        if (curr - value < 0)
            return false;
        Set(resource, curr - value);
        return true;
    }

    public void Set(Resource resource, long value) {
        long oldValue = _resources.ContainsKey(resource) ? _resources[resource]: 0;
        // A missing key counts as an old value of 0. An unchanged value sends no
        // ResourceChangedMessage.
        if(oldValue == value)
            return;
        _resources[resource] = value;
        MessagesSystem.Send(this, new ResourceChangedMessage(resource, oldValue, value));
    }

    private void PropertyChanged(string name) {
        // Every notifying UserData setter reports its own property name through this message.
        MessagesSystem.Send(this, new UserDataPropertyChanged(this, name));
    }

}
