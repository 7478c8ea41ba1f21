// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System;
using System.Collections.Generic;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Models.XML;

namespace IxveNor.Setup.Manager.Manager
{
    /// <summary>Conditions are "true", "false", "a==b" or "a!=b", compared ignoring case after the variables are put in.</summary>
    public class RuntimeVariablesManager : IRuntimeVariablesManager
    {
        public bool ConditionMet(string condition, IEnumerable<Variable> variables, bool resultIfUnknown = true)
        {
            if (string.IsNullOrWhiteSpace(condition))
                return true;

            var value = GetValue(condition, variables);
            if (value.Contains("["))
                return resultIfUnknown;

            var parts = value.Split(new[] { "==", "!=" }, 2, StringSplitOptions.None);
            if (parts.Length == 1)
                return bool.TryParse(value.Trim(), out var result) ? result : resultIfUnknown;

            var equal = string.Equals(parts[0].Trim(), parts[1].Trim(), StringComparison.OrdinalIgnoreCase);
            return value.Contains("==") ? equal : !equal;
        }

        public string GetValue(string text, IEnumerable<Variable> variables)
        {
            foreach (var variable in variables)
                text = text.Replace("[" + variable.Name + "]", variable.Result ?? string.Empty);
            return text;
        }
    }
}
