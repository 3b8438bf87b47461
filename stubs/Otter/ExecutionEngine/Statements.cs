// Stand-in for the script engine's statement tree (operations, context blocks, directives).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Inedo.ExecutionEngine
{
    public abstract class Statement
    {
        public string Description { get; set; }

        /// <summary>Statements nested directly in this one.</summary>
        public virtual IEnumerable<Statement> ChildStatements => Enumerable.Empty<Statement>();
    }

    public sealed class ScopedStatementBlock
    {
        public ScopedStatementBlock(IEnumerable<Statement> statements)
            : this(statements, null)
        {
        }
        public ScopedStatementBlock(IEnumerable<Statement> statements, IEnumerable<TemplateDeclaration> templates)
        {
            this.Statements = (statements ?? Enumerable.Empty<Statement>()).ToList().AsReadOnly();
            this.Templates = (templates ?? Enumerable.Empty<TemplateDeclaration>()).ToDictionary(t => t.Name, StringComparer.OrdinalIgnoreCase);
        }

        public IReadOnlyList<Statement> Statements { get; }
        public IReadOnlyDictionary<string, TemplateDeclaration> Templates { get; }
    }

    /// <summary>A named block of statements declared with "template Name { ... }".</summary>
    public sealed class TemplateDeclaration
    {
        public TemplateDeclaration(string name, ScopedStatementBlock body)
        {
            this.Name = name;
            this.Body = body;
        }

        public string Name { get; }
        public ScopedStatementBlock Body { get; }
    }

    public abstract class BlockStatement : Statement
    {
        protected BlockStatement(ScopedStatementBlock body) => this.Body = body ?? throw new ArgumentNullException(nameof(body));
        public ScopedStatementBlock Body { get; }
        public override IEnumerable<Statement> ChildStatements => this.Body.Statements;
    }

    /// <summary>Runs an operation: Ns::Name arg, key: value;</summary>
    public sealed class ActionStatement : Statement
    {
        public ActionStatement(QualifiedName actionName)
            : this(actionName, null, null)
        {
        }
        public ActionStatement(QualifiedName actionName, IEnumerable<string> positionalArguments, IReadOnlyDictionary<string, string> namedArguments)
        {
            this.ActionName = actionName ?? throw new ArgumentNullException(nameof(actionName));
            this.PositionalArguments = (positionalArguments ?? Enumerable.Empty<string>()).ToList().AsReadOnly();
            this.NamedArguments = namedArguments ?? new Dictionary<string, string>();
        }

        public QualifiedName ActionName { get; }
        public IReadOnlyList<string> PositionalArguments { get; }
        public IReadOnlyDictionary<string, string> NamedArguments { get; }
    }

    /// <summary>for server X { ... }: runs the block in the named context.</summary>
    public sealed class SetContextStatement : BlockStatement
    {
        public SetContextStatement(string contextType, string contextValue, ScopedStatementBlock body)
            : base(body)
        {
            this.ContextType = contextType;
            this.ContextValue = contextValue;
        }

        public string ContextType { get; }
        public string ContextValue { get; }
    }

    /// <summary>foreach server in @list { ... }: runs the block once per context value.</summary>
    public sealed class ContextIterationStatement : BlockStatement
    {
        public ContextIterationStatement(string contextType, string source, ScopedStatementBlock body)
            : base(body)
        {
            this.ContextType = contextType;
            this.Source = source;
        }

        public string ContextType { get; }
        public string Source { get; }
    }

    /// <summary>with flag=value, flag { ... }: runs the block under execution flags.</summary>
    public sealed class ExecutionDirectiveStatement : BlockStatement
    {
        public ExecutionDirectiveStatement(IReadOnlyDictionary<string, string> flags, ScopedStatementBlock body)
            : base(body)
        {
            this.Flags = (flags ?? new Dictionary<string, string>()).ToDictionary(f => f.Key, f => f.Value, StringComparer.OrdinalIgnoreCase);
        }

        public IReadOnlyDictionary<string, string> Flags { get; }
    }

    public sealed class AnonymousBlockStatement : BlockStatement
    {
        public AnonymousBlockStatement(ScopedStatementBlock body)
            : base(body)
        {
        }
    }

    /// <summary>await; waits for asynchronous statements started before it.</summary>
    public sealed class AwaitStatement : Statement
    {
    }
}
