using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hit-point overlay on one cell, shown as a row of digit quads drawn from an atlas.
/// </summary>
public class Cage
{
  public int hp;
  public Cell cell;
  public GameObject go;
  private Frame frame;
  public static Material m_DoT;
  private List<GameObject> gos = new List<GameObject>();
  private static float spacing = 0.3f;

  public Cage(Frame frame)
  {
    this.frame = frame;
  }

  /// <summary>
  /// The cage starts hidden; Cell.Activate calls Show when it should appear.
  /// </summary>
  public void Init(Cell cell, int hp)
  {
    if ((UnityEngine.Object) Cage.m_DoT == (UnityEngine.Object) null)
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
      UnityEngine.Object.Destroy((UnityEngine.Object) this.gos[index]);
    UnityEngine.Object.Destroy((UnityEngine.Object) this.go);
    this.go = (GameObject) null;
    this.cell = (Cell) null;
    this.frame = (Frame) null;
  }

  /// <summary>
  /// At zero hp or below, this skips the shake and digit redraw, because the caller destroys the
  /// cage.
  /// </summary>
  public void Damage(int damage)
  {
    this.hp = this.hp - damage;
    if (this.hp <= 0)
      return;
    Vector3 vector3 = new Vector3(0.0f, 0.0f, 0.0f);
    SimpleShake component = this.go.transform.Find("cageMeshGO").gameObject.GetComponent<SimpleShake>();
    float strengthX = 0.02f + UnityEngine.Random.value * 0.06f;
    float strengthY = 0.02f + UnityEngine.Random.value * 0.06f;
    component.Init(vector3, 15f, 15f, strengthX, strengthY, 0.6f, AnimationRules.Oneshot);
    this.UpdateHPGO();
  }

  /// <summary>
  /// Rebuilds one quad per decimal digit of hp, destroying any earlier digits first.
  /// </summary>
  public void UpdateHPGO()
  {
    while (this.gos.Count > 0)
    {
      UnityEngine.Object.Destroy((UnityEngine.Object) this.gos[0]);
      this.gos.RemoveAt(0);
    }
    this.gos.Clear();
    Material material = Cage.m_DoT;
    string str = this.hp.ToString();
    Vector3 vector3_1 = new Vector3(0.0f, 0.0f, 0.0f);
    int index1 = 0;
    char[] charArray = str.ToCharArray();
    // Index into a 4x4 digit atlas, where '1' is cell 0.
    char[] chArray = new char[12]{ '1', '2', '3', '4', '5', '6', '7', '8', '9', '0', '!', '+' };
    foreach (char ch in charArray)
    {
      int index2 = System.Array.IndexOf<char>(chArray, ch);
      GameObject child = UnityEngine.Object.Instantiate<GameObject>(Assets.GetInstance().gamePrefabDamageChar);
      child.name = "digit_" + (object) index2;
      child.transform.SetParent(this.go.transform);
      child.GetComponent<Renderer>().material = material;
      Material material1 = child.GetComponent<Renderer>().material;
      // Atlas cell offset: '7' is index 6, which gives (0.5, 0.5), the third column of the second
      // row from the top.
      material1.SetVector("_Offset", new Vector4((float) (index2 % 4) / 4f, 0.75f - Mathf.Floor((float) index2 / 4f) / 4f, 0.0f, 0.0f));
      material1.SetVector("_Window", new Vector4(0.25f, 0.25f, 0.0f, 0.0f));
      child.GetComponent<Renderer>().material = material1;
      // This per-digit spacing is overwritten by the final positioning loop.
      Vector3 vector3_2 = new Vector3((float) index1 * Cage.spacing - (float) ((str.Length - 1) * ((double) Cage.spacing * 0.5)), 0.0f, -0.0001f * (float) index1);
      vector3_1 = new Vector3(0.55f, 0.52f, -0.25f);
      child.transform.localScale = new Vector3(0.65f, 0.65f, 0.5f);
      this.gos.Add(child);
      ++index1;
    }
    // Final layout: digits are 0.3 apart starting at 0.55 - (0.5n - 1)/2; two digits land at 0.55
    // and 0.85.
    float num1 = (float) (0.5 * (double) this.gos.Count - 1.0);
    float num2 = vector3_1.x - num1 / 2f;
    for (int index2 = 0; index2 < this.gos.Count; ++index2)
      this.gos[index2].transform.localPosition = new Vector3(num2 + 0.3f * (float) index2, 0.0f, -0.25f);
  }
}
