/*
 * A cage overlay sits on a cell, holds hit points and shows them as a row of digit quads cut from
 * a shared texture atlas. The constructor only stores the frame, so Init must run next: it creates
 * the cage object, parents it under the frame, builds the digits and leaves the cage hidden until
 * Show. Damage lowers hp, shakes the mesh and rebuilds the digits while hp stays positive. At zero
 * or below it changes no visuals and leaves removal to the caller. Destroy removes the digit
 * objects and the cage object and drops its references.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Cage
{
  public int hp;
  public Cell cell;
  public GameObject go;
  private Frame frame;
  public static Material m_DoT;
  /// <summary>
  /// Digit objects currently shown, one per character of the hp text, rebuilt by UpdateHPGO.
  /// </summary>
  private List<GameObject> gos = new List<GameObject>();
  private static float spacing = 0.3f;

  public Cage(Frame frame)
  {
    this.frame = frame;
  }

  public void Init(Cell cell, int hp)
  {
    // The damage material is static, so it is shared by every cage and fetched on the first Init
    // only.
    if (Cage.m_DoT == null)
      Cage.m_DoT = Assets.GetInstance().materialDamageRed;
    this.cell = cell;
    this.hp = hp;
    this.go = UnityEngine.Object.Instantiate<GameObject>(Assets.GetInstance().gamePrefabCage);
    this.frame.AddChild(this.go);
    this.gos = new List<GameObject>();
    this.UpdateHPGO();
    this.go.SetActive(false);
  }

  public void Show()
  {
    this.go.SetActive(true);
  }

  public void Destroy()
  {
    for (int index = 0; index < this.gos.Count; ++index)
      UnityEngine.Object.Destroy(this.gos[index]);
    UnityEngine.Object.Destroy(this.go);
    this.go = null;
    this.cell = null;
    this.frame = null;
  }

  public void Damage(int damage)
  {
    this.hp = this.hp - damage;
    if (this.hp <= 0)
      return;
    // The shake acts on the child mesh, not the root, so the digits parented to the root stay
    // still. Each strength falls in the range 0.02 to 0.08.
    SimpleShake component = this.go.transform.Find("cageMeshGO").gameObject.GetComponent<SimpleShake>();
    float strengthX = 0.02f + UnityEngine.Random.value * 0.06f;
    float strengthY = 0.02f + UnityEngine.Random.value * 0.06f;
    component.Init(Vector3.zero, 15f, 15f, strengthX, strengthY, 0.6f, AnimationRules.Oneshot);
    this.UpdateHPGO();
  }

  public void UpdateHPGO()
  {
    // Old digits are destroyed before new ones are built, so a rebuild never leaves stale digits
    // behind.
    while (this.gos.Count > 0)
    {
      UnityEngine.Object.Destroy(this.gos[0]);
      this.gos.RemoveAt(0);
    }
    this.gos.Clear();
    Vector3 anchor = Vector3.zero;
    char[] atlasChars = new char[12]{ '1', '2', '3', '4', '5', '6', '7', '8', '9', '0', '!', '+' };
    foreach (char ch in this.hp.ToString())
    {
      // The atlas is a 4x4 grid of quarter-sized tiles. The character's index in atlasChars picks
      // the tile.
      int atlasIndex = System.Array.IndexOf(atlasChars, ch);
      GameObject child = UnityEngine.Object.Instantiate<GameObject>(Assets.GetInstance().gamePrefabDamageChar);
      child.name = "digit_" + atlasIndex;
      child.transform.SetParent(this.go.transform);
      child.GetComponent<Renderer>().material = Cage.m_DoT;
      // Reading Renderer.material hands back a per-renderer copy, so the offsets set below change
      // only this digit and not the shared m_DoT.
      Material material = child.GetComponent<Renderer>().material;
      // The column is index % 4 and the row offset is 0.75 minus a quarter per row. For example,
      // '5' has index 4, giving offset (0, 0.5).
      material.SetVector("_Offset", new Vector4((atlasIndex % 4) / 4f, 0.75f - Mathf.Floor(atlasIndex / 4f) / 4f, 0.0f, 0.0f));
      material.SetVector("_Window", new Vector4(0.25f, 0.25f, 0.0f, 0.0f));
      child.GetComponent<Renderer>().material = material;
      anchor = new Vector3(0.55f, 0.52f, -0.25f);
      child.transform.localScale = new Vector3(0.65f, 0.65f, 0.5f);
      this.gos.Add(child);
    }
    // This centres the row around anchor.x, with digits 0.3 apart. Two digits give shift 0 and a
    // start of 0.55. Three digits give shift 0.5 and a start of 0.3, so they sit at 0.3, 0.6 and
    // 0.9.
    float shift = 0.5f * this.gos.Count - 1f;
    float startX = anchor.x - shift / 2f;
    for (int index = 0; index < this.gos.Count; ++index)
      this.gos[index].transform.localPosition = new Vector3(startX + Cage.spacing * index, 0.0f, -0.25f);
  }
}
