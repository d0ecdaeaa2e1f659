/// <summary>
/// Payload of a type number and a node id; any field a constructor leaves unset stays zero.
/// </summary>
public class FBAPIRequestData {
    public int type;
    public int nodeid;

    public FBAPIRequestData() { }
    public FBAPIRequestData(int type) {
        this.type = type;
    }

    public FBAPIRequestData(int type, int nodeid) {
        this.type = type;
        this.nodeid = nodeid;
    }
}
