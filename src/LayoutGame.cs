/*
 * Lays out the game screen from the screen aspect and the main camera's orthographic size. It
 * sizes board cells to fit, positions the board and its relatives, publishes the board's edges to
 * shaders, and places avatars, pets and two bars above the board. SetFrameParameters must run
 * before ArrangeFrames, because the cell counts drive the cell size.
 */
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
    // The centre is a fraction of world size, so -0.136 puts the board 13.6% of the world height
    // below the middle.
    this.gameboardCenter = new Vector2(0.0f, -0.136f);
  }

  public void SetFrameParameters(int cellsX, int cellsY)
  {
    this.cellsX = cellsX;
    this.cellsY = cellsY;
    this.gameBoard.SetParameters(cellsX, cellsY);
  }

  public void ArrangeFrames()
  {
    float screenWidth = Screen.width;
    float screenHeight = Screen.height;
    float aspect = screenWidth / screenHeight;
    float worldHeight = Camera.main.orthographicSize * 2f;
    float worldWidth = worldHeight * aspect;
    // For example, an orthographic size of 5 at 16:9 gives a 10 by 17.78 world. An 8x8 board then
    // gets min(2.11, 0.6375), which is 0.6375 per cell, so the board fills about half the height.
    float cellSize = Mathf.Min(0.95f * (worldWidth / this.cellsX), 0.51f * (worldHeight / this.cellsY));
    float halfBoardWidth = this.cellsX * cellSize * 0.5f;
    float halfBoardHeight = this.cellsY * cellSize * 0.5f;
    Vector2 boardCenter = new Vector2(this.gameboardCenter.x * worldWidth, this.gameboardCenter.y * worldHeight);
    // The origin is the board's lower-left corner, since the board is scaled by cellSize and cells
    // sit at integer coordinates from it.
    Vector3 boardOrigin = new Vector3(boardCenter.x - halfBoardWidth, boardCenter.y - halfBoardHeight, 0.0f);
    this.gameBoard.SetLocalPosition(boardOrigin);
    this.gameBoard.SetLocalScale(new Vector3(cellSize, cellSize, cellSize));
    this.gameboardRelatives.transform.localPosition = boardOrigin;
    this.gameboardRelatives.transform.localScale = new Vector3(cellSize, cellSize, cellSize);
    // The clip values are the board's top and bottom edges, for shaders that cut drawing outside
    // the board.
    Shader.SetGlobalFloat("_GlobalClipTop", boardCenter.y + halfBoardHeight);
    Shader.SetGlobalFloat("_GlobalClipBot", boardCenter.y - halfBoardHeight);
    Shader.SetGlobalFloat("_GlobalGemClipTop", boardCenter.y + halfBoardHeight);
    Shader.SetGlobalFloat("_GlobalGemClipBot", boardCenter.y - halfBoardHeight);
    float avatarSpacing = 650f;
    // Avatars scale from a 1400-unit reference width, stand 650 scaled units apart around the
    // centre and sit 19% of the world height up.
    float scaleAvatar = worldWidth / 1400f;
    float avatarX = avatarSpacing * scaleAvatar / 2f;
    float avatarY = 0.19f * worldHeight;
    float petX = 500f * scaleAvatar;
    float petY = avatarY + -32f * scaleAvatar;
    this.battle.left.myAvatar.transform.localPosition = new Vector3(-avatarX, avatarY, -0.1f);
    this.battle.left.myAvatar.transform.localScale = new Vector3(scaleAvatar, scaleAvatar, scaleAvatar);
    // Pets are optional, so each is placed only if its object exists.
    if (this.battle.left.petAvatar)
    {
      this.battle.left.petAvatar.transform.localPosition = new Vector3(-petX, petY, -0.11f);
      this.battle.left.petAvatar.transform.localScale = new Vector3(2f * scaleAvatar, 2f * scaleAvatar, 2f * scaleAvatar);
    }
    this.battle.right.myAvatar.transform.localPosition = new Vector3(avatarX, avatarY, -0.12f);
    // Right-side avatars are turned 180° about y so they face the left side.
    this.battle.right.myAvatar.transform.Rotate(0.0f, 180f, 0.0f);
    this.battle.right.myAvatar.transform.localScale = new Vector3(scaleAvatar, scaleAvatar, scaleAvatar);
    if (this.battle.right.petAvatar)
    {
      this.battle.right.petAvatar.transform.localPosition = new Vector3(petX, petY, -0.11f);
      this.battle.right.petAvatar.transform.Rotate(0.0f, 180f, 0.0f);
      this.battle.right.petAvatar.transform.localScale = new Vector3(2f * scaleAvatar, 2f * scaleAvatar, 2f * scaleAvatar);
    }
    float marginShare = 0.1f;
    float gapShare = 0.1f;
    float margin = marginShare * worldWidth;
    float gap = gapShare * worldWidth;
    // Each bar takes half the width minus a margin and half the gap. At a width of 17.78, that is
    // 8.89 - 1.78 - 0.89 = 6.22.
    float barWidth = worldWidth / 2f - margin - gap / 2f;
    float barHeight = 0.035f * worldHeight;
    float barLeftX = -(worldWidth / 2f) + margin;
    float barRightX = worldWidth / 2f - margin - barWidth;
    // The bar is centred midway between the avatar line and the board's top edge, less half its
    // height.
    float barY = (float) ((double) avatarY - ((double) avatarY - ((double) boardCenter.y + (double) halfBoardHeight)) / 2.0) - barHeight / 2f;
    this.battle.barLeft.SetPosition(barLeftX, barY, barWidth, barHeight);
    this.battle.barRight.SetPosition(barRightX, barY, barWidth, barHeight);
    // The label is pinned to the right bar's top-right corner.
    this.battle.barRightLabel.transform.localPosition = new Vector3(barRightX + barWidth, barY + barHeight, -0.5f);
    Text component = this.battle.barRightLabel.transform.Find("Label").GetComponent<Text>();
    Say.p("Aspect ratio  : " + aspect, SayVerbosity.Debugging);
    Say.p("Screen.width  : " + screenWidth, SayVerbosity.Debugging);
    Say.p("Screen.height : " + screenHeight, SayVerbosity.Debugging);
    Say.p("scaleAvatar   : " + scaleAvatar, SayVerbosity.Debugging);
  }
}
