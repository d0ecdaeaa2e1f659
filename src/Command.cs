/// <summary>
/// Carries a command kind, the handler that sent it and an optional untyped payload; subclasses fix
/// the kind in their constructors and add typed fields for their own payload.
/// </summary>
public class Command {
    public ICommandHandler sender;
    public Commands type;
    public object memberValue;

    public Command () 
    {
    }
    public Command (ICommandHandler sender)
    {
        this.sender = sender;
    }

    public Command (Commands type, ICommandHandler sender) 
    {
        this.sender = sender;
        this.type = type;
    }

    public Command (Commands type, ICommandHandler sender, object memberValue)
    {
        this.sender = sender;
        this.type = type;
        this.memberValue = memberValue;
    }
}

/// <summary>
/// The base constructor only stores sender, so type is set afterwards and is always LoadScene for
/// this class.
/// </summary>
public class CommandLoadScene : Command {
	public SceneTypes SceneType;
    public CommandLoadScene (ICommandHandler sender, SceneTypes scenetype) : base(sender) 
    {
        type = Commands.LoadScene;
        SceneType = scenetype;
    }
}

public class CommandLoadShop : Command {
	public int StoryID;
	public CommandLoadShop (ICommandHandler sender, int storyID) : base (sender) 
	{
		type = Commands.LoadShop;
		StoryID = storyID;
	}
}

/// <summary>
/// Follows the same pattern as the other subclasses: the kind is LoadStore and the payload is a
/// product identifier string.
/// </summary>
public class CommandLoadStore : Command {
	public string productIdentifier;
	
	public CommandLoadStore (ICommandHandler sender, string productIdentifier) : base (sender) 
	{
		this.type = Commands.LoadStore;
		this.productIdentifier = productIdentifier;
	}
}
