/*
 * Registers the mod's message classes and their list containers with the save system, so
 * KingdomMessage trees can be written to and read back from campaign saves.
 */
using System.Collections.Generic;
using TaleWorlds.SaveSystem;

namespace RebellionCreateKingdom;

public class RebellionSaveDefiner : SaveableTypeDefiner
{
	public RebellionSaveDefiner() : base(1734949042)
	{
	}

	protected override void DefineClassTypes()
	{
		// These ids, together with the base number, identify each type in saved data.
		AddClassDefinition(typeof(HeroMessage), 1);
		AddClassDefinition(typeof(ClanMessage), 2);
		AddClassDefinition(typeof(KingdomMessage), 3);
	}

	protected override void DefineContainerDefinitions()
	{
		ConstructContainerDefinition(typeof(List<string>));
		ConstructContainerDefinition(typeof(List<HeroMessage>));
		ConstructContainerDefinition(typeof(List<ClanMessage>));
		ConstructContainerDefinition(typeof(List<KingdomMessage>));
	}
}
