// Stand-in for the Bad Word Filter plug-in (Crosstales.BWF): whole-word, case-insensitive match against stubs/Data/badwords.txt.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Crosstales.BWF.Model
{
    [Flags]
    public enum ManagerMask { BadWord = 1, Domain = 2, Capitalization = 4, Punctuation = 8, All = BadWord | Domain | Capitalization | Punctuation }
}

namespace Crosstales.BWF
{
    using Crosstales.BWF.Model;

    public static class BWFManager
    {
        static Regex filter;

        static Regex Filter
        {
            get
            {
                if (filter != null) return filter;
                string file = Path.Combine(AppContext.BaseDirectory, "Data", "badwords.txt");
                if (!File.Exists(file)) file = Path.Combine(Path.GetDirectoryName(typeof(BWFManager).Assembly.Location) ?? "", "Data", "badwords.txt");
                var words = File.Exists(file)
                    ? File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).ToArray()
                    : new string[0];
                if (words.Length == 0) Debug.LogWarning("BWF: no bad-word list at " + file);
                string pattern = words.Length == 0 ? "(?!)" : @"\b(?:" + string.Join("|", words.Select(Regex.Escape)) + @")\b";
                return filter = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            }
        }

        public static bool Contains(string text, ManagerMask mask = ManagerMask.All, params string[] sources)
        {
            return !string.IsNullOrEmpty(text) && (mask & ManagerMask.BadWord) != 0 && Filter.IsMatch(text);
        }

        public static string ReplaceAll(string text, ManagerMask mask = ManagerMask.All, params string[] sources)
        {
            if (string.IsNullOrEmpty(text) || (mask & ManagerMask.BadWord) == 0) return text;
            return Filter.Replace(text, m => new string('*', m.Length));
        }
    }
}
