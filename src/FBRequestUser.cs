/// <summary>
/// Minimal sender or recipient record holding an id string and a name.
/// </summary>
public class FBRequestUser {
    public string id;
    public string name;
}
