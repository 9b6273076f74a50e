// Stand-in for the Dialogue System's Lua variables (PixelCrushers.DialogueSystem), for running the game's scripts without Unity.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public static class Lua
    {
        /// <summary>A Lua value; a missing variable is nil (false, "", 0).</summary>
        public struct Result
        {
            public readonly object value;

            public Result(object value)
            {
                this.value = value;
            }

            public bool AsBool
            {
                get
                {
                    if (value is bool b) return b;
                    if (value is string s) return string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
                    return value != null && AsFloat != 0f;
                }
            }

            public string AsString
            {
                get
                {
                    if (value is bool b) return b ? "true" : "false";
                    return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
                }
            }

            public float AsFloat
            {
                get
                {
                    if (value is string s) return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0f;
                    if (value is bool || value == null) return 0f;
                    return Convert.ToSingle(value, CultureInfo.InvariantCulture);
                }
            }
        }
    }

    public static class DialogueLua
    {
        /// <summary>
        /// Values sit in a plain dictionary with no Lua behind them, so only SetVariable and
        /// GetVariable reach them, unlike the Dialogue System, whose variables live in its Lua
        /// Variable table that conditions and scripts also read.
        /// </summary>
        private static readonly Dictionary<string, object> variables = new Dictionary<string, object>();

        static DialogueLua()
        {
            EngineHost.Resetting += variables.Clear;
        }

        public static void SetVariable(string variable, object value)
        {
            variables[variable] = value;
        }

        public static Lua.Result GetVariable(string variable)
        {
            variables.TryGetValue(variable, out var value);
            return new Lua.Result(value);
        }
    }
}
