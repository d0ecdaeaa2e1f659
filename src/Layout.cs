using UnityEngine;

// Laoyouts are used by Panels to position Elements.  
public abstract class Layout : ICommandHandler {
	public string name;
	protected ICommandHandler parent;
	
	protected Layout() {
		
	}
	
	public void Init (string name, ICommandHandler parent) {
		this.name = name;
		this.parent = parent;
	}
	
	/// <summary>
	/// Commands go unchanged to the parent; with no parent they are dropped.
	/// </summary>
	public virtual void Handle (Command c) {
		// Propogate up
		if (parent != null) {
			parent.Handle(c);
		}
	}
}
