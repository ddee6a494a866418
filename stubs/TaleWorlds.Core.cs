// Stand-in for the game's TaleWorlds.Core and TaleWorlds.ObjectSystem (plain, not the game's code): the game and
// its type, game starters, skills, random numbers, game texts, banners and the base of the game's objects.
using System;
using System.Collections.Generic;
using TaleWorlds.Localization;

namespace TaleWorlds.ObjectSystem
{
    public abstract class MBObjectBase
    {
        public string StringId { get; set; }
    }
}

namespace TaleWorlds.Core
{
    public abstract class GameType { }

    public interface IGameStarter { }

    // The starter of a game that is not a campaign.
    public class BasicGameStarter : IGameStarter { }

    public class Game
    {
        public GameType GameType { get; }

        public Game(GameType gameType) => GameType = gameType;
    }

    public class SkillObject
    {
        public string StringId { get; }

        public SkillObject(string stringId) => StringId = stringId;

        public override string ToString() => StringId;
    }

    public static class DefaultSkills
    {
        public static readonly SkillObject OneHanded = new("OneHanded"), TwoHanded = new("TwoHanded"), Polearm = new("Polearm"),
            Bow = new("Bow"), Crossbow = new("Crossbow"), Throwing = new("Throwing"), Riding = new("Riding"), Athletics = new("Athletics"),
            Scouting = new("Scouting"), Tactics = new("Tactics"), Leadership = new("Leadership"), Steward = new("Steward"),
            Medicine = new("Medicine"), Engineering = new("Engineering");
    }

    public static class MBRandom
    {
        private static readonly Random Random = new();

        // From min to max, max excluded.
        public static int RandomInt(int min, int max) => Random.Next(min, max);
    }

    public static class GameTexts
    {
        private static readonly Dictionary<string, string> Texts = new() { ["str_done"] = "Done" };

        public static TextObject FindText(string id, string variation = null) => new(Texts.TryGetValue(id, out var text) ? text : id);
    }

    public class Banner
    {
        public int IconMeshId { get; }

        public Banner(int iconMeshId) => IconMeshId = iconMeshId;
    }
}
