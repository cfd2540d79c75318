// Stand-in for the TouchConsole Pro debug console (Opencoding): [CommandHandler] static methods registered by type and run from a typed line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Opencoding.CommandHandlerSystem
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class CommandHandlerAttribute : Attribute { }

    public static class CommandHandlers
    {
        static readonly List<KeyValuePair<Type, MethodInfo[]>> registered = new List<KeyValuePair<Type, MethodInfo[]>>();

        static CommandHandlers() { EngineHost.Resetting += () => registered.Clear(); }

        public static void RegisterCommandHandlers(Type type)
        {
            UnregisterCommandHandlers(type);
            var methods = type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(m => m.IsDefined(typeof(CommandHandlerAttribute), false)).ToArray();
            registered.Add(new KeyValuePair<Type, MethodInfo[]>(type, methods));
        }

        public static void UnregisterCommandHandlers(Type type) { registered.RemoveAll(p => p.Key == type); }

        // "Name arg1 arg2 ..." (an argument with spaces in double quotes; quotes inside a word stay); returns a short result or an error text.
        public static string Run(string line)
        {
            var words = Split(line ?? "");
            if (words.Count == 0) return "error: empty command";
            string name = words[0];
            var args = words.Skip(1).ToArray();
            var named = new List<MethodInfo>();
            for (int i = registered.Count - 1; i >= 0; i--)   // the latest registered type first
                named.AddRange(registered[i].Value.Where(m => m.Name == name));
            if (named.Count == 0) return "error: unknown command '" + name + "'";
            var method = named.FirstOrDefault(m => m.GetParameters().Length == args.Length);
            if (method == null)
                return "error: " + name + " takes " + string.Join(" or ", named.Select(m => m.GetParameters().Length).Distinct()) + " argument(s), got " + args.Length;
            var ps = method.GetParameters();
            var values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                if (!TryConvert(args[i], ps[i].ParameterType, out values[i]))
                    return "error: argument " + (i + 1) + " of " + name + " ('" + args[i] + "') is not a " + ps[i].ParameterType.Name;
            object result;
            try { result = method.Invoke(null, values); }
            catch (TargetInvocationException ex)
            {
                var inner = ex.InnerException ?? ex;
                Debug.LogError(inner.GetType().Name + ": " + inner.Message + "\n" + inner.StackTrace);
                return "error: " + name + " failed: " + inner.GetType().Name + ": " + inner.Message;
            }
            return method.ReturnType == typeof(void) ? "ran " + name : name + " = " + result;
        }

        static bool TryConvert(string s, Type t, out object value)
        {
            // the parameter types of the game's commands: string, bool, int, float, enum
            value = s;
            var inv = CultureInfo.InvariantCulture;
            if (t == typeof(bool)) { bool ok = bool.TryParse(s, out var b); value = b; return ok; }
            if (t == typeof(int)) { bool ok = int.TryParse(s, NumberStyles.Integer, inv, out var i); value = i; return ok; }
            if (t == typeof(float)) { bool ok = float.TryParse(s, NumberStyles.Float, inv, out var f); value = f; return ok; }
            if (t.IsEnum) return Enum.TryParse(t, s, true, out value);
            return true;
        }

        static List<string> Split(string line)
        {
            var words = new List<string>();
            var cur = new StringBuilder();
            bool quoted = false, any = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (c == '"' && (quoted ? i + 1 == line.Length || char.IsWhiteSpace(line[i + 1]) : !any)) { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(c) && !quoted) { if (any) words.Add(cur.ToString()); cur.Clear(); any = false; }
                else { cur.Append(c); any = true; }
            }
            if (any) words.Add(cur.ToString());
            return words;
        }
    }
}

namespace Opencoding.Console
{
    public class DebugConsole
    {
        static DebugConsole instance;
        static DebugConsole() { EngineHost.Resetting += () => instance = null; }
        public static DebugConsole Instance => instance ?? (instance = new DebugConsole());
        public bool IsVisible { get; private set; }

        public void ShowConsoleInstantly()
        {
            IsVisible = true;
            Debug.Log("console shown");
        }
    }
}
