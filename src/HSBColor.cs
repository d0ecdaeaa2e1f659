/// <summary>
/// Hue, saturation, brightness and alpha; used as offsets for recolouring, so values may be
/// negative.
/// </summary>
[System.Serializable]
public struct HSBColor
{
	public float h;
	public float s;
	public float b;
	public float a;

	public HSBColor(float h, float s, float b, float a)
	{
		this.h = h;
		this.s = s;
		this.b = b;
		this.a = a;
	}
}
