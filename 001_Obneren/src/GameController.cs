using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The sheep match board: cards in overlapping layers, a tray of slots and a side row. Only
/// uncovered cards can be picked; a picked card goes to the tray next to its kind, and three of a
/// kind in the tray clear and score. A full tray fails the game, an empty board wins it. The
/// power-ups Undo, Shuffle and MoveOut act on the board and the tray.
/// </summary>
public class GameController : NormalQController
{
    public static event Action OnGameFailed;
    public static event Action OnGameSuccess;

    /// <summary>
    /// The board in play; the power-ups act on it.
    /// </summary>
    public static GameController Instance { get; private set; }

    // Each kind is dealt this many times three, so the board can always be cleared in principle.
    const int SetsPerKind = 2;

    [SerializeField] MatchCard cardPrefab;
    [SerializeField] Transform boardParent;
    [SerializeField] Transform slotParent;
    [SerializeField] Transform moveOutParent;
    [SerializeField] List<Sprite> cardSprites;
    [SerializeField] float cardSize = 100f;
    [SerializeField] int slotCount = 7;
    [SerializeField] int moveOutCount = 3;

    private readonly List<MatchCard> _boardCards = new List<MatchCard>();
    private readonly List<MatchCard> _trayCards = new List<MatchCard>();
    private readonly List<MatchCard> _sideCards = new List<MatchCard>();
    // Picks still in the tray, oldest first; Undo takes the last one back.
    private readonly List<CardMoveRecord> _moves = new List<CardMoveRecord>();
    // Cards in the tray that were picked from the side row.
    private readonly HashSet<MatchCard> _fromSide = new HashSet<MatchCard>();
    private SheepMatchModel _model;
    private bool _isOver;

    public IReadOnlyList<MatchCard> BoardCards => _boardCards;
    public IReadOnlyList<MatchCard> TrayCards => _trayCards;
    public IReadOnlyList<MatchCard> SideCards => _sideCards;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        Init();
    }

    /// <summary>
    /// Deals a new board for the model's difficulty: 5 + Difficulty kinds on 2 + Difficulty layers.
    /// </summary>
    public void Init()
    {
        foreach (MatchCard card in _boardCards.Concat(_trayCards).Concat(_sideCards))
        {
            Destroy(card.gameObject);
        }
        _boardCards.Clear();
        _trayCards.Clear();
        _sideCards.Clear();
        _moves.Clear();
        _fromSide.Clear();
        _isOver = false;

        _model = this.GetModel<SheepMatchModel>();
        int difficulty = _model.Difficulty;
        int kindCount = 5 + difficulty;
        int layerCount = 2 + difficulty;

        // Even layers are a 5x5 grid, odd layers a 4x4 grid offset by half a card, so each card of
        // an odd layer overlaps up to four cards of the layer below.
        var cells = new List<KeyValuePair<int, Vector3>>();
        for (int layer = 0; layer < layerCount; layer++)
        {
            int side = layer % 2 == 0 ? 5 : 4;
            for (int x = 0; x < side; x++)
            {
                for (int y = 0; y < side; y++)
                {
                    var pos = new Vector3((x - (side - 1) / 2f) * cardSize, (y - (side - 1) / 2f) * cardSize, 0);
                    cells.Add(new KeyValuePair<int, Vector3>(layer, pos));
                }
            }
        }

        var kinds = new List<int>();
        for (int kind = 0; kind < kindCount; kind++)
        {
            for (int i = 0; i < 3 * SetsPerKind; i++)
            {
                kinds.Add(kind);
            }
        }
        Shuffle(cells);
        Shuffle(kinds);

        // Built from the bottom layer up, so upper cards are drawn over lower ones.
        var used = cells.Take(kinds.Count).OrderBy(c => c.Key).ToList();
        for (int i = 0; i < used.Count; i++)
        {
            MatchCard card = Instantiate(cardPrefab, boardParent);
            card.transform.localPosition = used[i].Value;
            card.Init(kinds[i], used[i].Key, GetSprite(kinds[i]), OnCardClick);
            _boardCards.Add(card);
        }
        foreach (MatchCard lower in _boardCards)
        {
            foreach (MatchCard upper in _boardCards)
            {
                if (upper.Layer > lower.Layer && Overlaps(upper, lower))
                {
                    lower.CoveredBy.Add(upper);
                }
            }
        }
        RefreshBoard();
    }

    public bool IsCovered(MatchCard card)
    {
        return card.CoveredBy.Any(c => _boardCards.Contains(c));
    }

    /// <summary>
    /// Returns the last picked card still in the tray to where it was picked from.
    /// </summary>
    public bool Undo()
    {
        if (_isOver || _moves.Count == 0)
        {
            return false;
        }
        CardMoveRecord move = _moves[_moves.Count - 1];
        _moves.RemoveAt(_moves.Count - 1);
        MatchCard card = move.card;
        _trayCards.Remove(card);
        if (_fromSide.Remove(card))
        {
            _sideCards.Add(card);
            card.transform.SetParent(moveOutParent, false);
        }
        else
        {
            // Kept in layer order, so the card is drawn between the layers it lies between.
            int index = _boardCards.FindIndex(c => c.Layer > card.Layer);
            _boardCards.Insert(index < 0 ? _boardCards.Count : index, card);
            card.transform.SetParent(boardParent, false);
            card.transform.localPosition = move.originalPosition;
        }
        LayoutRow(_trayCards);
        LayoutRow(_sideCards);
        RefreshBoard();
        return true;
    }

    /// <summary>
    /// Deals the kinds of the cards left on the board anew over the same places.
    /// </summary>
    public bool Shuffle()
    {
        if (_isOver || _boardCards.Count == 0)
        {
            return false;
        }
        List<int> kinds = _boardCards.Select(c => c.Kind).ToList();
        Shuffle(kinds);
        for (int i = 0; i < _boardCards.Count; i++)
        {
            _boardCards[i].SetKind(kinds[i], GetSprite(kinds[i]));
        }
        return true;
    }

    /// <summary>
    /// Moves the first cards of the tray to the side row, from which they can be picked again.
    /// </summary>
    public bool MoveOut()
    {
        if (_isOver || _trayCards.Count == 0)
        {
            return false;
        }
        int count = Mathf.Min(moveOutCount, _trayCards.Count);
        for (int i = 0; i < count; i++)
        {
            MatchCard card = _trayCards[0];
            _trayCards.RemoveAt(0);
            _moves.RemoveAll(m => m.card == card);
            _fromSide.Remove(card);
            _sideCards.Add(card);
            card.transform.SetParent(moveOutParent, false);
        }
        LayoutRow(_trayCards);
        LayoutRow(_sideCards);
        return true;
    }

    private void OnCardClick(MatchCard card)
    {
        if (_isOver)
        {
            return;
        }
        bool fromSide = _sideCards.Contains(card);
        if (!fromSide && (!_boardCards.Contains(card) || IsCovered(card)))
        {
            return;
        }

        _moves.Add(new CardMoveRecord(card, card.transform.localPosition));
        if (fromSide)
        {
            _sideCards.Remove(card);
            _fromSide.Add(card);
        }
        else
        {
            _boardCards.Remove(card);
        }
        // Goes next to the cards of its kind, else to the end.
        int last = _trayCards.FindLastIndex(c => c.Kind == card.Kind);
        _trayCards.Insert(last < 0 ? _trayCards.Count : last + 1, card);
        card.transform.SetParent(slotParent, false);

        List<MatchCard> same = _trayCards.FindAll(c => c.Kind == card.Kind);
        if (same.Count == 3)
        {
            foreach (MatchCard c in same)
            {
                _trayCards.Remove(c);
                _moves.RemoveAll(m => m.card == c);
                _fromSide.Remove(c);
                Destroy(c.gameObject);
            }
            _model.AddScore();
        }
        LayoutRow(_trayCards);
        LayoutRow(_sideCards);
        RefreshBoard();

        if (_boardCards.Count == 0 && _sideCards.Count == 0 && _trayCards.Count == 0)
        {
            OnGameSuccess?.Invoke();
        }
        else if (_trayCards.Count >= slotCount)
        {
            _isOver = true;
            OnGameFailed?.Invoke();
        }
    }

    private bool Overlaps(MatchCard a, MatchCard b)
    {
        Vector3 d = a.transform.localPosition - b.transform.localPosition;
        return Mathf.Abs(d.x) < cardSize && Mathf.Abs(d.y) < cardSize;
    }

    private void RefreshBoard()
    {
        foreach (MatchCard card in _boardCards)
        {
            card.transform.SetAsLastSibling();
            card.SetCovered(IsCovered(card));
        }
        foreach (MatchCard card in _trayCards.Concat(_sideCards))
        {
            card.SetCovered(false);
        }
    }

    private void LayoutRow(List<MatchCard> row)
    {
        for (int i = 0; i < row.Count; i++)
        {
            row[i].transform.localPosition = new Vector3(i * cardSize, 0, 0);
        }
    }

    private Sprite GetSprite(int kind)
    {
        return kind < cardSprites.Count ? cardSprites[kind] : null;
    }

    private static void Shuffle<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T t = list[i];
            list[i] = list[j];
            list[j] = t;
        }
    }
}
