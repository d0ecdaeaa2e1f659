/// <summary>
/// Event message with a string type and optional body; integer types are stored as their decimal
/// string, so 3 becomes "3".
/// </summary>
public class EventGeneric {
	public string type = string.Empty;
	public object body;
	public EventGeneric (string type, object body) {
		this.type = type;
		this.body = body;
	}
	public EventGeneric (string type) {
		this.type = type;
	}
	public EventGeneric (int type, object body) {
		this.type = "" + type;
		this.body = body;
	}
	public EventGeneric (int type) {
		this.type = "" + type;
	}
}
