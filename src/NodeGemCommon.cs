/// <summary>
/// Pairs a gem type with a weight, both plain public fields.
/// </summary>
public class NodeGemCommon
{
  public GemTypes id;
  public float weight;
}
