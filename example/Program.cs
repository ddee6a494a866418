// The example plays the game's part: it loads the module from its SubModule.xml as the game does, starts a
// campaign on a small world and plays the mod's jobs by commands typed one a line.
using System;
using System.Linq;
using MCM.UI;
using RebellionCreateKingdom.Helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace Example
{
    /// <summary>
    /// Drives the module from the console. Each command reads or changes the static
    /// Campaign.Current and the counters of RebellionsManager, so nothing is carried from one
    /// command to the next except the module and the last save.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// This list is printed at start and after any line that no case accepts, so a new case
        /// should be added here too.
        /// </summary>
        private const string Commands = "show, menu, set ID VALUE, day, disband TOWN, destroy CLAN, save, new, load, quit";

        /// <summary>
        /// World.Create is handed to Module.Load as the builder of the world, so the campaigns the
        /// module starts get the kingdoms, clans and settlements that World.Create makes.
        /// </summary>
        public static Module LoadModule() => Module.Load(World.Create, "RebellionCreateKingdom");

        public static void Main()
        {
            // A campaign must exist before Show runs, because Show reads Kingdom.All, Clan.All and
            // Campaign.Current, and all of these go through Campaign.Current.
            var module = LoadModule();
            module.NewCampaign();
            Show();
            Console.WriteLine($"Commands: {Commands}");
            // Stays null until the first "save". The load case is guarded on it, so "load" before
            // any save falls through to the help message.
            CampaignDataStore save = null;
            string line;
            // The loop ends at end of input or at a line that is exactly "quit" once its outer
            // spaces are trimmed. A line such as "quit now" does not quit and reaches the default
            // case.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                // Only spaces split words, and runs of them are dropped. So "disband  Fort
                // Lucia" gives the argument "Fort Lucia", and names of several words still match.
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                string argument = string.Join(" ", words.Skip(1));
                switch (words.FirstOrDefault())
                {
                    // A line that is empty or all spaces gives no words, so FirstOrDefault is null
                    // and the line is ignored.
                    case null:
                        break;
                    case "show":
                        Show();
                        break;
                    case "menu":
                        OptionsScreen.Show(Console.Out);
                        break;
                    // Needs exactly an id and a value. "set x", or a value that contains a space,
                    // goes to the default message instead of Change.
                    case "set" when words.Length == 3:
                        Console.WriteLine(OptionsScreen.Change(words[1], words[2]));
                        break;
                    case "day":
                        Campaign.Current.PassDay();
                        Console.WriteLine($"A day passes. Rebellions counted: {RebellionsManager.RebellionClanNumber}");
                        break;
                    // The guard looks up the settlement by id or shown name. When none matches,
                    // the pattern fails and the default case prints the help, so an unknown town
                    // is never reported as unknown.
                    case "disband" when Settlement.All.FirstOrDefault(s => Is(argument, s.StringId, s.Name)) is { } town:
                        // Raises the disband event itself, with the settlement and its owner's
                        // clan, and only when that clan is marked as rebel. OwnerClan follows the
                        // owner hero's clan, so it is null for a settlement with no owner.
                        if (town.OwnerClan is { IsRebelClan: true } rebels) CampaignEvents.RebelliousClanDisbandedAtSettlement.Invoke(town, rebels);
                        else Console.WriteLine($"No rebel clan holds {town.Name}.");
                        break;
                    // Eliminated clans are skipped, so destroying the same clan a second time
                    // finds nothing and prints the help.
                    case "destroy" when Clan.All.FirstOrDefault(c => !c.IsEliminated && Is(argument, c.StringId, c.Name)) is { } clan:
                        // Marks the clan eliminated and raises the clan-destroyed event. That
                        // event is how the mod's count can change before the next line prints it.
                        DestroyClanAction.ApplyByFailedRebellion(clan);
                        Console.WriteLine($"{clan.Name} is destroyed. Rebellions counted: {RebellionsManager.RebellionClanNumber}");
                        break;
                    case "save":
                        // Each save replaces the previous one, so only the latest can be loaded.
                        save = module.Save();
                        Console.WriteLine("Saved.");
                        break;
                    case "new":
                        module.NewCampaign();
                        Console.WriteLine("A new campaign starts.");
                        break;
                    case "load" when save != null:
                        // Starts a fresh campaign from the kept save, so the same save can be
                        // loaded again after "new" or after more days have passed.
                        module.NewCampaign(save);
                        Console.WriteLine($"Loaded. Rebellions counted: {RebellionsManager.RebellionClanNumber}; kingdom names used: {string.Join(", ", RebellionsManager.KingdomNames)}");
                        break;
                    default:
                        Console.WriteLine($"Cannot do \"{line.Trim()}\". Commands: {Commands}");
                        break;
                }
            }
        }

        /// <summary>
        /// An exact, case-sensitive match on StringId or on the name's text. "Fort Lucia" and
        /// "fort_lucia" both find the castle; "fort lucia" finds nothing.
        /// </summary>
        private static bool Is(string argument, string id, TextObject name) => argument == id || argument == name.ToString();

        // Each kingdom with its ruling clan, settlements and wars; each clan with its kingdom and heroes.
        public static void Show()
        {
            // Eliminated kingdoms are left out. A kingdom with no ruling clan prints an empty
            // ruler. Its wars come from FactionManager, which lists only map factions that are not
            // eliminated.
            foreach (var kingdom in Kingdom.All.Where(k => !k.IsEliminated))
                Console.WriteLine($"Kingdom {kingdom.Name} [{kingdom.StringId}, {kingdom.Culture.StringId}] ruled by {kingdom.RulingClan?.Name}; " +
                    $"settlements: {string.Join(", ", kingdom.Settlements.Select(s => s.Name))}; at war with: {string.Join(", ", FactionManager.GetEnemyFactions(kingdom).Select(f => f.Name))}");
            foreach (var clan in Clan.All.Where(c => !c.IsEliminated))
            {
                // A clan outside any kingdom, such as the mercenaries or a new rebel clan, prints
                // "none". Its settlements are those whose owner hero belongs to the clan.
                Console.WriteLine($"Clan {clan.Name} [{clan.StringId}] kingdom: {clan.Kingdom?.Name.ToString() ?? "none"}{(clan.IsRebelClan ? ", rebels" : "")}" +
                    $"{(clan.IsClanTypeMercenary ? ", mercenaries" : "")}, renown {clan.Renown}, banner icon {clan.Banner.IconMeshId}; settlements: {string.Join(", ", clan.Settlements.Select(s => s.Name))}");
                // A hero who is in no party gets no party note. A party that is not in a
                // settlement is shown as in the field.
                foreach (var hero in clan.Heroes)
                    Console.WriteLine($"  {hero.Name} ({(hero.IsFemale ? "female" : "male")}, {hero.Gold} gold{(hero.PartyBelongedTo is { } party ? $", party in {party.CurrentSettlement?.Name.ToString() ?? "the field"}" : "")}) " +
                        string.Join(" ", hero.HeroDeveloper.Skills.Select(s => $"{s.Key} {s.Value}")));
            }
            // Counts every mobile party of the current campaign whose LeaderHero is null.
            Console.WriteLine($"Parties without a leader: {Campaign.Current.MobileParties.Count(p => p.LeaderHero == null)}");
        }
    }

    // The small world of every new campaign: four kingdoms, the player's clan in the empire, six towns and a castle.
    public static class World
    {
        // The cultures stay across campaigns, as the game's objects do, so that a save finds them again.
        public static readonly CultureObject Empire = Culture("empire", "Imperial", 101), Vlandia = Culture("vlandia", "Vlandian", 201),
            Aserai = Culture("aserai", "Aserai", 301), Sturgia = Culture("sturgia", "Sturgian", 401);

        /// <summary>
        /// Each culture gets two rebel templates, a man and then a woman, and three banner icons
        /// counted up from firstIcon. For example, Vlandia with 201 gets 201, 202 and 203, and its
        /// clans here take the first.
        /// </summary>
        private static CultureObject Culture(string id, string name, int firstIcon) => new()
        {
            StringId = id,
            Name = new TextObject(name),
            RebelliousHeroTemplates = new MBReadOnlyList<CharacterObject> { new(new TextObject($"{name} rebel")), new(new TextObject($"{name} rebel woman"), true) },
            PossibleClanBannerIconsIDs = new MBList<int> { firstIcon, firstIcon + 1, firstIcon + 2 }
        };

        /// <summary>
        /// The order matters. Kingdoms exist before clans join them. The player clan's leader
        /// becomes MainHero once that clan exists. Settlements come last because each takes a clan
        /// leader as owner, and gets its clan and kingdom through that hero.
        /// </summary>
        public static void Create(Campaign campaign)
        {
            var empire = Kingdom("empire", "Empire", Empire, "Emperor");
            var vlandia = Kingdom("vlandia", "Vlandia", Vlandia, "King");
            var aserai = Kingdom("aserai", "Aserai Sultanate", Aserai, "Sultan");
            var sturgia = Kingdom("sturgia", "Sturgia", Sturgia, "Grand Prince");
            // Paleus joins the empire first, so Paleus, not the player's clan, becomes the
            // empire's ruling clan.
            var paleus = Clan("clan_paleus", "Paleus", "Arenicos", Empire, empire);
            var player = Clan("player_clan", "Player's clan", "Player", Empire, empire);
            campaign.MainHero = player.Leader;
            var valant = Clan("clan_valant", "dey Valant", "Aldric", Vlandia, vlandia);
            var qasir = Clan("clan_qasir", "Banu Qasir", "Unqid", Aserai, aserai);
            Clan("clan_vladiv", "Vladiv", "Yaroslav", Sturgia, sturgia);
            // With no kingdom, Clan returns before joining, so the mercenaries stay outside every
            // kingdom and are at war with no one.
            Clan("clan_mercenaries", "Free Blades", "Brand", Vlandia, null).IsClanTypeMercenary = true;
            // The only war at the start is the empire against Vlandia. Clans in those kingdoms
            // take this war through their map faction.
            DeclareWarAction.ApplyByKingdomCreation(empire, vlandia);
            // The result is discarded because the constructor adds the settlement to the current
            // campaign itself. True makes a town; false, as for Fort Lucia, makes a castle.
            _ = new Settlement("aurelia", new TextObject("Aurelia"), true, Empire, player.Leader);
            _ = new Settlement("castra", new TextObject("Castra"), true, Empire, paleus.Leader);
            _ = new Settlement("fort_lucia", new TextObject("Fort Lucia"), false, Empire, paleus.Leader);
            _ = new Settlement("valmont", new TextObject("Valmont"), true, Vlandia, valant.Leader);
            _ = new Settlement("rovaine", new TextObject("Rovaine"), true, Vlandia, valant.Leader);
            _ = new Settlement("qasira", new TextObject("Qasira"), true, Aserai, qasir.Leader);
            _ = new Settlement("sarim", new TextObject("Sarim"), true, Aserai, qasir.Leader);
        }

        private static Kingdom Kingdom(string id, string name, CultureObject culture, string rulerTitle)
        {
            var kingdom = TaleWorlds.CampaignSystem.Kingdom.CreateKingdom(id);
            // Name and informal name are the same text, there is no banner, both colours are zero
            // and there is no homeland. The last two texts give the encyclopedia title and the
            // ruler's title.
            kingdom.InitializeKingdom(new TextObject(name), new TextObject(name), culture, null, 0, 0, null, new TextObject(), new TextObject(name), new TextObject(rulerTitle));
            return kingdom;
        }

        private static Clan Clan(string id, string name, string leaderName, CultureObject culture, Kingdom kingdom)
        {
            // The leader's id is built from the clan's id, for example "clan_paleus_leader". Every
            // leader is a 40-year-old man.
            var leader = new Hero($"{id}_leader", new TextObject(leaderName), culture, false, 40);
            // Tier 4 and the culture's first banner icon. CreateClan leaves the clan outside any
            // kingdom, so the join is done below.
            var clan = TaleWorlds.CampaignSystem.Clan.CreateClan(id, null, leader, kingdom, culture, new TextObject(name), 4, culture.PossibleClanBannerIconsIDs[0]);
            if (kingdom == null) return clan;
            ChangeKingdomAction.ApplyByJoinToKingdom(clan, kingdom, false);
            // The first clan to join a kingdom becomes its ruler; later clans leave the ruler
            // unchanged.
            kingdom.RulingClan ??= clan;
            return clan;
        }
    }
}
