// Stand-in for the game's Helpers namespace (plain, not the game's code): the party, faction, text and hero helpers
// the mod calls.
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Localization;

namespace Helpers
{
    public static class MobilePartyHelper
    {
        // A new party led by the hero; a party the hero led before is left without its leader.
        public static MobileParty SpawnLordParty(Hero hero, Settlement spawnSettlement)
        {
            if (hero.PartyBelongedTo != null) hero.PartyBelongedTo.LeaderHero = null;
            hero.PartyBelongedTo = new MobileParty { LeaderHero = hero };
            Campaign.Current.MobileParties.Add(hero.PartyBelongedTo);
            return hero.PartyBelongedTo;
        }
    }

    public static class FactionHelper
    {
        public static TextObject GetAdjectiveForFactionCulture(CultureObject culture) => culture.Name;
    }

    public static class StringHelpers
    {
        public static void SetCharacterProperties(string tag, CharacterObject character, TextObject textObject = null, bool includeDetails = false) =>
            textObject?.SetTextVariable(tag + ".NAME", character.Name);
    }

    public static class HeroCreator
    {
        private static int _count;

        // A new hero after the template, named by it and numbered.
        public static Hero CreateSpecialHero(CharacterObject template, Settlement bornSettlement = null, Clan faction = null, Clan supporterOfClan = null, int age = -1)
        {
            _count++;
            var hero = new Hero($"hero_{_count}", new TextObject($"{template.Name} {_count}"), bornSettlement?.Culture, template.IsFemale, age);
            hero.Clan = faction;
            return hero;
        }
    }
}
