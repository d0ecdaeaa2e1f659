/// <summary>
/// Command typed as a cut-scene event that carries the raw event string in Param.
/// </summary>
public class CommandCutSceneEvent : Command
{
	public string Param;
	
	public CommandCutSceneEvent(ICommandHandler sender, string param)
		: base(sender)
	{
		type = Commands.CutSceneEvent;
		Param = param;
	}
}
