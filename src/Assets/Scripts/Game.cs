/*
 * Runs a game session as a state machine: each state change stops the previous state coroutine and
 * starts the one for the new state, and most coroutines end by switching state again. Input
 * arrives through Turn, SelectTile and the booster methods, which only record a turn result, a
 * selection or a flag that the running coroutine polls. A turn flows WaitForTurn, TurnMove,
 * CheckTurnResult and back, or on to End after a win or a deadlock, while boosters return to
 * WaitForTurn. Outside tutorial mode the board, turns and scores are mirrored into the stored game
 * state, the timer every frame, so a later Begin can resume them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class Game : MonoSingleton<Game>, IGameDebug
{
    /// <summary>
    /// Boards captured before each move that changed the board; the undo booster restores and pops
    /// the newest one.
    /// </summary>
    private readonly List<BoardSnapshot> _undoStack = new List<BoardSnapshot>();

    [SerializeField] private Transform _tilesContainer = default;

    private GameResults.State _resultState;
    private Board _board;
    /// <summary>
    /// Highest grade already announced; CheckTopGrade only reports grades above it.
    /// </summary>
    private int _prevTopGrade;
    private int _maxGrade = -1;
    /// <summary>
    /// Set by Turn, polled by WaitForTurnCoroutine, then read by TurnMove and CheckTurnResult; a
    /// new WaitForTurn clears it.
    /// </summary>
    private TurnResult _turnResult;
    private Coroutine _stateCoroutine;
    private StateMachine<GameState> _stateMachine;
    private IDeadlockResolver _deadlockResolver;
    private bool _gameOverDebug;
    private bool _gameWinDebug;
    /// <summary>
    /// Tile picked through SelectTile while the upgrade or hammer coroutine is polling for a
    /// choice.
    /// </summary>
    private Tile _selectedTile;
    private bool _cancelUpgrade;
    private bool _cancelHammer;
    private Action<bool> _resultUpgrade;
    private Action<bool> _resultHammer;
    /// <summary>
    /// Both flags go into the next GameStartMessage and are then cleared, so only the first Begin
    /// after Start or Restart reports them.
    /// </summary>
    private bool _firstStartFlag;
    private bool _restartFlag;
    private GameStartParams _startParams;

    /// <summary>
    /// Before the machine has a current state, Begin is reported.
    /// </summary>
    public GameState State => _stateMachine.CurrentStateId ?? GameState.Begin;
    public Transform TilesContainer => _tilesContainer;
    public IBoard Board => _board;
    public int MaxScores
    {
        get => (int) GameApp.Instance.UserData.Get(Resource.TopScore);
        private set => GameApp.Instance.UserData.Set(Resource.TopScore, value);
    }
    public int Scores { get; private set; }
    public int Turns { get; private set; }
    public TimeSpan Timer { get; private set; }
    public GameResults LastGameResults { get; private set; }
    public bool TutorialMode { get; private set; }
    /// <summary>
    /// Boosters and undo are offered only while waiting for a move, never during animations or the
    /// end screen.
    /// </summary>
    public bool CanUndo => State == GameState.WaitForTurn && CheckForUndo();
    public bool CanClear => State == GameState.WaitForTurn && CheckForClear();
    public bool CanUpgrade => State == GameState.WaitForTurn && CheckForUpgrade();
    public bool CanHammer => State == GameState.WaitForTurn && CheckForHammer();
    /// <summary>
    /// Writes are clamped to the level count, so with 5 levels a value of 7 stores 5.
    /// </summary>
    public int TilesLevel { get => StateData.TilesLevel; private set => StateData.TilesLevel = Mathf.Min(value, GameSettings.Instance.GetLevelsCount()); }
    private GameStateData StateData => GameApp.Instance.UserData.GameStateData;

    protected override void OnSingletonInit()
    {
        _startParams = GameStartParams.Default;
        _board = new Board(_startParams.Size);
        _stateMachine = CreateStateMachine();
        _stateMachine.StateChangeEnd += OnStateChanged;
    }

    protected override void OnSingletonDestroy()
    {

    }

    private void Start()
    {
        _firstStartFlag = true;
        _stateMachine.Start(GameState.Begin);
    }

    private void Update()
    {
        // Play time runs in every state except Begin and End and is written to stored state each
        // frame.
        if(State != GameState.Begin && State != GameState.End) {
            Timer += TimeSpan.FromSeconds(Time.deltaTime);
            StateData.Timer = Timer;
        }
    }

    /// <summary>
    /// Lists the allowed transitions per source state, some with guards; SwitchState only posts a
    /// GameStateMessage when the machine accepts the switch.
    /// </summary>
    private StateMachine<GameState> CreateStateMachine()
    {
        StateMachine<GameState> stateMachine = new StateMachine<GameState>();
        stateMachine.In(GameState.Begin)
            .Goto(GameState.WaitForTurn);
        stateMachine.In(GameState.WaitForTurn)
            .Goto(GameState.TurnMove).IfGuard(()=> _turnResult != null).Goto(GameState.CheckTurnResult).IfGuard(() => _turnResult != null).Goto(GameState.Begin)
            .Goto(GameState.UndoBooster).IfGuard(CheckForUndo)
            .Goto(GameState.ClearBooster).IfGuard(CheckForClear)
            .Goto(GameState.UpgradeBooster).IfGuard(CheckForUpgrade)
            .Goto(GameState.HammerBooster).IfGuard(CheckForHammer);
        stateMachine.In(GameState.UndoBooster).Goto(GameState.WaitForTurn);
        stateMachine.In(GameState.ClearBooster).Goto(GameState.WaitForTurn);
        stateMachine.In(GameState.UpgradeBooster).Goto(GameState.WaitForTurn);
        stateMachine.In(GameState.HammerBooster).Goto(GameState.WaitForTurn);
        stateMachine.In(GameState.TurnMove).Goto(GameState.CheckTurnResult);
        stateMachine.In(GameState.CheckTurnResult).Goto(GameState.WaitForTurn).Goto(GameState.End);
        stateMachine.In(GameState.End).Goto(GameState.Begin).Execute(OnRestart);
        return stateMachine;
    }

    private void OnStateChanged(GameState fromState, GameState toState)
    {
        // Stopping the old coroutine keeps two state coroutines from running at once, including
        // when a coroutine switches state from inside itself.
        if (_stateCoroutine != null)
        {
            StopCoroutine(_stateCoroutine);
            _stateCoroutine = null;
        }

        switch (toState)
        {
            case GameState.Begin:
                // The flags are passed before being reset, so only this Begin sees them.
                _stateCoroutine = StartCoroutine(BeginCoroutine(_firstStartFlag, _restartFlag));
                _restartFlag = false;
                _firstStartFlag = false;
                break;
            case GameState.WaitForTurn:
                _stateCoroutine = StartCoroutine(WaitForTurnCoroutine());
                break;
            case GameState.UndoBooster:
                _stateCoroutine = StartCoroutine(UndoBoosterCoroutine());
                break;
            case GameState.ClearBooster:
                _stateCoroutine = StartCoroutine(ClearBoosterCoroutine());
                break;
            case GameState.UpgradeBooster:
                _stateCoroutine = StartCoroutine(UpgradeBoosterCoroutine());
                break;
            case GameState.HammerBooster:
                _stateCoroutine = StartCoroutine(HammerBoosterCoroutine());
                break;
            case GameState.TurnMove:
                _stateCoroutine = StartCoroutine(TurnMoveCoroutine());
                break;
            case GameState.CheckTurnResult:
                _stateCoroutine = StartCoroutine(CheckTurnResultCoroutine());
                break;
            case GameState.End:
                _stateCoroutine = StartCoroutine(EndCoroutine());
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(toState), toState, null);
        }
    }

    private void OnRestart()
    {

    }

    /// <summary>
    /// Destroys every tile, empties every cell and zeroes the per-game counters; scores are set
    /// later by BeginCoroutine.
    /// </summary>
    private void CleanUp()
    {
        _board.ForEachCell((tile, x, y) =>
        {
            if (tile != null)
            {
                Destroy(tile.gameObject);
            }
            _board.SetTileAt(x, y, null);
            return true;
        });

        _resultState = GameResults.State.Lose;
        _undoStack.Clear();
        // Placeholder only; BeginCoroutine replaces it with the top grade of the new board.
        _prevTopGrade = 1;
        TutorialMode = false;
        Timer = default;
        Turns = 0;
        _gameOverDebug = false;
        _gameWinDebug = false;
    }

    private IEnumerator BeginCoroutine(bool firstTime, bool restart)
    {
        CleanUp();

        int scores = 0;
        // A non-empty stored board means a game to resume: its snapshot, level, timer, turns and
        // scores take precedence over the start params.
        if(!StateData.IsBoardEmpty()) {
            _startParams = new GameStartParams(StateData.Snapshot, TilesLevel);
            Timer = StateData.Timer;
            Turns = StateData.Turns;
            scores = StateData.Scores;
        }
        if (_startParams.IsTutorialMode)
        {
            TutorialMode = true;
        }
        // Level -1, the default, keeps the current TilesLevel.
        if (_startParams.Level > 0)
        {
            TilesLevel = _startParams.Level;
        }
        // The board is rebuilt only when the size changes; otherwise CleanUp has already emptied
        // it.
        if (_board.SizeType != _startParams.Size)
        {
            _board = new Board(_startParams.Size);
        }
        // A snapshot wins, then a positive MaxGrade, then the default of two grade-1 tiles.
        if (_startParams.Snapshot != null)
        {
            _board.ForEachCell((tile, x, y) =>
            {
                int grade = _startParams.Snapshot.GetGrade(x, y);
                if (grade > 0)
                {
                    CreateTile(x, y, grade);
                }
                return true;
            });
        }
        else if (_startParams.MaxGrade > 0)
        {
            // Minimum and maximum are equal, so exactly one tile of grade MaxGrade is placed.
            GenerateRandomTiles(1, _startParams.MaxGrade, _startParams.MaxGrade);
        }
        else
        {
            GenerateRandomTiles(2);
        }
        _prevTopGrade = _board.GetTopGrade();
        SetScores(scores);
        OnBoardChanged();

        MessagesSystem.Send(this, new GameStartMessage(this, _startParams, firstTime, restart));
        SwitchState(GameState.WaitForTurn);
        yield break;
    }

    private IEnumerator WaitForTurnCoroutine()
    {
        // Discards any turn recorded before this state began.
        _turnResult = null;
        while (true)
        {
            if (State != GameState.WaitForTurn)
            {
                yield break;
            }
            if (_turnResult != null)
            {
                if (_turnResult.IsChanged)
                {
                    _undoStack.Add(_turnResult.UndoSnapshot);
                    // Past 100 entries the oldest snapshot is dropped, so at most 100 undos are
                    // possible.
                    if (_undoStack.Count > 100)
                    {
                        _undoStack.RemoveAt(0);
                    }
                    break; //подтверждаем ход, если есть изменения на доске
                }
                else
                {
                    // CheckTurnResult then spawns no tile, since IsChanged is false, but still
                    // runs the deadlock check.
                    SwitchState(GameState.CheckTurnResult); //нет изменений - нечего перемещать, проверяем состояние доски и сбрасываем ввод
                }
            }
            _turnResult = null;
            yield return null;
        }

        // Turns only counts moves that changed the board.
        Turns++;
        OnBoardChanged();
        SwitchState(GameState.TurnMove);
    }

    private IEnumerator UndoBoosterCoroutine()
    {
        if (!CheckForUndo())
        {
            yield break;
        }
        
        // Every tile is destroyed and every cell rewritten from the newest snapshot; empty
        // snapshot cells are set to null so no destroyed tile stays on the board. Only grades come
        // back: Scores and Turns keep their values.
        foreach (Tile tile in _board)
        {
            DestroyImmediate(tile.gameObject);
        }

        BoardSnapshot undoSnapshot = _undoStack[_undoStack.Count-1];
        _board.ForEachCell((tile, x, y) =>
        {
            int grade = undoSnapshot.GetGrade(x, y);
            if (grade > 0)
            {
                CreateTile(x, y, grade);
            }
            else
            {
                _board.SetTileAt(x, y, null);
            }
            return true;
        });
        _undoStack.RemoveAt(_undoStack.Count-1);

        OnBoardChanged();
        
        MessagesSystem.Send(this, new BoosterUsedMessage(this, Resource.UndoBooster, false));
        
        SwitchState(GameState.WaitForTurn);
        yield break;
    }

    private IEnumerator ClearBoosterCoroutine()
    {
        if (!CheckForClear())
        {
            yield break;
        }

        // Removes every tile of grade 1 or 2; CheckForClear requires a higher tile too, so the
        // board is never emptied.
        _board.ForEachCell((tile, x, y) =>
        {
            if (tile != null && tile.Grade <= 2)
            {
                // The cell is freed at once while the tile finishes its animation and destroys
                // itself.
                _board.SetTileAt(x, y, null);
                tile.UpgradeAnimation();
                tile.DestroyAfterAnimation();
                EffectsController.Instance.CreateExplosion(tile.transform.position, _tilesContainer);
            }
            return true;
        });

        OnBoardChanged();
        
        MessagesSystem.Send(this, new BoosterUsedMessage(this, Resource.ClearBooster, false));

        SwitchState(GameState.WaitForTurn);
        yield break;
    }

    private IEnumerator UpgradeBoosterCoroutine()
    {
        if (!CheckForUpgrade())
        {
            yield break;
        }
        
        _cancelUpgrade = false;
        _selectedTile = null;

        foreach (Tile tile in _board)
        {
            // Tiles above grade 10 are locked for the duration of the booster and cannot be
            // upgraded.
            if (tile.Grade > 10) {
                tile.Lock();
            }
        }

        // Polls once per frame until CancelUpgradeBooster is called or one upgrade succeeds.
        while (!_cancelUpgrade)
        {
            if (_selectedTile != null)
            {
                if (!_selectedTile.IsLocked)
                {
                    Debug.Log("Upgrade " + _selectedTile.name);

                    Vector2Int? coords = _board.FindTileCoords(_selectedTile);
                    // A selected tile that is not on the board cancels the booster.
                    if (coords == null)
                    {
                        _cancelUpgrade = true;
                        break;
                    }

                    _selectedTile.UpgradeAnimation();
                    _selectedTile.DestroyAfterAnimation();
                    // The new tile overwrites the old one in the same cell, and SetGrade clamps
                    // the grade to the level maximum.
                    CreateTile(coords.Value.x, coords.Value.y, _selectedTile.Grade + 1);
                    // Keeps the old tile above the new one while its animation plays out.
                    _selectedTile.SetOrderMax();
                    CheckTopGrade();

                    MessagesSystem.Send(this, new BoosterUpgradeTryMessage(this, _selectedTile, true));
                    break;
                }
                else
                {
                    _selectedTile.LockTry();
                    GameApp.Instance.Sounds.Play(SoundId.TileWithChain);
                    MessagesSystem.Send(this, new BoosterUpgradeTryMessage(this, _selectedTile, false));
                    // A locked pick only plays its reaction; clearing the selection keeps the loop
                    // waiting for another tile.
                    _selectedTile = null;
                }
            }
            yield return null;
        }

        // Every lock is released, with one unlock sound if any tile was locked.
        bool unlocked = false;
        foreach (Tile tile in _board)
        {
            unlocked |= tile.Unlock();
        }
        if (unlocked) {
            GameApp.Instance.Sounds.Play(SoundId.TilesUnlock);
        }

        // The callback gets true on success and false on cancel; the board is only saved after a
        // real change.
        _resultUpgrade?.Invoke(!_cancelUpgrade);
        if(!_cancelUpgrade)
        {
            OnBoardChanged();
        }

        MessagesSystem.Send(this, new BoosterUsedMessage(this, Resource.UpgradeBooster, _cancelUpgrade));

        SwitchState(GameState.WaitForTurn);
    }

    private IEnumerator HammerBoosterCoroutine()
    {
        if (!CheckForHammer())
        {
            yield break;
        }

        _cancelHammer = false;
        _selectedTile = null;

        // Same polling as the upgrade booster, except any selected tile on the board is removed
        // and no tile is locked.
        while (!_cancelHammer)
        {
            if (_selectedTile != null)
            {
                Debug.Log("Hammer " + _selectedTile.name);

                Vector2Int? coords = _board.FindTileCoords(_selectedTile);
                if (coords == null)
                {
                    _cancelHammer = true;
                    break;
                }

                _selectedTile.UpgradeAnimation();
                _selectedTile.DestroyAfterAnimation();
                EffectsController.Instance.CreateExplosion(_selectedTile.transform.position, _tilesContainer);
                _board.SetTileAt(coords.Value.x, coords.Value.y, null);
                break;
            }
            yield return null;
        }

        _resultHammer?.Invoke(!_cancelHammer);
        if(!_cancelHammer)
        {
            OnBoardChanged();
        }

        MessagesSystem.Send(this, new BoosterUsedMessage(this, Resource.HammerBooster, _cancelHammer));

        SwitchState(GameState.WaitForTurn);
    }

    private IEnumerator TurnMoveCoroutine()
    {
        // Tiles that merge and vanish are drawn above the rest while they slide.
        foreach (MoveInfo merged in _turnResult.Merged)
        {
            merged.Tile.SetOrderMax();
        }
        GameApp.Instance.Sounds.Play(Random.Range(0, 2) == 0 ? SoundId.TilesMove1 : SoundId.TilesMove2);

        // Holds until every moving tile's tween has finished.
        yield return new WaitWhile(() => _turnResult.Moved.Any(info => info.Value.Tile.IsMoving));

        foreach (MoveInfo merged in _turnResult.Merged)
        {
            merged.Tile.DestroyAfterAnimation();
        }

        foreach (Tile upgraded in _turnResult.Upgraded)
        {
            upgraded.Upgrade();
        }

        // Sums grades after Upgrade has run: two grade-3 tiles merging into grade 4 add 4 points.
        int mergedSum = _turnResult.Upgraded.Sum(tile => tile.Grade);
        if (mergedSum > 0)
        {
            SetScores(Scores+mergedSum);
        }

        SwitchState(GameState.CheckTurnResult);
    }

    private IEnumerator CheckTurnResultCoroutine()
    {
        // Runs even in tutorial mode so top-grade messages still go out.
        int grade = CheckTopGrade();
        // Tutorial games never win, spawn tiles or end.
        if (TutorialMode)
        {
            SwitchState(GameState.WaitForTurn);
            yield break;
        }

        // The win check comes before spawning, so a winning board gets no new tile.
        if (grade == GameSettings.Instance.GetTileMaxGrade(TilesLevel) || _gameWinDebug) //достигли многоточия
        {
            _resultState = GameResults.State.Win;
            SwitchState(GameState.End);
            yield break;
        }

        // Only a move that changed the board spawns a new grade-1 tile.
        if (_turnResult != null && _turnResult.IsChanged)
        {
            GenerateRandomTiles(1);
            OnBoardChanged();
        }

        if (!_board.CanMakeTurn() || _gameOverDebug) //нет возможных ходов, проиграли
        {
            // A resolver may rescue a stuck board; without one, or if it gives up, the game is
            // lost.
            if (_deadlockResolver != null)
            {
                yield return _deadlockResolver.ResolveDeadlock();
                if (_deadlockResolver.DeadlockContinue)
                {
                    SwitchState(GameState.WaitForTurn);
                    yield break;
                }
            }
            _resultState = GameResults.State.Lose;
            SwitchState(GameState.End);
            yield break;
        }
        
        SwitchState(GameState.WaitForTurn);
    }

    private IEnumerator EndCoroutine()
    {
        _gameOverDebug = false;
        _gameWinDebug = false;

        // Clears the saved game so the next Begin starts fresh instead of resuming.
        StateData.Reset();

        if (_resultState == GameResults.State.Win)
        {
            yield return new WaitForSeconds(1.0f);
        } else {
            yield return new WaitForSeconds(0.5f);
        }

        int unlockedLevel = -1;
        if (_resultState == GameResults.State.Win)
        {
            // The reward is given only for a win on the currently open level; a level counts as
            // unlocked only if OpenLevel grew afterwards, otherwise -1 is reported.
            long openLevel = GameApp.Instance.UserData.Get(Resource.OpenLevel);
            if (openLevel == TilesLevel)
            {
                GameSettings.Instance.GameCompleteReward.Award();
            }
            long newOpen = GameApp.Instance.UserData.Get(Resource.OpenLevel);
            if (newOpen > openLevel)
            {
                unlockedLevel = (int)newOpen;
            }
        }
        LastGameResults = CreateGameResults(_resultState, unlockedLevel);
        MessagesSystem.Send(this, new GameEndMessage(this, LastGameResults));
    }
    
    private void OnBoardChanged()
    {
        MessagesSystem.Send(this, new BoardChangedMessage(this));

        // Tutorial boards are announced but never saved.
        if (!TutorialMode) {
            StateData.UpdateBoard(_board.GetSnapshot());
            StateData.Turns = Turns;
        }
    }

    private int CheckTopGrade()
    {
        int grade = _board.GetTopGrade();

        if (grade > _prevTopGrade)
        {
            _prevTopGrade = grade;
            bool newTopGrade = false;
            if (!TutorialMode)
            {
                // The returned flag says whether this grade is a new record for the level.
                newTopGrade = GameApp.Instance.UserData.SetLevelTopGrade(TilesLevel, grade);
            }

            MessagesSystem.Send(this, new TopGradeMessage(this, TilesLevel, grade, newTopGrade));
        }
        return grade;
    }

    
    private GameResults CreateGameResults(GameResults.State result, int unlocked)
    {
        return new GameResults(result, Timer, _board.GetTopGrade(), TilesLevel, unlocked, Scores);
    }

    private void SwitchState(GameState state)
    {
        // Switching to the current state does nothing, so no coroutine restarts and no message is
        // sent.
        if (State == state)
        {
            return;
        }

        if (_stateMachine.SwitchState(state) == SwitchStateResult.Success)
        {
            MessagesSystem.Send(this, new GameStateMessage(this, State));
        }
    }

    /// <summary>
    /// A negative maxCount means fill every empty cell; placement stops early once the board is
    /// full.
    /// </summary>
    private void GenerateRandomTiles(int maxCount = -1, int minGrade = 1, int maxGrade = 1)
    {
        int count = 0;
        if (maxCount < 0)
        {
            maxCount = _board.Size.x * _board.Size.y;
        }
        while (count < maxCount)
        {
            var emptyCells = _board.GetEmptyCells();
            if (emptyCells.Count == 0)
            {
                break;
            }

            int index = Random.Range(0, emptyCells.Count);
            var coords = emptyCells[index];
            // The integer Random.Range excludes its upper bound, hence maxGrade+1.
            int grade = Random.Range(minGrade, maxGrade+1);
            CreateTile(coords.x, coords.y, grade);
            count++;
        }
    }

    private Tile CreateTile(int x, int y, int grade)
    {
        var tile = Instantiate(GameSettings.Instance.TilePrefab);
        tile.transform.SetParent(_tilesContainer);
        tile.transform.localScale = Vector3.one;
        tile.SetCoords(x, y);
        // Level must be set before grade, because SetGrade clamps to the level's maximum grade.
        tile.SetLevel(TilesLevel);
        tile.SetGrade(grade);
        _board.SetTileAt(x, y, tile);
        return tile;
    }


    private void SetScores(int value)
    {
        Scores = value;
        if (!TutorialMode)
        {
            // The best score and the saved score are updated only outside tutorial mode; the score
            // message is always sent.
            MaxScores = Mathf.Max(MaxScores, Scores);
            StateData.Scores = Scores;
        }
        MessagesSystem.Send(this, new GameScoresMessage(this, MaxScores, Scores));
    }


    #region Public methods
    public bool Turn(TurnType turnType)
    {
        // Refuses a move outside WaitForTurn or while a changed move is still waiting to be
        // consumed; returns whether the board changed.
        if(State != GameState.WaitForTurn || _turnResult != null && _turnResult.IsChanged)
        {
            return false;
        }
        _turnResult = _board.Turn(turnType);
        return _turnResult.IsChanged;
    }

    public void SelectTile(Tile tile)
    {
        _selectedTile = tile;
    }

    public void Restart(GameStartParams startParams)
    {
        // Clears the saved game first so BeginCoroutine uses the given params instead of resuming.
        _startParams = startParams;
        _restartFlag = true;
        StateData.Reset();
        SwitchState(GameState.Begin);
    }

    public void SetDeadlockResolver(IDeadlockResolver resolver)
    {
        _deadlockResolver = resolver;
    }

    public void UndoBooster()
    {
        SwitchState(GameState.UndoBooster);
    }

    public bool CheckForUndo()
    {
        return _undoStack.Any();
    }

    public void ClearBooster()
    {
        SwitchState(GameState.ClearBooster);
    }

    public bool CheckForClear()
    {
        // True only when there is at least one tile of grade 2 or less and at least one above 2.
        return _board.Any(t => t.Grade <= 2) && _board.Any(t => t.Grade > 2);
    }

    public void UpgradeBooster(Action<bool> result = null)
    {
        _resultUpgrade = result;
        SwitchState(GameState.UpgradeBooster);
    }

    public void CancelUpgradeBooster()
    {
        _cancelUpgrade = true;
    }

    public bool CheckForUpgrade()
    {
        return true;
    }

    public bool CheckForHammer()
    {
        // At least two tiles are needed, so the hammer never empties the board.
        return _board.TilesCount > 1;
    }

    public void HammerBooster(Action<bool> result = null)
    {
        _resultHammer = result;
        SwitchState(GameState.HammerBooster);
    }

    public void CancelHammerBooster()
    {
        _cancelHammer = true;
    }
    #endregion

    #region Game debug
    /// <summary>
    /// Both debug flags take effect at the next CheckTurnResult and are cleared in End and CleanUp.
    /// </summary>
    void IGameDebug.GameOver()
    {
        _gameOverDebug = true;
    }

    void IGameDebug.GameWin()
    {
        _gameWinDebug = true;
    }
    #endregion
}
