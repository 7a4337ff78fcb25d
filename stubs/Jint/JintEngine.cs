// Stand-in for the old Jint JintEngine (Run, SetParameter), which no registry serves. It hands
// on to Jint 2.10.4's Engine. The analysers end their scripts with a top-level "return x;",
// which the new parser rejects, so that last statement is evaluated as the script's value.
using System;
using Jint.Native;
using Jint.Runtime;

namespace Jint
{
    public class JintEngine
    {
        readonly Engine _engine = new Engine();

        public JintEngine SetParameter(string name, object value)
        {
            _engine.SetValue(name, JsValue.FromObject(_engine, value));
            return this;
        }

        /// <summary>
        /// Runs the script in the engine's global scope and gives its value: that of a trailing
        /// top-level return, else the completion value. Objects come back as their JS string.
        /// </summary>
        public object Run(string script)
        {
            int at = LastTopLevelReturn(script);
            if (at >= 0)
            {
                string before = script.Substring(0, at);
                if (before.Trim().Length > 0)
                    _engine.Execute(before);
                script = script.Substring(at + "return".Length).Trim().TrimEnd(';');
            }
            JsValue value = _engine.Execute(script).GetCompletionValue();
            if (value.IsObject())
                return TypeConverter.ToString(value);
            return value.ToObject();
        }

        static int LastTopLevelReturn(string s)
        {
            int depth = 0, found = -1;
            char quote = '\0';
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (quote != '\0')
                {
                    if (c == '\\') i++;
                    else if (c == quote) quote = '\0';
                    continue;
                }
                if (c == '"' || c == '\'') quote = c;
                else if (c == '/' && i + 1 < s.Length && s[i + 1] == '/')
                    i = s.IndexOf('\n', i) < 0 ? s.Length : s.IndexOf('\n', i);
                else if (c == '{' || c == '(' || c == '[') depth++;
                else if (c == '}' || c == ')' || c == ']') depth--;
                else if (depth == 0 && string.CompareOrdinal(s, i, "return", 0, 6) == 0
                    && (i == 0 || !IsWordChar(s[i - 1])) && (i + 6 >= s.Length || !IsWordChar(s[i + 6])))
                    found = i;
            }
            return found;
        }

        static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '$';
        }
    }
}
