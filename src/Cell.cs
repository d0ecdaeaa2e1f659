/*
 * A board cell holds at most one gem plus optional cage and slime overlays, and mirrors the gem's
 * type in boolean flags that SetGem recomputes. Overlays are created under the owning board and
 * damaged through DamageCage and DamageSlime, which destroy an overlay once its hp runs out; Clear
 * and ClearOverlays remove them outright. Selection visuals, a looping highlight and a beam drawn
 * when the cell is reached from a neighbour, are created on first use and reused afterwards. Hold
 * and Cancel switch them to a Kill-rule animation. EmptyClusterNeighbors allocates the neighbour
 * slots, so it must run before AddNeighbor.
 */
using UnityEngine;

public class Cell
{
  private Gem gem;
  private Cage cage;
  private Slime slime;
  private FrameGameBoard gameboard;
  /// <summary>
  /// The position stays (-1,-1) only until the constructor sets the real grid coordinates.
  /// </summary>
  public Vector2i position = new Vector2i(-1, -1);
  /// <summary>
  /// AddNeighbor fills four slots by relative position: x-1 goes to 0, y+1 to 1, x+1 to 2 and y-1
  /// to 3.
  /// </summary>
  public Cell[] neighbors;
  public Cluster cluster;
  private GameObject selectionGO;
  private GameObject selectionGOFX;
  private SpriteAnimator selectionScript;
  private GameObject selectionBeamGO;
  private GameObject selectionBeamGOFX;
  private SpriteAnimator selectionBeamScript;
  public int breakValue;
  public bool isCaged;
  public bool isSlimed;
  public bool isBreakableStone;
  public bool isCritical;
  public bool isBomb;
  public bool isHeal;
  public bool isQuest;
  public bool isWin;
  public bool hasGem;
  public bool isSelected;
  public bool isBlastPending;
  public bool isFrozen;
  /// <summary>
  /// Depth offsets relative to the cell: the selection effect sits at -0.003 and the beam at
  /// +0.003. AddCage and AddSlime use -0.002 and -0.001.
  /// </summary>
  private float selectionFXZBase = -0.003f;
  private float selectionFXZOffset = -0.0001f;
  private float selectionBeamZBase = 0.003f;

  public GemTypes Type
  {
    get
    {
      // An empty cell reports Undefined rather than failing.
      return this.gem == null ? GemTypes.Undefined : this.gem.type;
    }
  }

  public GemSubTypes SubType
  {
    get
    {
      return this.gem == null ? GemSubTypes.Undefined : this.gem.subType;
    }
  }

  public Cell(int x, int y, FrameGameBoard gameboard)
  {
    this.position = new Vector2i(x, y);
    this.gameboard = gameboard;
  }

  public void Destroy()
  {
    this.Clear();
  }

  public void Clear()
  {
    // The gem goes back to GamePieces before the reference is dropped. Clear then resets flags and
    // overlays so the cell can be reused.
    GamePieces.ReturnGem(this.gem);
    this.gem = null;
    this.hasGem = false;
    this.isBreakableStone = false;
    this.isCritical = false;
    this.isBomb = false;
    this.isHeal = false;
    this.isSelected = false;
    this.isBlastPending = false;
    this.isFrozen = false;
    if (this.slime != null)
      this.slime.Destroy();
    this.slime = null;
    this.isSlimed = false;
    if (this.cage != null)
      this.cage.Destroy();
    this.cage = null;
    this.isCaged = false;
    // This also detaches the cell from its cluster and replaces the neighbour array with four
    // empty slots.
    this.EmptyClusterNeighbors();
  }

  /// <summary>
  /// The gem must be non-null here, because the first selection calls ShowSelected on it. The
  /// highlight and beam objects are built only when missing; later calls reuse them and restart
  /// their animations.
  /// </summary>
  public void SelectionStart(Cell previousCell = null)
  {
    if (!this.isSelected)
      this.gem.ShowSelected();
    if (this.selectionGO == null)
    {
      this.selectionGO = Object.Instantiate<GameObject>(Assets.GetInstance().gamePrefabSelectionFX);
      this.selectionGOFX = this.selectionGO.transform.Find("SelectionFXQuad").gameObject;
      this.selectionGOFX.GetComponent<Renderer>().material = Assets.GetInstance().materialSelectionHold;
      this.gameboard.AddChild(this.selectionGO);
      this.selectionScript = this.selectionGO.GetComponent<SpriteAnimator>();
      this.selectionGO.transform.localPosition = new Vector3(this.position.x, this.position.y, this.selectionFXZBase);
      this.selectionGO.transform.localScale = Vector3.one;
    }
    else if (this.selectionGOFX.GetComponent<Renderer>().material != Assets.GetInstance().materialSelectionHold)
      this.selectionGOFX.GetComponent<Renderer>().material = Assets.GetInstance().materialSelectionHold;
    // This runs on every call, so selecting again restarts the looping highlight.
    this.selectionScript.Set(this.selectionGO, this.selectionGOFX, 7, 20f, 0.0f, new Vector2(0.3333333f, 0.3333333f), AnimationRules.Loop);
    if (previousCell != null)
    {
      if (this.selectionBeamGO == null)
      {
        this.selectionBeamGO = Object.Instantiate<GameObject>(Assets.GetInstance().gamePrefabSelectionBeam);
        this.selectionBeamGOFX = this.selectionBeamGO.transform.Find("SelectionBeamQuad").gameObject;
        this.selectionBeamGOFX.GetComponent<Renderer>().material = Assets.GetInstance().materialSelectionBeam;
        this.gameboard.AddChild(this.selectionBeamGO);
        this.selectionBeamScript = this.selectionBeamGO.GetComponent<SpriteAnimator>();
        this.selectionBeamGO.transform.localPosition = new Vector3(this.position.x + 0.5f, this.position.y + 0.5f, this.selectionBeamZBase);
        this.selectionBeamGO.transform.localScale = Vector3.one;
        // The beam rotation is set only when the beam is created, based on where the previous cell
        // lies. Below (y-1) turns it 180°, left turns it 90° and right turns it -90°. A previous
        // cell above keeps the prefab's rotation.
        if (previousCell.position.y == this.position.y - 1)
          this.selectionBeamGO.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 180f));
        else if (previousCell.position.x == this.position.x - 1)
          this.selectionBeamGO.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 90f));
        else if (previousCell.position.x == this.position.x + 1)
          this.selectionBeamGO.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -90f));
      }
      this.selectionBeamScript.Set(this.selectionBeamGO, this.selectionBeamGOFX, 2, 14f, 0.0f, new Vector2(0.5f, 1f), AnimationRules.Loop);
    }
    this.isSelected = true;
  }

  public void SelectionHold()
  {
    // This does nothing unless the cell is selected and its highlight exists and is not already
    // set to kill. Unlike SelectionCancel, it keeps isSelected true and restores no gem texture.
    if (!this.isSelected || this.selectionScript == null || this.selectionScript.isSetToKill)
      return;
    this.selectionGOFX.GetComponent<Renderer>().material = Assets.GetInstance().materialSelectionCancel;
    this.selectionScript.Set(this.selectionGO, this.selectionGOFX, 6, 21f, 0.0f, new Vector2(0.3333333f, 0.5f), AnimationRules.Kill);
  }

  public void SelectionCancel()
  {
    if (!this.isSelected)
      return;
    // The gem must exist while selected, since its base texture is restored here.
    this.gem.HideSelected();
    if (this.selectionScript != null && !this.selectionScript.isSetToKill)
    {
      this.selectionGOFX.GetComponent<Renderer>().material = Assets.GetInstance().materialSelectionCancel;
      this.selectionScript.Set(this.selectionGO, this.selectionGOFX, 6, 21f, 0.0f, new Vector2(0.3333333f, 0.5f), AnimationRules.Kill);
    }
    if (this.selectionBeamScript != null && !this.selectionBeamScript.isSetToKill)
      this.selectionBeamScript.Set(this.selectionBeamGO, this.selectionBeamGOFX, 0, 14f, 0.0f, new Vector2(0.5f, 1f), AnimationRules.Kill);
    this.isSelected = false;
  }

  public Gem GetGem()
  {
    return this.gem;
  }

  /// <summary>
  /// Every flag is cleared first, so a reused cell keeps nothing from its previous gem. A null gem
  /// leaves hasGem false.
  /// </summary>
  public void SetGem(Gem gem)
  {
    this.isBreakableStone = false;
    this.isCritical = false;
    this.isBomb = false;
    this.isHeal = false;
    this.isWin = false;
    this.isQuest = false;
    this.hasGem = false;
    this.isSelected = false;
    this.isBlastPending = false;
    this.isFrozen = false;
    this.breakValue = 0;
    this.gem = gem;
    if (gem == null)
      return;
    gem.cell = this;
    if (gem.type == GemTypes.SolidStone)
      this.isBreakableStone = true;
    else if (gem.type == GemTypes.Critical)
    {
      // A critical gem also counts as a bomb, so code that checks isBomb covers critical gems too.
      this.isCritical = true;
      this.isBomb = true;
    }
    else if (gem.type == GemTypes.Bomb)
      this.isBomb = true;
    else if (gem.type == GemTypes.Heal)
      this.isHeal = true;
    else if (gem.type == GemTypes.Win)
      this.isWin = true;
    else if (gem.type == GemTypes.Quest)
      this.isQuest = true;
    // The board decides freezing per gem type, independently of the type flags above.
    if (this.gameboard.IsTypeFrozen(gem.type))
      this.isFrozen = true;
    this.hasGem = true;
  }

  public void AddCage(int hp)
  {
    // The cage is parented to the board and positioned at the cell's grid coordinates. Init leaves
    // it hidden until Activate calls Show.
    this.cage = new Cage(this.gameboard);
    this.cage.Init(this, hp);
    this.cage.go.transform.localPosition = new Vector3(this.position.x, this.position.y, -0.002f);
    this.cage.go.transform.localScale = Vector3.one;
    this.isCaged = true;
  }

  public Cage GetCage()
  {
    return this.cage;
  }

  public void AddSlime(int hp)
  {
    this.slime = new Slime(this.gameboard);
    this.slime.Init(this, hp);
    this.slime.go.transform.localPosition = new Vector3(this.position.x, this.position.y, -0.001f);
    this.slime.go.transform.localScale = Vector3.one;
    this.isSlimed = true;
  }

  public Slime GetSlime()
  {
    return this.slime;
  }

  /// <summary>
  /// This returns Undefined when there is no cage, Hit while hp remains and Kill after removing the
  /// cage. For example, a cage with 2 hp hit once returns Hit and shows "1"; a second hit brings hp
  /// to 0 and returns Kill.
  /// </summary>
  public CellAttackResults DamageCage(int damage = 1)
  {
    if (!this.isCaged)
      return CellAttackResults.Undefined;
    this.cage.Damage(damage);
    if (this.cage.hp > 0)
      return CellAttackResults.Hit;
    this.cage.Destroy();
    this.cage = null;
    this.isCaged = false;
    return CellAttackResults.Kill;
  }

  public CellAttackResults DamageSlime(int damage = 1)
  {
    if (!this.isSlimed)
      return CellAttackResults.Undefined;
    this.slime.Damage(damage);
    if (this.slime.hp > 0)
      return CellAttackResults.Hit;
    this.slime.Destroy();
    this.slime = null;
    this.isSlimed = false;
    return CellAttackResults.Kill;
  }

  /// <summary>
  /// Nothing here checks for a gem. On Kill the gem stays in the cell, and the caller must clear
  /// it.
  /// </summary>
  public CellAttackResults DamageGem(int damage = 1)
  {
    this.gem.Damage(damage);
    return this.gem.hp <= 0 ? CellAttackResults.Kill : CellAttackResults.Hit;
  }

  public void ClearOverlays()
  {
    if (this.isSlimed)
    {
      this.slime.Destroy();
      this.slime = null;
      this.isSlimed = false;
    }
    if (!this.isCaged)
      return;
    this.cage.Destroy();
    this.cage = null;
    this.isCaged = false;
  }

  public void Freeze()
  {
    this.isFrozen = true;
    this.gem.Freeze();
  }

  public void Unfreeze()
  {
    this.isFrozen = false;
    this.gem.Unfreeze();
  }

  public bool MatchesType(Cell cell)
  {
    // Both cells need gems of the same type, and neither may be Undefined, Critical or Stone.
    // SolidStone is not excluded here.
    return this.gem != null && cell.gem != null && (this.gem.type != GemTypes.Undefined && cell.gem.type != GemTypes.Undefined && (this.gem.type != GemTypes.Critical && cell.gem.type != GemTypes.Critical) && (this.gem.type != GemTypes.Stone && cell.gem.type != GemTypes.Stone)) && this.gem.type == cell.gem.type;
  }

  public void EmptyClusterNeighbors()
  {
    this.cluster = null;
    this.neighbors = new Cell[4];
  }

  public void AddNeighbor(Cell neighbor)
  {
    // This duplicate check ends the mutual call below. When A adds B, B adds A and calls
    // A.AddNeighbor(B) again, which finds B already stored and returns.
    if (System.Array.IndexOf(this.neighbors, neighbor) > -1)
      return;
    Vector2i position1 = this.position;
    Vector2i position2 = neighbor.position;
    if (position2.x == position1.x - 1)
      this.neighbors[0] = neighbor;
    else if (position2.y == position1.y + 1)
      this.neighbors[1] = neighbor;
    else if (position2.x == position1.x + 1)
      this.neighbors[2] = neighbor;
    else if (position2.y == position1.y - 1)
      this.neighbors[3] = neighbor;
    neighbor.AddNeighbor(this);
  }

  public int NeighborCount()
  {
    int num = 0;
    // The null check lets this run on a cell whose neighbours have never been allocated.
    if (this.neighbors != null)
    {
      for (int index = 0; index < this.neighbors.Length; ++index)
      {
        if (this.neighbors[index] != null)
          ++num;
      }
    }
    return num;
  }

  /// <summary>
  /// This reveals a cage that Init created hidden; a cell without a cage is left unchanged.
  /// </summary>
  public void Activate()
  {
    if (this.cage == null)
      return;
    this.cage.Show();
  }
}
