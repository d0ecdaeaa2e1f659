/// <summary>
/// Holds a gem type with an integer max and a float rate.
/// </summary>
public class NodeGemRule
{
  public GemTypes id;
  public int max;
  public float rate;
}
