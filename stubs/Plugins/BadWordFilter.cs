// Stand-in for the Bad Word Filter plug-in (Crosstales.BWF): whole-word, case-insensitive match against stubs/Data/badwords.txt.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Crosstales.BWF.Model
{
    public enum ManagerMask { All }
}

namespace Crosstales.BWF
{
    using Crosstales.BWF.Model;

    public static class BWFManager
    {
        static readonly Regex filter = new Regex(@"\b(?:" + string.Join("|",
            File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Data", "badwords.txt")).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).Select(Regex.Escape))
            + @")\b", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        public static bool Contains(string text, ManagerMask mask = ManagerMask.All, params string[] sources) => filter.IsMatch(text);

        public static string ReplaceAll(string text) => filter.Replace(text, m => new string('*', m.Length));
    }
}
