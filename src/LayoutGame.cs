using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class LayoutGame : Layout
{
  protected int cellsX;
  protected int cellsY;
  public FrameGameBoard gameBoard;
  public Vector2 gameboardCenter;
  public GameObject gameboardRelatives;
  public FrameBattle battle;
  public Vector2 battleCenter;
  public FrameGameBG bg;
  public Vector2 bgCenter;

  public LayoutGame()
  {
    this.gameboardCenter = new Vector2(0.0f, -0.136f);
  }

  /// <summary>
  /// Call this before ArrangeFrames, which divides by cellsX and cellsY, so zero cells would give
  /// an infinite scale.
  /// </summary>
  public void SetFrameParameters(int cellsX, int cellsY)
  {
    this.cellsX = cellsX;
    this.cellsY = cellsY;
    this.gameBoard.SetParameters(cellsX, cellsY);
  }

  /// <summary>
  /// Sizes everything from the orthographic camera. For example, orthographic size 5 at 1080x1920
  /// gives a world height of 10 and a width of 5.625.
  /// </summary>
  public void ArrangeFrames()
  {
    float num1 = (float) Screen.width;
    float num2 = (float) Screen.height;
    float num3 = num1 / num2;
    float num4 = (float) ((double) Camera.main.orthographicSize * 2.0);
    float num5 = num4 * num3;
    // Cell size is the smaller of 95% of the width and 51% of the height per cell. A 7x8 board in
    // the example above gives min(0.763, 0.6375) = 0.6375.
    float f = Mathf.Min(0.95f * (num5 / (float) this.cellsX), 0.51f * (num4 / (float) this.cellsY));
    float num6 = (float) this.cellsX * f * 0.5f;
    float num7 = (float) this.cellsY * f * 0.5f;
    Vector2 vector2 = new Vector2(this.gameboardCenter.x * num5, this.gameboardCenter.y * num4);
    // The board's origin is its bottom-left corner, so half the board is subtracted from the
    // centre.
    Vector3 vec = new Vector3(vector2.x - num6, vector2.y - num7, 0.0f);
    this.gameBoard.SetLocalPosition(vec);
    this.gameBoard.SetLocalScale(new Vector3(f, f, f));
    this.gameboardRelatives.transform.localPosition = vec;
    this.gameboardRelatives.transform.localScale = new Vector3(f, f, f);
    // The gem clip bounds match the board top and bottom, so gems are clipped at the board edges.
    Shader.SetGlobalFloat("_GlobalClipTop", vector2.y + num7);
    Shader.SetGlobalFloat("_GlobalClipBot", vector2.y - num7);
    Shader.SetGlobalFloat("_GlobalGemClipTop", vector2.y + num7);
    Shader.SetGlobalFloat("_GlobalGemClipBot", vector2.y - num7);
    float num8 = 650f;
    // Battle art is authored against a 1400-unit-wide reference; a 5.625 width gives a scale of
    // about 0.004.
    float num9 = num5 / 1400f;
    float num10 = num8 * num9 / 2f;
    float num11 = 0.19f * num4;
    float num12 = 500f * num9;
    float num13 = num11 + -32f * num9;
    this.battle.left.myAvatar.transform.localPosition = new Vector3(-num10, num11, -0.1f);
    this.battle.left.myAvatar.transform.localScale = new Vector3(num9, num9, num9);
    if ((bool) ((UnityEngine.Object) this.battle.left.petAvatar))
    {
      this.battle.left.petAvatar.transform.localPosition = new Vector3(-num12, num13, -0.11f);
      this.battle.left.petAvatar.transform.localScale = new Vector3(2f * num9, 2f * num9, 2f * num9);
    }
    this.battle.right.myAvatar.transform.localPosition = new Vector3(num10, num11, -0.12f);
    // Rotate is relative, so each call turns this avatar another 180 degrees.
    this.battle.right.myAvatar.transform.Rotate(0.0f, 180f, 0.0f);
    this.battle.right.myAvatar.transform.localScale = new Vector3(num9, num9, num9);
    if ((bool) ((UnityEngine.Object) this.battle.right.petAvatar))
    {
      this.battle.right.petAvatar.transform.localPosition = new Vector3(num12, num13, -0.11f);
      this.battle.right.petAvatar.transform.Rotate(0.0f, 180f, 0.0f);
      this.battle.right.petAvatar.transform.localScale = new Vector3(2f * num9, 2f * num9, 2f * num9);
    }
    float num14 = 0.1f;
    float num15 = 0.1f;
    float num16 = num14 * num5;
    float num17 = num15 * num5;
    // Each bar is 35% of the screen width: half the width, minus a 10% margin, minus half of a 10%
    // centre gap.
    float num18 = (float) ((double) num5 / 2.0) - num16 - num17 / 2f;
    float num19 = 0.035f * num4;
    float num20 = (float) (-((double) num5 / 2.0)) + num16;
    float num21 = (float) ((double) num5 / 2.0) - num16 - num18;
    // The bar sits midway between the board top and the avatar height, shifted down by half its
    // own height.
    float num22 = (float) ((double) num11 - ((double) num11 - ((double) vector2.y + (double) num7)) / 2.0) - num19 / 2f;
    Vector4 vector4_1 = new Vector4(num20, num22, num18, num19);
    Vector4 vector4_2 = new Vector4(num21, num22, num18, num19);
    this.battle.barLeft.SetPosition(vector4_1.x, vector4_1.y, vector4_1.z, vector4_1.w);
    this.battle.barRight.SetPosition(vector4_2.x, vector4_2.y, vector4_2.z, vector4_2.w);
    Vector3 localPosition = this.battle.barRightLabel.transform.localPosition;
    localPosition = new Vector3(num21 + num18, num22 + num19, -0.5f);
    this.battle.barRightLabel.transform.localPosition = localPosition;
    Text component = this.battle.barRightLabel.transform.Find("Label").GetComponent<Text>();
    Say.p("Aspect ratio  : " + (object) num3, SayVerbosity.Debugging);
    Say.p("Screen.width  : " + (object) num1, SayVerbosity.Debugging);
    Say.p("Screen.height : " + (object) num2, SayVerbosity.Debugging);
    Say.p("scaleAvatar   : " + (object) num9, SayVerbosity.Debugging);
  }
}
