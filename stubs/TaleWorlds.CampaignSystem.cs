// Stand-in for the game's TaleWorlds.CampaignSystem (plain, not the game's code): the campaign and the world
// objects it holds (kingdoms, clans, heroes, cultures, settlements, parties), its events, behaviours, wars,
// actions, the save data store and the game's rebellion behaviour. Objects hold what their members return,
// each action makes the one change its name says, and no game rules are rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Helpers;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem
{
    public enum CampaignTimeControlMode { Stop, StoppablePlay }

    public class Campaign : GameType
    {
        public static Campaign Current { get; private set; }
        public CampaignTimeControlMode TimeControlMode { get; set; } = CampaignTimeControlMode.StoppablePlay;
        public GameModels Models { get; } = new();
        public Hero MainHero { get; set; }
        public List<CampaignBehaviorBase> Behaviors { get; } = new();
        internal int Day;
        internal readonly CampaignEvents Events = new();
        internal readonly List<Kingdom> Kingdoms = new();
        internal readonly List<Clan> Clans = new();
        internal readonly List<Settlement> Settlements = new();
        public List<MobileParty> MobileParties { get; } = new();
        internal readonly HashSet<(IFaction, IFaction)> Wars = new();

        public Campaign() => Current = this;

        // A day passes: each settlement's daily tick, then the daily tick.
        public void PassDay()
        {
            Day++;
            foreach (var settlement in Settlements.ToList()) Events.DailyTickSettlement.Invoke(settlement);
            Events.DailyTick.Invoke();
        }
    }

    public class GameModels
    {
        public DefaultClanTierModel ClanTierModel { get; } = new();
    }

    public readonly struct CampaignTime
    {
        private readonly int _days;

        private CampaignTime(int days) => _days = days;

        public static CampaignTime Now => new(Campaign.Current.Day);
        public int GetYear => 1084 + _days / 84;
    }

    public class MbEvent
    {
        private readonly List<Action> _listeners = new();

        /// <summary>
        /// The owner is ignored here. In the game the listener is tied to its owner, so that all of
        /// an owner's listeners can be cleared together.
        /// </summary>
        public void AddNonSerializedListener(object owner, Action action) => _listeners.Add(action);

        public void Invoke() => _listeners.ToList().ForEach(a => a());
    }

    public class MbEvent<T>
    {
        private readonly List<Action<T>> _listeners = new();

        public void AddNonSerializedListener(object owner, Action<T> action) => _listeners.Add(action);

        public void Invoke(T t) => _listeners.ToList().ForEach(a => a(t));
    }

    public class MbEvent<T1, T2>
    {
        private readonly List<Action<T1, T2>> _listeners = new();

        public void AddNonSerializedListener(object owner, Action<T1, T2> action) => _listeners.Add(action);

        public void Invoke(T1 t1, T2 t2) => _listeners.ToList().ForEach(a => a(t1, t2));
    }

    // The events of the current campaign.
    public class CampaignEvents
    {
        internal readonly MbEvent<CampaignGameStarter> NewGameCreated = new();
        internal readonly MbEvent<Settlement, Clan> RebelliousClanDisbanded = new();
        internal readonly MbEvent DailyTick = new();
        internal readonly MbEvent<Settlement> DailyTickSettlement = new();
        internal readonly MbEvent<Clan> ClanDestroyed = new();

        public static MbEvent<CampaignGameStarter> OnNewGameCreatedEvent => Campaign.Current.Events.NewGameCreated;
        public static MbEvent<Settlement, Clan> RebelliousClanDisbandedAtSettlement => Campaign.Current.Events.RebelliousClanDisbanded;
        public static MbEvent DailyTickEvent => Campaign.Current.Events.DailyTick;
        public static MbEvent<Settlement> DailyTickSettlementEvent => Campaign.Current.Events.DailyTickSettlement;
        public static MbEvent<Clan> OnClanDestroyedEvent => Campaign.Current.Events.ClanDestroyed;
    }

    public class CampaignEventDispatcher
    {
        public static CampaignEventDispatcher Instance { get; } = new();

        /// <summary>
        /// This stub only shows a message. The game's dispatcher also raises the kingdom-created
        /// event for the behaviours that listen to it.
        /// </summary>
        public void OnKingdomCreated(Kingdom kingdom) => InformationManager.DisplayMessage(new InformationMessage($"{kingdom.Name} is founded."));
    }

    public abstract class CampaignBehaviorBase
    {
        public abstract void RegisterEvents();

        public abstract void SyncData(IDataStore dataStore);
    }

    public class CampaignGameStarter : IGameStarter
    {
        public List<CampaignBehaviorBase> CampaignBehaviors { get; } = new();

        public void AddBehavior(CampaignBehaviorBase campaignBehavior) => CampaignBehaviors.Add(campaignBehavior);
    }

    public interface IDataStore
    {
        bool SyncData<T>(string key, ref T data);
    }

    // A save: written while saving, read back on load; collections are copied so later play leaves it as it was.
    public class CampaignDataStore : IDataStore
    {
        private readonly Dictionary<string, object> _values = new();
        public bool IsSaving { get; set; } = true;

        public bool SyncData<T>(string key, ref T data)
        {
            if (IsSaving) _values[key] = Copy(data);
            else if (_values.TryGetValue(key, out var value)) data = (T)Copy(value);
            return true;
        }

        private static object Copy(object value)
        {
            if (value is not ICollection collection) return value;
            var copy = Activator.CreateInstance(value.GetType());
            if (collection is IDictionary dictionary)
                foreach (DictionaryEntry entry in dictionary) ((IDictionary)copy).Add(entry.Key, Copy(entry.Value));
            else
                foreach (var item in collection) ((IList)copy).Add(Copy(item));
            return copy;
        }
    }

    public interface IFaction
    {
        string StringId { get; }
        TextObject Name { get; }
        IFaction MapFaction { get; }
        bool IsEliminated { get; }
        bool IsAtWarWith(IFaction other);
    }

    // Wars stand between map factions: a clan in a kingdom takes its kingdom's wars.
    public static class FactionManager
    {
        public static IEnumerable<IFaction> GetEnemyFactions(IFaction faction) => Campaign.Current.Wars
            .Select(w => w.Item1 == faction.MapFaction ? w.Item2 : w.Item2 == faction.MapFaction ? w.Item1 : null)
            .Where(f => f != null && f.MapFaction == f && !f.IsEliminated).Distinct();

        public static bool IsAtWar(IFaction faction1, IFaction faction2) => GetEnemyFactions(faction1).Contains(faction2.MapFaction);

        public static void DeclareWar(IFaction faction1, IFaction faction2) => Campaign.Current.Wars.Add((faction1, faction2));
    }

    public class CultureObject : MBObjectBase
    {
        public TextObject Name { get; set; }
        public MBReadOnlyList<CharacterObject> RebelliousHeroTemplates { get; set; } = new();
        public MBList<int> PossibleClanBannerIconsIDs { get; set; } = new();
    }

    public class CharacterObject
    {
        private readonly TextObject _name;
        public TextObject Name => HeroObject?.Name ?? _name;
        public bool IsFemale { get; }
        public Hero HeroObject { get; internal set; }

        public CharacterObject(TextObject name, bool isFemale = false)
        {
            _name = name;
            IsFemale = isFemale;
        }
    }

    public class PolicyObject : MBObjectBase { }

    public class Clan : MBObjectBase, IFaction
    {
        public static Clan PlayerClan => Hero.MainHero?.Clan;
        public static IReadOnlyList<Clan> All => Campaign.Current.Clans;
        public TextObject Name { get; set; }
        public CultureObject Culture { get; set; }
        public Kingdom Kingdom { get; internal set; }
        public Hero Leader { get; set; }
        public Banner Banner { get; set; }
        public uint Color { get; set; }
        public uint Color2 { get; set; }
        public Settlement HomeSettlement { get; set; }
        public int Tier { get; set; }
        public float Renown { get; private set; }
        public bool IsRebelClan { get; set; }
        public bool IsClanTypeMercenary { get; set; }
        public bool IsBanditFaction { get; set; }
        public bool IsNoble { get; set; }
        public bool IsEliminated { get; internal set; }
        public TextObject EncyclopediaText { get; private set; }
        public List<Hero> Heroes { get; } = new();
        public IFaction MapFaction => (IFaction)Kingdom ?? this;
        public IEnumerable<Settlement> Settlements => Settlement.All.Where(s => s.OwnerClan == this);

        public void AddRenown(float value) => Renown += value;

        public bool IsAtWarWith(IFaction other) => FactionManager.IsAtWar(this, other);

        // A clan in no kingdom, led by its owner.
        public static Clan CreateClan(string stringId, Settlement settlement, Hero owner, IFaction mapFaction, CultureObject culture, TextObject name, int tier, int iconMeshId)
        {
            var clan = new Clan { StringId = stringId, Name = name, Culture = culture, Leader = owner, HomeSettlement = settlement, Tier = tier, Banner = new Banner(iconMeshId) };
            owner.Clan = clan;
            Campaign.Current.Clans.Add(clan);
            return clan;
        }
    }

    public class Kingdom : MBObjectBase, IFaction
    {
        public static IReadOnlyList<Kingdom> All => Campaign.Current.Kingdoms;
        public TextObject Name { get; private set; }
        public TextObject InformalName { get; private set; }
        public CultureObject Culture { get; private set; }
        public Banner Banner { get; private set; }
        public TextObject EncyclopediaText { get; private set; }
        public TextObject EncyclopediaTitle { get; private set; }
        public TextObject EncyclopediaRulerTitle { get; private set; }
        public Clan RulingClan { get; set; }
        public bool IsEliminated { get; internal set; }
        public List<Clan> Clans { get; } = new();
        public List<PolicyObject> ActivePolicies { get; } = new();
        public IFaction MapFaction => this;
        public IEnumerable<Settlement> Settlements => Settlement.All.Where(s => s.OwnerClan?.Kingdom == this);

        public static Kingdom CreateKingdom(string stringId)
        {
            var kingdom = new Kingdom { StringId = stringId };
            Campaign.Current.Kingdoms.Add(kingdom);
            return kingdom;
        }

        public void InitializeKingdom(TextObject name, TextObject informalName, CultureObject culture, Banner banner, uint kingdomColor1, uint kingdomColor2,
            Settlement initialHomeland, TextObject encyclopediaText, TextObject encyclopediaTitle, TextObject encyclopediaRulerTitle)
        {
            ChangeKingdomName(name, informalName);
            Culture = culture;
            Banner = banner;
            EncyclopediaText = encyclopediaText;
            EncyclopediaTitle = encyclopediaTitle;
            EncyclopediaRulerTitle = encyclopediaRulerTitle;
        }

        public void ChangeKingdomName(TextObject name, TextObject informalName)
        {
            Name = name;
            InformalName = informalName;
        }

        public void AddPolicy(PolicyObject policy) => ActivePolicies.Add(policy);

        public bool IsAtWarWith(IFaction other) => FactionManager.IsAtWar(this, other);
    }

    public class Hero : MBObjectBase
    {
        public enum CharacterStates { NotSpawned, Active }

        private Clan _clan;
        public static Hero MainHero => Campaign.Current.MainHero;
        public TextObject Name { get; private set; }
        public TextObject FirstName { get; private set; }
        public CharacterObject CharacterObject { get; }
        public CultureObject Culture { get; }
        public bool IsFemale { get; private set; }
        public int Age { get; }
        public int Gold { get; private set; }
        public CharacterStates HeroState { get; private set; }
        public MobileParty PartyBelongedTo { get; internal set; }
        public HeroDeveloper HeroDeveloper { get; } = new();
        public TextObject EncyclopediaText { get; private set; }
        public IFaction MapFaction => Clan?.MapFaction;
        public bool IsRebel => Clan != null && Clan.IsRebelClan;

        public Clan Clan
        {
            get => _clan;
            set
            {
                _clan?.Heroes.Remove(this);
                _clan = value;
                _clan?.Heroes.Add(this);
            }
        }

        public Hero(string stringId, TextObject name, CultureObject culture, bool isFemale, int age)
        {
            StringId = stringId;
            Name = FirstName = name;
            Culture = culture;
            IsFemale = isFemale;
            Age = age;
            CharacterObject = new CharacterObject(name, isFemale) { HeroObject = this };
        }

        public void ChangeState(CharacterStates newState) => HeroState = newState;

        public void SetName(TextObject fullName, TextObject firstName)
        {
            Name = fullName;
            FirstName = firstName;
        }

        public void UpdatePlayerGender(bool isFemale) => IsFemale = isFemale;

        public void ChangeHeroGold(int changeAmount) => Gold += changeAmount;
    }

    public class HeroDeveloper
    {
        public Dictionary<SkillObject, int> Skills { get; } = new();

        public void SetInitialSkillLevel(SkillObject skill, int newSkillValue) => Skills[skill] = newSkillValue;
    }
}

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultClanTierModel
    {
        public int RebelClanStartingTier => 3;
    }
}

namespace TaleWorlds.CampaignSystem.Settlements
{
    public class Settlement : MBObjectBase
    {
        public static IReadOnlyList<Settlement> All => Campaign.Current.Settlements;
        public TextObject Name { get; }
        public bool IsTown { get; }
        public CultureObject Culture { get; }
        public Hero Owner { get; set; }
        public Clan OwnerClan => Owner?.Clan;
        public IFaction MapFaction => OwnerClan?.MapFaction;

        // A town, or else a castle, of the current campaign.
        public Settlement(string stringId, TextObject name, bool isTown, CultureObject culture, Hero owner)
        {
            StringId = stringId;
            Name = name;
            IsTown = isTown;
            Culture = culture;
            Owner = owner;
            Campaign.Current.Settlements.Add(this);
        }
    }
}

namespace TaleWorlds.CampaignSystem.Party
{
    public class MobileParty
    {
        public Hero LeaderHero { get; internal set; }
        public Settlement CurrentSettlement { get; internal set; }
        public MobilePartyAi Ai { get; } = new();
    }

    public class MobilePartyAi
    {
        public int DisabledHours { get; private set; }

        /// <summary>
        /// This stub only stores the hours and never counts them down. In the game the party's AI
        /// turns back on once the hours have passed.
        /// </summary>
        public void DisableForHours(int hours) => DisabledHours = hours;
    }
}

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class ChangeKingdomAction
    {
        // The clan founds the kingdom and rules it.
        public static void ApplyByCreateKingdom(Clan clan, Kingdom newKingdom, bool showNotification = true)
        {
            ApplyByJoinToKingdom(clan, newKingdom, showNotification);
            newKingdom.RulingClan = clan;
        }

        /// <summary>
        /// Here only the kingdom membership changes, and showNotification is ignored. In the game
        /// the change is also announced through the clan-changed-kingdom event, which can show a
        /// notification.
        /// </summary>
        public static void ApplyByJoinToKingdom(Clan clan, Kingdom newKingdom, bool showNotification = true)
        {
            clan.Kingdom?.Clans.Remove(clan);
            clan.Kingdom = newKingdom;
            newKingdom.Clans.Add(clan);
        }
    }

    public static class DeclareWarAction
    {
        public static void ApplyByKingdomCreation(IFaction faction1, IFaction faction2) => FactionManager.DeclareWar(faction1, faction2);
    }

    public static class DestroyClanAction
    {
        public static void ApplyByFailedRebellion(Clan failedRebellionClan)
        {
            failedRebellionClan.IsEliminated = true;
            // This stub only marks the clan eliminated and raises the event. In the game,
            // destroying a clan also deals with its heroes and parties.
            CampaignEvents.OnClanDestroyedEvent.Invoke(failedRebellionClan);
        }
    }

    public static class DestroyKingdomAction
    {
        public static void Apply(Kingdom destroyedKingdom)
        {
            destroyedKingdom.IsEliminated = true;
            InformationManager.DisplayMessage(new InformationMessage($"{destroyedKingdom.Name} is destroyed."));
        }
    }

    public static class EnterSettlementAction
    {
        /// <summary>
        /// This stub only sets the party's current settlement. In the game, entering also raises
        /// the settlement-entered event.
        /// </summary>
        public static void ApplyForParty(MobileParty mobileParty, Settlement settlement) => mobileParty.CurrentSettlement = settlement;
    }
}

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    // The game's daily rebellion check on each settlement. The game's own rules are not rebuilt: its own verdict
    // is no, so only a patch on CheckRebellionEvent makes a settlement rebel.
    public class RebellionsCampaignBehavior : CampaignBehaviorBase
    {
        public override void RegisterEvents() => CampaignEvents.DailyTickSettlementEvent.AddNonSerializedListener(this, DailyTickSettlement);

        public override void SyncData(IDataStore dataStore) { }

        private void DailyTickSettlement(Settlement settlement)
        {
            if (CheckRebellionEvent(settlement)) StartRebellionEvent(settlement);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckRebellionEvent(Settlement settlement) => false;

        // The settlement passes to a new rebel clan in no kingdom, at war with the settlement's former faction.
        private static void StartRebellionEvent(Settlement settlement)
        {
            var formerFaction = settlement.MapFaction;
            var leader = HeroCreator.CreateSpecialHero(settlement.Culture.RebelliousHeroTemplates.GetRandomElement(), settlement, null, null, MBRandom.RandomInt(25, 40));
            var clan = Clan.CreateClan($"{settlement.StringId}_rebels_{leader.StringId}", settlement, leader, null, settlement.Culture,
                new TextObject($"{settlement.Name} rebels"), Campaign.Current.Models.ClanTierModel.RebelClanStartingTier, settlement.Culture.PossibleClanBannerIconsIDs.GetRandomElement());
            clan.IsRebelClan = true;
            settlement.Owner = leader;
            FactionManager.DeclareWar(clan, formerFaction);
            InformationManager.DisplayMessage(new InformationMessage($"{settlement.Name} rebels against {formerFaction.Name}, led by {leader.Name}."));
        }
    }
}
