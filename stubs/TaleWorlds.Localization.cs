// Stand-in for the game's TaleWorlds.Localization (plain, not the game's code): a text that drops its
// "{=id}" prefix and fills "{NAME}" variables when shown.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace TaleWorlds.Localization
{
    public class TextObject
    {
        private readonly string _value;
        private readonly Dictionary<string, object> _attributes;

        public TextObject(string value = "", Dictionary<string, object> attributes = null)
        {
            _value = value ?? "";
            _attributes = attributes ?? new Dictionary<string, object>();
        }

        public void SetTextVariable(string tag, TextObject variable) => _attributes[tag] = variable;

        public void SetTextVariable(string tag, int variable) => _attributes[tag] = variable;

        public override string ToString() => Regex.Replace(Regex.Replace(_value, @"^\{=[^}]*\}", ""), @"\{([^{}=]+)\}",
            m => _attributes.TryGetValue(m.Groups[1].Value, out var v) ? v.ToString() : m.Value);
    }
}
