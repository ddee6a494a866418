// Stand-in for the game's TaleWorlds.Library (plain, not the game's code): colours, on-screen messages and
// text inquiries on the console, and the game's list types with the list extensions the mod calls.
using System;
using System.Collections.Generic;

namespace TaleWorlds.Library
{
    public struct Color
    {
        public float Red, Green, Blue, Alpha;

        public Color(float red, float green, float blue, float alpha = 1f)
        {
            Red = red;
            Green = green;
            Blue = blue;
            Alpha = alpha;
        }
    }

    public class InformationMessage
    {
        public string Information { get; }
        public Color Color { get; }

        public InformationMessage(string information) : this(information, new Color(1f, 1f, 1f)) { }

        public InformationMessage(string information, Color color)
        {
            Information = information;
            Color = color;
        }
    }

    public class TextInquiryData
    {
        public readonly string TitleText, Text, AffirmativeText, NegativeText;
        public readonly bool IsAffirmativeOptionShown, IsNegativeOptionShown;
        public readonly Action<string> AffirmativeAction;
        public readonly Action NegativeAction;

        public TextInquiryData(string titleText, string text, bool isAffirmativeOptionShown, bool isNegativeOptionShown,
            string affirmativeText, string negativeText, Action<string> affirmativeAction, Action negativeAction)
        {
            TitleText = titleText;
            Text = text;
            IsAffirmativeOptionShown = isAffirmativeOptionShown;
            IsNegativeOptionShown = isNegativeOptionShown;
            AffirmativeText = affirmativeText;
            NegativeText = negativeText;
            AffirmativeAction = affirmativeAction;
            NegativeAction = negativeAction;
        }
    }

    public static class InformationManager
    {
        // A message is a line on standard output; a coloured one is marked with its colour.
        public static void DisplayMessage(InformationMessage message)
        {
            var c = message.Color;
            Console.WriteLine(c.Red + c.Green + c.Blue >= 3f ? message.Information : $"[{c.Red:0.##},{c.Green:0.##},{c.Blue:0.##}] {message.Information}");
        }

        // The inquiry shows its title and text; the next line of standard input is the answer, given to the
        // affirmative action. At the end of input the negative action runs.
        public static void ShowTextInquiry(TextInquiryData data, bool pauseGameActiveState = false, bool prioritize = false)
        {
            Console.WriteLine($"{data.TitleText}: {data.Text} ({data.AffirmativeText})");
            string answer = Console.In.ReadLine();
            if (answer != null) data.AffirmativeAction?.Invoke(answer);
            else data.NegativeAction?.Invoke();
        }
    }

    public class MBReadOnlyList<T> : List<T>
    {
        public MBReadOnlyList() { }
        public MBReadOnlyList(IEnumerable<T> items) : base(items) { }
    }

    public class MBList<T> : MBReadOnlyList<T>
    {
        public MBList() { }
        public MBList(IEnumerable<T> items) : base(items) { }
    }

    public static class Extensions
    {
        private static readonly Random Random = new();

        // Default when the list is empty.
        public static T GetRandomElement<T>(this IReadOnlyList<T> list) => list.Count == 0 ? default : list[Random.Next(list.Count)];

        public static MBList<T> ToMBList<T>(this IEnumerable<T> items) => new(items);

        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Next(i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }
    }
}
