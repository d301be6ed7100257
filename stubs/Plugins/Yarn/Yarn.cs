// Stand-in for Yarn Spinner's core (namespace Yarn): values, the variable storage contract, and a compact interpreter
// for Yarn script text. A script holds nodes: `key: value` headers (title, tags, group) up to `---`, then the body up
// to `===`. Body lines: text lines (with {$var} or {$expression} interpolation), `<<command args>>`, `<<set $x to expr>>`
// (or `=`), `<<if expr>>` / `<<elseif expr>>` / `<<else>>` / `<<endif>>`, `<<jump Node>>`, `<<stop>>`, shortcut options
// (`-> text` with an optional `<<if expr>>`, their body indented below), link options `[[text|Node]]` (offered when the
// node ends) and `[[Node]]` (a jump). Lines starting with `//` are comments. Expressions: numbers, "strings", true/false/
// null, $variables, + - * / %, == != < > <= >= (also is/eq/neq/gt/lt/gte/lte), and/&&, or/||, not/!, parentheses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Yarn
{
    public class Value
    {
        public enum Type { Null, Number, String, Bool }

        public static readonly Value NULL = new Value(null);

        public readonly Type type;
        private readonly float number;
        private readonly string text;
        private readonly bool flag;

        public Value(object value)
        {
            switch (value)
            {
                case null: type = Type.Null; break;
                case Value v: type = v.type; number = v.number; text = v.text; flag = v.flag; break;
                case string s: type = Type.String; text = s; break;
                case bool b: type = Type.Bool; flag = b; break;
                default: type = Type.Number; number = Convert.ToSingle(value, CultureInfo.InvariantCulture); break;
            }
        }

        public float AsNumber =>
            type == Type.Number ? number :
            type == Type.Bool ? (flag ? 1f : 0f) :
            type == Type.String && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f;

        public bool AsBool =>
            type == Type.Bool ? flag :
            type == Type.Number ? number != 0f && !float.IsNaN(number) :
            type == Type.String ? (bool.TryParse(text, out bool b) ? b : text.Length > 0) : false;

        public string AsString =>
            type == Type.String ? text :
            type == Type.Number ? number.ToString(CultureInfo.InvariantCulture) :
            type == Type.Bool ? (flag ? "true" : "false") : "";

        public string stringValue => AsString;

        public override string ToString() => AsString;
    }

    public interface VariableStorage
    {
        Value GetValue(string variableName);
        void SetValue(string variableName, Value value);
        void Clear();
    }

    public class Line { public string text; }

    public class Options { public List<string> options = new List<string>(); }

    public class Command { public string text; }

    public delegate void OptionChooser(int selectedOptionIndex);

    public class Node
    {
        public string name;
        public List<string> tags = new List<string>();
        public bool isEnabled = true;
        public string GroupName = "";
        internal List<Statement> body;
    }

    public class Program
    {
        public Dictionary<string, Node> nodes = new Dictionary<string, Node>();
        public Dictionary<string, Node> AllNodes => nodes;
    }

    public class Dialogue
    {
        public abstract class RunnerResult { }
        public class LineResult : RunnerResult { public Line line; }
        public class CommandResult : RunnerResult { public Command command; }
        public class NodeCompleteResult : RunnerResult { public string nextNode; }
        public class OptionSetResult : RunnerResult { public Options options; public OptionChooser setSelectedOptionDelegate; }

        public Program program;
        public VariableStorage variableStorage;

        public Dialogue(VariableStorage variableStorage) { this.variableStorage = variableStorage; }

        // Parses a script and adds its nodes to the program (a later node replaces one of the same title).
        public void LoadString(string text, string fileName = "<input>")
        {
            program ??= new Program();
            foreach (Node node in ScriptParser.ParseNodes(text, fileName)) program.nodes[node.name] = node;
        }

        public bool NodeExists(string nodeName) => program != null && program.nodes.ContainsKey(nodeName);

        // Runs from a node; each line, option set, command and node end is handed out in turn. The caller answers an
        // option set through its delegate before asking for the next result; left unanswered, the run ends there.
        public IEnumerable<RunnerResult> Run(string startNode) => new Execution(this).Run(startNode);

        private class Execution
        {
            private readonly Dialogue dialogue;
            private readonly List<Statement> links = new List<Statement>();
            private string jump;
            private bool stopped;

            public Execution(Dialogue dialogue) { this.dialogue = dialogue; }

            public IEnumerable<RunnerResult> Run(string nodeName)
            {
                while (nodeName != null)
                {
                    if (dialogue.program == null || !dialogue.program.nodes.TryGetValue(nodeName, out Node node))
                        throw new InvalidOperationException("Yarn: no node named '" + nodeName + "'");
                    links.Clear();
                    jump = null;
                    foreach (RunnerResult r in RunBlock(node.body)) yield return r;
                    if (stopped) yield break;
                    if (jump == null && links.Count > 0)
                    {
                        int chosen = -1;
                        yield return OptionSet(links, i => chosen = i);
                        if (chosen < 0) yield break;
                        jump = links[chosen].target;
                    }
                    yield return new NodeCompleteResult { nextNode = jump };
                    nodeName = jump;
                }
            }

            private OptionSetResult OptionSet(List<Statement> options, OptionChooser chooser)
            {
                var set = new Options();
                foreach (Statement o in options) set.options.Add(Interpolate(o.text));
                return new OptionSetResult { options = set, setSelectedOptionDelegate = chooser };
            }

            private IEnumerable<RunnerResult> RunBlock(List<Statement> block)
            {
                foreach (Statement s in block)
                {
                    if (stopped || jump != null) yield break;
                    switch (s.kind)
                    {
                        case StatementKind.Line:
                            yield return new LineResult { line = new Line { text = Interpolate(s.text) } };
                            break;
                        case StatementKind.Command:
                            yield return new CommandResult { command = new Command { text = Interpolate(s.text) } };
                            break;
                        case StatementKind.Stop:
                            stopped = true;
                            break;
                        case StatementKind.Set:
                            dialogue.variableStorage.SetValue(s.text, Eval(s.expression));
                            break;
                        case StatementKind.Jump:
                            jump = Interpolate(s.target);
                            break;
                        case StatementKind.Link:
                            links.Add(s);
                            break;
                        case StatementKind.If:
                            foreach (Clause clause in s.clauses)
                            {
                                if (clause.condition != null && !Eval(clause.condition).AsBool) continue;
                                foreach (RunnerResult r in RunBlock(clause.body)) yield return r;
                                break;
                            }
                            break;
                        case StatementKind.Options:
                            var available = s.clauses.FindAll(c => c.condition == null || Eval(c.condition).AsBool);
                            if (available.Count == 0) break;
                            int chosen = -1;
                            yield return OptionSet(available.ConvertAll(c => new Statement { text = c.text }), i => chosen = i);
                            if (chosen < 0) { stopped = true; yield break; }
                            foreach (RunnerResult r in RunBlock(available[chosen].body)) yield return r;
                            break;
                    }
                }
            }

            private Value Eval(List<string> tokens)
            {
                int pos = 0;
                Value v = new ExpressionEvaluator(tokens, dialogue.variableStorage).Evaluate(ref pos);
                return v;
            }

            private string Interpolate(string text)
            {
                if (text == null || text.IndexOf('{') < 0) return text;
                return Regex.Replace(text, @"\{(\s*\$[^{}]*)\}", m => Eval(ScriptParser.Tokenize(m.Groups[1].Value)).AsString);
            }
        }
    }

    internal enum StatementKind { Line, Command, Set, If, Options, Link, Jump, Stop }

    internal class Clause
    {
        public List<string> condition;   // null: always (else, or an option without a condition)
        public string text;              // option text
        public List<Statement> body = new List<Statement>();
    }

    internal class Statement
    {
        public StatementKind kind;
        public string text;              // line text, command text, option text, or the variable of a <<set>>
        public string target;            // jump / link destination
        public List<string> expression;  // <<set>> value
        public List<Clause> clauses;     // if-clauses or shortcut options
    }

    internal static class ScriptParser
    {
        private struct SourceLine { public int indent; public string text; }

        public static List<Node> ParseNodes(string script, string fileName)
        {
            var nodes = new List<Node>();
            string[] raw = script.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            int i = 0;
            while (i < raw.Length)
            {
                var headers = new Dictionary<string, string>();
                while (i < raw.Length && raw[i].Trim() != "---")
                {
                    int colon = raw[i].IndexOf(':');
                    if (colon > 0) headers[raw[i].Substring(0, colon).Trim()] = raw[i].Substring(colon + 1).Trim();
                    i++;
                }
                i++;
                var body = new List<SourceLine>();
                while (i < raw.Length && raw[i].Trim() != "===")
                {
                    string line = raw[i].Replace("\t", "    ");
                    string trimmed = line.Trim();
                    if (trimmed.Length > 0 && !trimmed.StartsWith("//"))
                        body.Add(new SourceLine { indent = line.Length - line.TrimStart().Length, text = trimmed });
                    i++;
                }
                i++;
                if (!headers.TryGetValue("title", out string title)) continue;
                var node = new Node { name = title };
                if (headers.TryGetValue("tags", out string tags))
                    node.tags.AddRange(tags.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries));
                node.isEnabled = !headers.TryGetValue("enabled", out string enabled) || enabled.ToLowerInvariant() != "false";
                node.GroupName = headers.TryGetValue("group", out string group) ? group : System.IO.Path.GetFileNameWithoutExtension(fileName);
                int pos = 0;
                try { node.body = ParseBlock(body, ref pos, -1); }
                catch (Exception e) { throw new FormatException("Yarn: in node '" + title + "' of " + fileName + ": " + e.Message, e); }
                if (pos < body.Count) throw new FormatException("Yarn: in node '" + title + "' of " + fileName + ": unexpected " + body[pos].text);
                nodes.Add(node);
            }
            return nodes;
        }

        // Parses lines indented deeper than parentIndent, up to a shallower line or an elseif/else/endif.
        private static List<Statement> ParseBlock(List<SourceLine> lines, ref int pos, int parentIndent)
        {
            var block = new List<Statement>();
            while (pos < lines.Count && lines[pos].indent > parentIndent)
            {
                string text = lines[pos].text;
                string inner = text.StartsWith("<<") && text.EndsWith(">>") ? text.Substring(2, text.Length - 4).Trim() : null;
                string keyword = inner?.Split(' ')[0];
                if (keyword == "elseif" || keyword == "else" || keyword == "endif") break;

                if (text.StartsWith("->"))
                {
                    int indent = lines[pos].indent;
                    var options = new Statement { kind = StatementKind.Options, clauses = new List<Clause>() };
                    while (pos < lines.Count && lines[pos].indent == indent && lines[pos].text.StartsWith("->"))
                    {
                        string option = lines[pos].text.Substring(2).Trim();
                        var clause = new Clause();
                        Match cond = Regex.Match(option, @"<<\s*if\s+(.*)>>\s*$");
                        if (cond.Success) { clause.condition = Tokenize(cond.Groups[1].Value); option = option.Substring(0, cond.Index).Trim(); }
                        clause.text = option;
                        pos++;
                        clause.body = ParseBlock(lines, ref pos, indent);
                        options.clauses.Add(clause);
                    }
                    block.Add(options);
                }
                else if (keyword == "if")
                {
                    var ifs = new Statement { kind = StatementKind.If, clauses = new List<Clause>() };
                    var clause = new Clause { condition = Tokenize(inner.Substring(2)) };
                    pos++;
                    while (true)
                    {
                        clause.body = ParseBlock(lines, ref pos, parentIndent);
                        ifs.clauses.Add(clause);
                        string end = pos < lines.Count && lines[pos].text.StartsWith("<<") ? lines[pos].text.Substring(2, lines[pos].text.Length - 4).Trim() : "";
                        if (!end.StartsWith("elseif") && end != "else" && end != "endif") throw new FormatException("<<if>> without <<endif>>");
                        pos++;
                        if (end.StartsWith("elseif")) clause = new Clause { condition = Tokenize(end.Substring(6)) };
                        else if (end == "else") clause = new Clause();
                        else break;
                    }
                    block.Add(ifs);
                }
                else
                {
                    ParseLine(text, block);
                    pos++;
                }
            }
            return block;
        }

        private static void ParseLine(string text, List<Statement> block)
        {
            if (text.StartsWith("<<"))
            {
                foreach (Match m in Regex.Matches(text, @"<<(.*?)>>"))
                {
                    string inner = m.Groups[1].Value.Trim();
                    string keyword = inner.Split(' ')[0];
                    if (keyword == "set")
                    {
                        Match set = Regex.Match(inner, @"^set\s+(\$[\w.]+)\s*(?:to\b|=)\s*(.*)$");
                        if (!set.Success) throw new FormatException("bad <<set>>: " + inner);
                        block.Add(new Statement { kind = StatementKind.Set, text = set.Groups[1].Value, expression = Tokenize(set.Groups[2].Value) });
                    }
                    else if (keyword == "jump") block.Add(new Statement { kind = StatementKind.Jump, target = inner.Substring(4).Trim() });
                    else if (keyword == "stop") block.Add(new Statement { kind = StatementKind.Stop });
                    else block.Add(new Statement { kind = StatementKind.Command, text = inner });
                }
            }
            else if (text.StartsWith("[["))
            {
                foreach (Match m in Regex.Matches(text, @"\[\[(.*?)\]\]"))
                {
                    string[] parts = m.Groups[1].Value.Split('|');
                    if (parts.Length == 1) block.Add(new Statement { kind = StatementKind.Jump, target = parts[0].Trim() });
                    else block.Add(new Statement { kind = StatementKind.Link, text = parts[0].Trim(), target = parts[1].Trim() });
                }
            }
            else block.Add(new Statement { kind = StatementKind.Line, text = text });
        }

        public static List<string> Tokenize(string expression)
        {
            var tokens = new List<string>();
            foreach (Match m in Regex.Matches(expression, @"\s*(""(?:\\.|[^""\\])*""|\d+(?:\.\d+)?|\$?[A-Za-z_][\w.]*|==|!=|<=|>=|&&|\|\||[-+*/%<>!()=])"))
                tokens.Add(m.Groups[1].Value);
            return tokens;
        }
    }

    // Recursive-descent evaluation of a tokenized expression, lowest precedence first.
    internal class ExpressionEvaluator
    {
        private readonly List<string> t;
        private readonly VariableStorage storage;

        public ExpressionEvaluator(List<string> tokens, VariableStorage storage) { t = tokens; this.storage = storage; }

        public Value Evaluate(ref int p)
        {
            Value v = Or(ref p);
            if (p < t.Count) throw new FormatException("Yarn: unexpected '" + t[p] + "' in expression " + string.Join(" ", t));
            return v;
        }

        private bool Is(int p, params string[] ops) => p < t.Count && Array.IndexOf(ops, t[p]) >= 0;

        private Value Or(ref int p)
        {
            Value v = And(ref p);
            while (Is(p, "or", "||", "xor"))
            {
                string op = t[p++];
                bool r = And(ref p).AsBool;
                v = new Value(op == "xor" ? v.AsBool != r : v.AsBool || r);
            }
            return v;
        }

        private Value And(ref int p)
        {
            Value v = Equality(ref p);
            while (Is(p, "and", "&&")) { p++; bool r = Equality(ref p).AsBool; v = new Value(v.AsBool && r); }
            return v;
        }

        private Value Equality(ref int p)
        {
            Value v = Comparison(ref p);
            while (Is(p, "==", "!=", "is", "eq", "neq"))
            {
                string op = t[p++];
                bool eq = AreEqual(v, Comparison(ref p));
                v = new Value(op == "!=" || op == "neq" ? !eq : eq);
            }
            return v;
        }

        private Value Comparison(ref int p)
        {
            Value v = Sum(ref p);
            while (Is(p, "<", ">", "<=", ">=", "lt", "gt", "lte", "gte"))
            {
                string op = t[p++];
                float a = v.AsNumber, b = Sum(ref p).AsNumber;
                v = new Value(op == "<" || op == "lt" ? a < b : op == ">" || op == "gt" ? a > b : op == "<=" || op == "lte" ? a <= b : a >= b);
            }
            return v;
        }

        private Value Sum(ref int p)
        {
            Value v = Product(ref p);
            while (Is(p, "+", "-"))
            {
                string op = t[p++];
                Value r = Product(ref p);
                if (op == "+" && (v.type == Value.Type.String || r.type == Value.Type.String)) v = new Value(v.AsString + r.AsString);
                else v = new Value(op == "+" ? v.AsNumber + r.AsNumber : v.AsNumber - r.AsNumber);
            }
            return v;
        }

        private Value Product(ref int p)
        {
            Value v = Unary(ref p);
            while (Is(p, "*", "/", "%"))
            {
                string op = t[p++];
                float a = v.AsNumber, b = Unary(ref p).AsNumber;
                v = new Value(op == "*" ? a * b : op == "/" ? a / b : a % b);
            }
            return v;
        }

        private Value Unary(ref int p)
        {
            if (Is(p, "not", "!")) { p++; return new Value(!Unary(ref p).AsBool); }
            if (Is(p, "-")) { p++; return new Value(-Unary(ref p).AsNumber); }
            if (p >= t.Count) throw new FormatException("Yarn: expression ends early: " + string.Join(" ", t));
            string tok = t[p++];
            if (tok == "(")
            {
                Value v = Or(ref p);
                if (!Is(p, ")")) throw new FormatException("Yarn: missing ')' in " + string.Join(" ", t));
                p++;
                return v;
            }
            if (tok.StartsWith("\"")) return new Value(Regex.Unescape(tok.Substring(1, tok.Length - 2)));
            if (tok.StartsWith("$")) return storage.GetValue(tok) ?? Value.NULL;
            if (tok == "true" || tok == "false") return new Value(tok == "true");
            if (tok == "null") return Value.NULL;
            if (float.TryParse(tok, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return new Value(f);
            // Function calls such as visited("Node") are not handled here: any bare word other
            // than true, false or null throws, while Yarn Spinner calls functions from its
            // library.
            throw new FormatException("Yarn: unknown word '" + tok + "' in expression " + string.Join(" ", t));
        }

        // Values of different kinds: a number against a number-like value compares as numbers, against a bool as bools;
        // anything else compares by text (so a string set by the game, like "3" or "true", matches 3 or true).
        private static bool AreEqual(Value a, Value b)
        {
            if (a.type == b.type) return a.type == Value.Type.Number ? a.AsNumber == b.AsNumber : a.AsString == b.AsString;
            if ((a.type == Value.Type.Number && NumberLike(b)) || (b.type == Value.Type.Number && NumberLike(a))) return a.AsNumber == b.AsNumber;
            if (a.type == Value.Type.Bool || b.type == Value.Type.Bool) return a.AsBool == b.AsBool;
            return a.AsString == b.AsString;
        }

        private static bool NumberLike(Value v) =>
            v.type != Value.Type.String || float.TryParse(v.AsString, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
    }
}
