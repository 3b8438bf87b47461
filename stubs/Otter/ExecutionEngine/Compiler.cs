// Stand-in for the script engine's compiler: reads a plain subset of the script language
// (operation calls with or without parentheses, "for"/"foreach" context blocks, "with"
// directives, blocks, await, templates, # comments) into statements, and lets listeners
// validate every statement.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Privobex;
using Inedo.ExecutionEngine.Parser.Processor;

namespace Inedo.ExecutionEngine.Parser
{
    public sealed class ValidateStatementEventArgs : EventArgs
    {
        private readonly List<string> errors;

        internal ValidateStatementEventArgs(Statement statement, List<string> errors)
        {
            this.Statement = statement;
            this.errors = errors;
        }

        public Statement Statement { get; }
        public void AddError(string message) => this.errors.Add(message);
    }

    public sealed class ScriptError
    {
        public ScriptError(int line, string message)
        {
            this.Line = line;
            this.Message = message;
        }

        public int Line { get; }
        public string Message { get; }
        public override string ToString() => this.Line > 0 ? $"Line {this.Line}: {this.Message}" : this.Message;
    }

    public static class Compiler
    {
        /// <summary>Raised for every statement of a compiled script, nested ones included.</summary>
        public static event EventHandler<ValidateStatementEventArgs> GlobalValidateStatement;

        public static ScriptProcessorOutput Compile(Stream source)
        {
            using (var reader = new StreamReader(source, PrivobexLib.UTF8Encoding, true, 4096, true))
                return Compile(reader.ReadToEnd());
        }
        public static ScriptProcessorOutput Compile(string text)
        {
            var errors = new List<ScriptError>();
            ScopedStatementBlock script;
            try
            {
                var parser = new ScriptParser(Tokenize(text ?? string.Empty));
                script = parser.ReadBlock(false);
            }
            catch (ScriptSyntaxException ex)
            {
                errors.Add(new ScriptError(ex.Line, ex.Message));
                return new ScriptProcessorOutput(null, errors);
            }

            var handler = GlobalValidateStatement;
            if (handler != null)
            {
                foreach (var statement in Flatten(script.Statements.Concat(script.Templates.Values.SelectMany(t => t.Body.Statements))))
                {
                    var messages = new List<string>();
                    handler(null, new ValidateStatementEventArgs(statement, messages));
                    errors.AddRange(messages.Select(m => new ScriptError(0, m)));
                }
            }

            return new ScriptProcessorOutput(errors.Count == 0 ? script : null, errors);
        }

        private static IEnumerable<Statement> Flatten(IEnumerable<Statement> statements)
        {
            foreach (var s in statements)
            {
                yield return s;
                foreach (var child in Flatten(s.ChildStatements))
                    yield return child;
            }
        }

        private static List<Token> Tokenize(string text)
        {
            var tokens = new List<Token>();
            int line = 1;
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (c == '\n')
                {
                    line++;
                    i++;
                }
                else if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '#')
                {
                    while (i < text.Length && text[i] != '\n')
                        i++;
                }
                else if (c == '"' || c == '\'')
                {
                    var sb = new StringBuilder();
                    int start = line;
                    i++;
                    while (i < text.Length && text[i] != c)
                    {
                        if (text[i] == '`' && i + 1 < text.Length)
                            i++;
                        if (text[i] == '\n')
                            line++;
                        sb.Append(text[i++]);
                    }
                    if (i >= text.Length)
                        throw new ScriptSyntaxException(start, "Unterminated string.");
                    i++;
                    tokens.Add(new Token(sb.ToString(), true, start));
                }
                else if (c == '=' && i + 1 < text.Length && text[i + 1] == '>')
                {
                    tokens.Add(new Token("=>", false, line));
                    i += 2;
                }
                else if ("{};,=)".IndexOf(c) >= 0 || (c == ':' && !(i + 1 < text.Length && text[i + 1] == ':')))
                {
                    tokens.Add(new Token(c.ToString(), false, line));
                    i++;
                }
                else
                {
                    int start = i;
                    int depth = 0;
                    // A word runs to the next space or symbol; parentheses keep lists such as
                    // @(a, b) and calls such as $PSEval($x) in one word. A name followed by "("
                    // ends there, so that Name(args) reads the arguments as tokens.
                    while (i < text.Length)
                    {
                        char d = text[i];
                        if (d == '(' && depth == 0 && i > start && char.IsLetter(text[start])) break;
                        else if (d == '(') depth++;
                        else if (d == ')' && depth == 0) break;
                        else if (d == ')') depth--;
                        else if (depth <= 0 && (char.IsWhiteSpace(d) || "{};,=#".IndexOf(d) >= 0 || (d == ':' && !(i + 1 < text.Length && text[i + 1] == ':') && !(i > 0 && text[i - 1] == ':'))))
                            break;
                        else if (d == '\n')
                            line++;
                        i++;
                    }
                    tokens.Add(new Token(text.Substring(start, i - start), false, line));
                    if (i < text.Length && text[i] == '(')
                        tokens.Add(new Token(text[i++].ToString(), false, line));
                }
            }
            return tokens;
        }

        private sealed class Token
        {
            public Token(string text, bool quoted, int line)
            {
                this.Text = text;
                this.Quoted = quoted;
                this.Line = line;
            }

            public string Text { get; }
            public bool Quoted { get; }
            public int Line { get; }
            public bool Is(string symbol) => !this.Quoted && this.Text == symbol;
            public bool IsKeyword(string word) => !this.Quoted && string.Equals(this.Text, word, StringComparison.OrdinalIgnoreCase);
        }

        private sealed class ScriptSyntaxException : Exception
        {
            public ScriptSyntaxException(int line, string message) : base(message) => this.Line = line;
            public int Line { get; }
        }

        private sealed class ScriptParser
        {
            private readonly List<Token> tokens;
            private int pos;

            public ScriptParser(List<Token> tokens) => this.tokens = tokens;

            public ScopedStatementBlock ReadBlock(bool braced)
            {
                var statements = new List<Statement>();
                var templates = new List<TemplateDeclaration>();
                while (true)
                {
                    var t = this.Peek();
                    if (t == null)
                    {
                        if (braced)
                            throw new ScriptSyntaxException(this.LastLine, "Missing \"}\".");
                        break;
                    }
                    if (t.Is("}"))
                    {
                        if (!braced)
                            throw new ScriptSyntaxException(t.Line, "Unexpected \"}\".");
                        this.pos++;
                        break;
                    }
                    if (t.IsKeyword("template"))
                    {
                        this.pos++;
                        var name = this.Next().Text;
                        int lt = name.IndexOf('<');
                        while (!this.Peek()?.Is("{") ?? false)
                            this.pos++;
                        templates.Add(new TemplateDeclaration(lt > 0 ? name.Substring(0, lt) : name, this.ReadBody()));
                        continue;
                    }
                    statements.Add(this.ReadStatement());
                }
                return new ScopedStatementBlock(statements, templates);
            }

            private Statement ReadStatement()
            {
                var t = this.Next();
                if (t.Is("{"))
                    return new AnonymousBlockStatement(this.ReadBlock(true));
                if (t.IsKeyword("await"))
                {
                    this.Expect(";");
                    return new AwaitStatement();
                }
                if (t.IsKeyword("for"))
                {
                    var type = this.Next().Text;
                    var value = this.Next().Text;
                    return new SetContextStatement(type, value, this.ReadBody());
                }
                if (t.IsKeyword("foreach"))
                {
                    var type = this.Next().Text;
                    if (!this.Next().IsKeyword("in"))
                        throw new ScriptSyntaxException(t.Line, "Expected \"in\" after \"foreach " + type + "\".");
                    var source = this.Next().Text;
                    return new ContextIterationStatement(type, source, this.ReadBody());
                }
                if (t.IsKeyword("with"))
                {
                    var flags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    while (!this.Peek()?.Is("{") ?? false)
                    {
                        var key = this.Next().Text;
                        string value = null;
                        if (this.Peek()?.Is("=") == true)
                        {
                            this.pos++;
                            value = this.Next().Text;
                        }
                        flags[key] = value;
                        if (this.Peek()?.Is(",") == true)
                            this.pos++;
                    }
                    return new ExecutionDirectiveStatement(flags, this.ReadBody());
                }
                if (t.Quoted || "{};,=:()".Contains(t.Text))
                    throw new ScriptSyntaxException(t.Line, $"Unexpected \"{t.Text}\".");

                // Words such as if, else, try and set get no statement of their own in this stub:
                // they are read as operation calls or fail to parse. In OtterScript they begin
                // if/else, try/catch and set statements.
                var name = QualifiedName.TryParse(t.Text) ?? throw new ScriptSyntaxException(t.Line, $"\"{t.Text}\" is not an operation name.");
                var positional = new List<string>();
                var named = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                // Name(args); takes the same arguments as Name args; an output argument is
                // written Name => $var.
                bool parenthesized = this.Peek()?.Is("(") == true;
                if (parenthesized)
                    this.pos++;
                while (true)
                {
                    var a = this.Next();
                    if (a.Is(parenthesized ? ")" : ";"))
                        break;
                    if (a.Is(","))
                        continue;
                    if (this.Peek()?.Is(":") == true || this.Peek()?.Is("=>") == true)
                    {
                        this.pos++;
                        named[a.Text] = this.Next().Text;
                    }
                    else
                    {
                        positional.Add(a.Text);
                    }
                }
                if (parenthesized)
                    this.Expect(";");
                return new ActionStatement(name, positional, named);
            }

            private ScopedStatementBlock ReadBody()
            {
                this.Expect("{");
                return this.ReadBlock(true);
            }
            private void Expect(string symbol)
            {
                var t = this.Next();
                if (!t.Is(symbol))
                    throw new ScriptSyntaxException(t.Line, $"Expected \"{symbol}\" but found \"{t.Text}\".");
            }
            private Token Peek() => this.pos < this.tokens.Count ? this.tokens[this.pos] : null;
            private Token Next() => this.pos < this.tokens.Count ? this.tokens[this.pos++] : throw new ScriptSyntaxException(this.LastLine, "Unexpected end of script.");
            private int LastLine => this.tokens.Count > 0 ? this.tokens[this.tokens.Count - 1].Line : 1;
        }
    }
}

namespace Inedo.ExecutionEngine.Parser.Processor
{
    public sealed class ScriptProcessorOutput
    {
        public ScriptProcessorOutput(ScopedStatementBlock script, IEnumerable<Inedo.ExecutionEngine.Parser.ScriptError> errors)
        {
            this.Script = script;
            this.Errors = (errors ?? Enumerable.Empty<Inedo.ExecutionEngine.Parser.ScriptError>()).ToList().AsReadOnly();
        }

        /// <summary>The compiled statements, or null when the script has errors.</summary>
        public ScopedStatementBlock Script { get; }
        public IReadOnlyList<Inedo.ExecutionEngine.Parser.ScriptError> Errors { get; }
    }
}
