/*
 * A gem owns a wrapper object holding a quad, whose material Init builds for the gem's type, plus
 * a drop animation and a shaker. Pool hides the wrapper and Init later reuses it, destroying the
 * previous material before creating a new one. Critical and SolidStone gems show one quarter of a
 * 2x2 atlas chosen by setAltasFrame, while other gems swap between base and selected textures.
 * Drop runs the animation, and with the Pool behaviour the gem returns itself to GamePieces when
 * the animation completes.
 */
using UnityEngine;

public class Gem
{
  public int metaValue;
  public int hp;
  public GemTypes type;
  public GemSubTypes subType;
  public bool isFrozen;
  private bool isAtlased;
  private AnimShaderOffset dropAnimation;
  private GemDropBehaviors dropBehavior;
  public Cell cell;
  public GameObject wrapper;
  public GameObject quad;
  private SimpleShake shaker;
  private GameBoardTypes gameBoardType;
  private Assets assets;
  private Texture texBase;
  private Texture texSelected;

  public Gem()
  {
    this.assets = Assets.GetInstance();
  }

  public void Destroy()
  {
    this.Reset();
    Object.Destroy(this.wrapper);
    this.quad = null;
    this.wrapper = null;
  }

  public void Reset()
  {
    this.texBase = null;
    this.texSelected = null;
    this.isFrozen = false;
  }

  public void Pool()
  {
    this.Reset();
    // Pool keeps the wrapper, quad and material alive, so a later Init only reactivates them.
    this.wrapper.SetActive(false);
  }

  public void Init(GemTypes type, GameBoardTypes gameBoardType, GemSubTypes subType = GemSubTypes.Undefined)
  {
    this.type = type;
    this.subType = subType;
    this.gameBoardType = gameBoardType;
    if (this.wrapper == null)
    {
      this.wrapper = Object.Instantiate<GameObject>(this.assets.gamePrefabGem);
      this.quad = this.wrapper.transform.Find("GemQuadGO").gameObject;
      // Scale 0.95 with offset 0.025 leaves an even 0.025 gap on each side: 0.025 + 0.95 + 0.025 =
      // 1.
      this.quad.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
      this.quad.transform.localPosition = new Vector3(0.025f, 0.025f, 0.0f);
      this.shaker = this.quad.GetComponent<SimpleShake>();
    }
    else
      this.wrapper.SetActive(true);
    if (this.quad.GetComponent<Renderer>().sharedMaterial != null)
    {
      // Each Init creates a fresh Material, so the previous one is destroyed first.
      Object.Destroy(this.quad.GetComponent<Renderer>().sharedMaterial);
      this.quad.GetComponent<Renderer>().sharedMaterial = null;
    }
    if (type == GemTypes.Critical)
    {
      this.quad.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("BattleGems/Gameboard Critskull"));
      this.quad.GetComponent<Renderer>().sharedMaterial.mainTexture = this.assets.gemTexRegLD[type];
      this.ShowCriticalState(0);
    }
    else if (type == GemTypes.SolidStone)
    {
      this.quad.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("BattleGems/Gameboard Gem"));
      this.quad.GetComponent<Renderer>().sharedMaterial.mainTexture = this.assets.gemTexRegLD[type];
      this.setAltasFrame(0);
      this.isAtlased = true;
      // Three hp maps to atlas frames 0 through 3 as Damage lowers it.
      this.hp = 3;
    }
    else
    {
      this.texBase = this.assets.gemTexRegLD[type];
      // Only the four common types load a selected texture.
      if (this.isCommon)
        this.texSelected = this.assets.gemTexRegSelLD[type];
      this.quad.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("BattleGems/Gameboard Gem"));
      this.quad.GetComponent<Renderer>().sharedMaterial.mainTexture = this.texBase;
    }
    if (this.dropAnimation == null)
      this.dropAnimation = this.quad.AddComponent<AnimShaderOffset>();
    // Every Init starts a fall from height 7 to 0 with the Hold behaviour.
    this.Drop(7f, 0.0f, GemDropBehaviors.Hold);
  }

  public void Freeze()
  {
    Debug.Log("Gem > Freeze ");
    // Freezing tints the gem's own material. Unfreeze restores a white colour and zero dodge.
    this.quad.GetComponent<Renderer>().sharedMaterial.SetColor("_Color", new Color(0.5f, 0.75f, 1.5f, 1f));
    this.quad.GetComponent<Renderer>().sharedMaterial.SetColor("_Dodge", new Color(0.35f, 0.35f, 0.65f, 0.0f));
    this.isFrozen = true;
  }

  public void Unfreeze()
  {
    this.quad.GetComponent<Renderer>().sharedMaterial.SetColor("_Color", new Color(1f, 1f, 1f, 1f));
    this.quad.GetComponent<Renderer>().sharedMaterial.SetColor("_Dodge", new Color(0.0f, 0.0f, 0.0f, 0.0f));
    this.isFrozen = false;
  }

  public void ChangeToGemType(GemTypes type)
  {
    this.type = type;
    this.subType = GemSubTypes.Undefined;
    this.texBase = this.assets.gemTexRegLD[type];
    this.texSelected = this.assets.gemTexRegSelLD[type];
    // The existing material and shader are kept; only the texture is swapped.
    this.quad.GetComponent<Renderer>().sharedMaterial.mainTexture = this.texBase;
  }

  public void SetGameBoardType(GameBoardTypes gameBoardType)
  {
    this.gameBoardType = gameBoardType;
  }

  public void ShowSelected()
  {
    if (this.quad == null)
      return;
    this.quad.GetComponent<Renderer>().sharedMaterial.mainTexture = this.texSelected;
  }

  public void HideSelected()
  {
    if (this.quad == null)
      return;
    this.quad.GetComponent<Renderer>().sharedMaterial.mainTexture = this.texBase;
  }

  public void ShowCriticalState(int numSelectedNeighbors)
  {
    // A critical gem under a cage with hp left always shows frame 0.
    if (this.cell != null && this.cell.isCaged && this.cell.GetCage().hp > 0)
      numSelectedNeighbors = 0;
    this.setAltasFrame(numSelectedNeighbors);
  }

  private void setAltasFrame(int frame)
  {
    // Frames 0, 1 and 2 each pick a different half-by-half window, and 3 or more picks the last.
    // Negative frames leave the window unchanged.
    if (frame == 0)
      this.quad.GetComponent<Renderer>().sharedMaterial.SetVector("_UVWindow", new Vector4(0.0f, 0.5f, 0.5f, 0.5f));
    else if (frame == 1)
      this.quad.GetComponent<Renderer>().sharedMaterial.SetVector("_UVWindow", new Vector4(0.5f, 0.5f, 0.5f, 0.5f));
    else if (frame == 2)
      this.quad.GetComponent<Renderer>().sharedMaterial.SetVector("_UVWindow", new Vector4(0.0f, 0.0f, 0.5f, 0.5f));
    else if (frame >= 3)
      this.quad.GetComponent<Renderer>().sharedMaterial.SetVector("_UVWindow", new Vector4(0.5f, 0.0f, 0.5f, 0.5f));
  }

  public bool MatchesType(Gem gem)
  {
    // Only this gem's type is screened; the other gem must be non-null.
    if (this.type == GemTypes.Undefined || this.type == GemTypes.Critical || this.type == GemTypes.Stone)
      return false;
    return this.type == gem.type;
  }

  public void Drop(float fromHeight, float toHeight, GemDropBehaviors behavior = GemDropBehaviors.Hold)
  {
    this.dropBehavior = behavior;
    this.dropAnimation.PlayTime(fromHeight, toHeight, FrameGameBoard.GEM_DROP_TIME, new AnimShaderOffset.CompletionCallback(this.dropComplete));
    this.dropAnimation.ForceMove();
  }

  private void dropComplete()
  {
    // Any behaviour other than Pool leaves the gem in place when the drop finishes.
    if (this.dropBehavior != GemDropBehaviors.Pool)
      return;
    GamePieces.ReturnGem(this);
  }

  public void Damage(int damage)
  {
    this.hp = this.hp - damage;
    // The frame is 3 minus hp. For example, a SolidStone at 3 hp hit once has 2 hp and shows frame
    // 1; at 0 hp it shows frame 3.
    this.setAltasFrame(3 - this.hp);
    if (this.hp <= 0)
      return;
    Vector3 zero = Vector3.zero;
    float strengthX = 0.04f + UnityEngine.Random.value * 0.13f;
    float strengthY = 0.04f + UnityEngine.Random.value * 0.13f;
    // The shake runs only while hp remains, with each strength in the range 0.04 to 0.17.
    this.shaker.Init(zero, 15f, 15f, strengthX, strengthY, 0.6f, AnimationRules.Oneshot);
  }

  public bool isCommon
  {
    get
    {
      return this.type == GemTypes.Magic || this.type == GemTypes.Pet || (this.type == GemTypes.Potion || this.type == GemTypes.Weapon);
    }
  }

  public bool isDestructible
  {
    get
    {
      return this.type != GemTypes.Stone && this.type != GemTypes.Quest && this.type != GemTypes.Win;
    }
  }

  public bool isStationary
  {
    get
    {
      return this.type == GemTypes.SolidStone || this.type == GemTypes.Win;
    }
  }

  public static void ResetShaderGlobals()
  {
    // These are global shader values, so every shader reading them is reset, not just this gem's.
    Shader.SetGlobalColor("_GemTint", Color.white);
    Shader.SetGlobalColor("_GemOverlay", new Color(0.5f, 0.5f, 0.5f, 0.5f));
  }
}
