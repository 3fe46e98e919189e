// Replacement for the MiniJSON parser: objects come back as Dictionary<string, object>, arrays as
// List<object>, whole numbers as int (long past the int range), other numbers as double, true and
// false as bool, null as null. Serialize writes the same shapes back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) { return null; }
            var parser = new Parser(json);
            var value = parser.Value();
            // Text after the value throws here; MiniJSON stops at the end of the first value and
            // ignores what follows.
            parser.End();
            return value;
        }

        public static string Serialize(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object value)
        {
            switch (value)
            {
                case null: sb.Append("null"); break;
                case string s: WriteString(sb, s); break;
                case bool b: sb.Append(b ? "true" : "false"); break;
                case IDictionary map:
                    sb.Append('{');
                    bool first = true;
                    foreach (DictionaryEntry e in map)
                    {
                        if (!first) { sb.Append(','); }
                        first = false;
                        WriteString(sb, e.Key.ToString());
                        sb.Append(':');
                        Write(sb, e.Value);
                    }
                    sb.Append('}');
                    break;
                case IList list:
                    sb.Append('[');
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (i > 0) { sb.Append(','); }
                        Write(sb, list[i]);
                    }
                    sb.Append(']');
                    break;
                case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
                case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); break;
                case IConvertible c when value.GetType().IsPrimitive: sb.Append(c.ToString(CultureInfo.InvariantCulture)); break;
                default: WriteString(sb, value.ToString()); break;
            }
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') { sb.Append("\\u").Append(((int)c).ToString("x4")); }
                        else { sb.Append(c); }
                        break;
                }
            }
            sb.Append('"');
        }

        class Parser
        {
            readonly string text;
            int at;

            public Parser(string text) { this.text = text; }

            char Peek()
            {
                while (at < text.Length && char.IsWhiteSpace(text[at])) { at++; }
                // Malformed or cut-off JSON throws FormatException in this stub, where MiniJSON
                // answers null instead.
                if (at >= text.Length) { throw new FormatException("JSON ends too early"); }
                return text[at];
            }

            void Expect(char c)
            {
                if (Peek() != c) { throw new FormatException($"JSON: '{c}' expected at {at}"); }
                at++;
            }

            public void End()
            {
                while (at < text.Length && char.IsWhiteSpace(text[at])) { at++; }
                if (at < text.Length) { throw new FormatException("JSON: text after the value at " + at); }
            }

            public object Value()
            {
                char c = Peek();
                switch (c)
                {
                    case '{': return Object();
                    case '[': return Array();
                    case '"': return String();
                    case 't': Word("true"); return true;
                    case 'f': Word("false"); return false;
                    case 'n': Word("null"); return null;
                    default: return Number();
                }
            }

            void Word(string word)
            {
                if (string.CompareOrdinal(text, at, word, 0, word.Length) != 0) { throw new FormatException("JSON: bad word at " + at); }
                at += word.Length;
            }

            Dictionary<string, object> Object()
            {
                var map = new Dictionary<string, object>();
                Expect('{');
                if (Peek() == '}') { at++; return map; }
                while (true)
                {
                    var key = String();
                    Expect(':');
                    map[key] = Value();
                    if (Peek() == ',') { at++; continue; }
                    Expect('}');
                    return map;
                }
            }

            List<object> Array()
            {
                var list = new List<object>();
                Expect('[');
                if (Peek() == ']') { at++; return list; }
                while (true)
                {
                    list.Add(Value());
                    if (Peek() == ',') { at++; continue; }
                    Expect(']');
                    return list;
                }
            }

            string String()
            {
                Expect('"');
                var sb = new StringBuilder();
                while (true)
                {
                    if (at >= text.Length) { throw new FormatException("JSON: unterminated string"); }
                    char c = text[at++];
                    if (c == '"') { return sb.ToString(); }
                    if (c != '\\') { sb.Append(c); continue; }
                    char e = text[at++];
                    switch (e)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u': sb.Append((char)Convert.ToInt32(text.Substring(at, 4), 16)); at += 4; break;
                        default: sb.Append(e); break;
                    }
                }
            }

            object Number()
            {
                int start = at;
                while (at < text.Length && "+-0123456789.eE".IndexOf(text[at]) >= 0) { at++; }
                var token = text.Substring(start, at - start);
                if (token.Length == 0) { throw new FormatException("JSON: value expected at " + start); }
                if (token.IndexOfAny(new[] { '.', 'e', 'E' }) < 0)
                {
                    long whole = long.Parse(token, CultureInfo.InvariantCulture);
                    // Unlike MiniJSON, which returns every whole number as long, an in-range whole
                    // number comes back boxed as int.
                    return whole >= int.MinValue && whole <= int.MaxValue ? (object)(int)whole : whole;
                }
                return double.Parse(token, CultureInfo.InvariantCulture);
            }
        }
    }
}
