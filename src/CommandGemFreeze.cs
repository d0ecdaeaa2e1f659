/*
 * Builds a FreezeGems command that carries the gem type and the handler that sent it.
 */
using UnityEngine;

public class CommandGemFreeze : Command {

	public GemTypes gemType;
	
	public CommandGemFreeze(GemTypes gemType, ICommandHandler sender) : base(sender) {
		
		this.type = Commands.FreezeGems;
		this.gemType = gemType;
		
	}
}
