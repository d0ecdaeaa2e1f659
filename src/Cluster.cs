/*
 * A cluster groups cells, and each member points back to it through Cell.cluster. Absorb moves
 * another cluster's cells into this one and empties the donor. IsValid decides whether the group
 * is usable from its type, its size compared with SceneGame.MIN_SELECTION_SIZE and how many
 * members have fewer than two neighbours.
 */
using System.Collections.Generic;
using UnityEngine;

public class Cluster
{
  private Rect bounds;
  private bool hasNeighborMap;
  private List<Cell> list = new List<Cell>();

  public GemTypes type
  {
    get
    {
      // The type comes from the first cell, and an empty cluster reports Undefined.
      return this.list.Count > 0 ? this.list[0].Type : GemTypes.Undefined;
    }
  }

  public int size
  {
    get
    {
      return this.list.Count;
    }
  }

  public void Destroy()
  {
    this.list.Clear();
  }

  public void AddCell(Cell cell)
  {
    // A cell already present is ignored, so merging overlapping clusters adds no duplicates.
    if (this.list.IndexOf(cell) != -1)
      return;
    cell.cluster = this;
    this.list.Add(cell);
  }

  public Cell[] GetCells()
  {
    return this.list.ToArray();
  }

  public void Absorb(Cluster cluster)
  {
    // Without this guard, a cluster absorbing itself would clear its own list.
    if (cluster == this)
      return;
    foreach (Cell cell in cluster.GetCells())
      this.AddCell(cell);
    cluster.Destroy();
  }

  public bool IsValid()
  {
    int num = 0;
    using (List<Cell>.Enumerator enumerator = this.list.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        // This counts loosely linked members, those with fewer than two neighbours.
        if (enumerator.Current.NeighborCount() < 2)
          ++num;
      }
    }
    if (this.type == GemTypes.Stone || this.type == GemTypes.SolidStone || this.size < SceneGame.MIN_SELECTION_SIZE)
      return false;
    // For example, if MIN_SELECTION_SIZE were 3, sizes 5 and up would always pass. Size 4 would
    // pass with at most 3 loose members, and size 3 with at most 2.
    if (this.size > SceneGame.MIN_SELECTION_SIZE + 1)
      return true;
    if (num <= this.size - SceneGame.MIN_SELECTION_SIZE + 2)
      return true;
    Say.p("Invalid group!", SayVerbosity.Debugging);
    using (List<Cell>.Enumerator enumerator = this.list.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        Cell current = enumerator.Current;
        Say.p(" > " + current.position, SayVerbosity.Debugging);
      }
    }
    return false;
  }
}
