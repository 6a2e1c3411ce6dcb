// Stand-in of the host framework (PX.Data), written for this project: the BQL classes that src/
// uses and the evaluator that runs them on the rows of the stand-in store (PXDatabase).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PX.Data.BQL;

namespace PX.Data.BQL
{
    #region Evaluator

    public interface IBqlOperand
    {
        Func<BqlRow, object> Compile(BqlQuery query);
    }

    public interface IBqlPredicate
    {
        Func<BqlRow, bool> Compile(BqlQuery query);
    }

    public interface IBqlComparison
    {
        Func<BqlRow, object, bool> Compile(BqlQuery query);
    }

    /// <summary>An And/Or link of a Where chain: adds its terms, an OR term opening a new group.</summary>
    public interface IBqlChain
    {
        void Compile(BqlQuery query, List<(bool Or, Func<BqlRow, bool> Term)> terms);
    }

    public interface IBqlJoin
    {
        void Compile(BqlQuery query, List<(Type Table, bool Left, Func<BqlRow, bool> On)> steps);
    }

    public interface IBqlCase
    {
        (Func<BqlRow, bool> When, Func<BqlRow, object> Then) Compile(BqlQuery query);
    }

    /// <summary>GroupBy, Sum, Max and sort columns: each adds its (kind, field) and hands on to the next.</summary>
    public interface IBqlFunction
    {
        void Collect(List<(string Kind, Type Field)> functions);
    }

    /// <summary>One row of a select: the main table's row, then the row of each join.</summary>
    public sealed class BqlRow
    {
        /// <summary>
        /// Rows of up to five tables only in this stub; PX.Data declares PXResult with many more
        /// type parameters, so a select joining more tables fails here.
        /// </summary>
        private static readonly Type[] ResultTypes =
        {
            typeof(PXResult<>), typeof(PXResult<,>), typeof(PXResult<,,>), typeof(PXResult<,,,>), typeof(PXResult<,,,,>)
        };

        public BqlRow(Type table, object row)
            : this(new List<(Type, object)> { (table, row) })
        {
        }

        private BqlRow(List<(Type Table, object Row)> slots)
        {
            Slots = slots;
        }

        public List<(Type Table, object Row)> Slots { get; }

        public BqlRow With(Type table, object row) => new BqlRow(new List<(Type, object)>(Slots) { (table, row) });

        public BqlRow Copy() => new BqlRow(Slots.Select(s => (s.Table, PXCache.Copy(s.Row))).ToList());

        /// <summary>The row of a table: its own slot first, then a subclass's or base class's; a cache
        /// extension is taken from the row it extends.</summary>
        public object Table(Type table)
        {
            var found = Slots.Where(s => s.Table == table)
                .Concat(Slots.Where(s => table.IsAssignableFrom(s.Table) || s.Table.IsAssignableFrom(table))).FirstOrDefault();
            if (found.Table != null)
                return found.Row;
            Type baseType = table.BaseType;
            if (baseType != null && baseType.IsGenericType && baseType.GetGenericTypeDefinition() == typeof(PXCacheExtension<>))
            {
                object row = Table(baseType.GetGenericArguments()[0]);
                return row == null ? null : PXCache.GetExtension(row, table);
            }
            return null;
        }

        public object Read(Type field)
        {
            object row = Table(field.DeclaringType);
            return row == null ? null : PXCache.GetField(row, field.Name);
        }

        internal object ToResult()
        {
            Type type = ResultTypes[Slots.Count - 1].MakeGenericType(Slots.Select(s => s.Table).ToArray());
            return Activator.CreateInstance(type, new object[] { Slots.Select(s => s.Row).ToArray() });
        }
    }

    /// <summary>A select being compiled from its BQL types and run on the store.</summary>
    public sealed class BqlQuery
    {
        private static readonly Comparer<object> Order = Comparer<object>.Create(Compare);
        private readonly object[] arguments;
        private readonly object ownRow;
        private int nextArgument;

        public BqlQuery(PXGraph graph, object[] arguments, object ownRow = null)
        {
            Graph = graph;
            this.arguments = arguments ?? Array.Empty<object>();
            this.ownRow = ownRow;
        }

        public PXGraph Graph { get; }

        /// <summary>The fields that the compiled pieces read, e.g. a formula's operands.</summary>
        public List<Type> Fields { get; } = new List<Type>();

        public static T Create<T>(Type type) => (T)Activator.CreateInstance(type);

        /// <summary>SQL order: null first, numbers by value, strings ordinally.</summary>
        public static int Compare(object a, object b)
        {
            if (a == null || b == null)
                return a == null ? (b == null ? 0 : -1) : 1;
            if (IsNumber(a) && IsNumber(b))
                return Convert.ToDecimal(a).CompareTo(Convert.ToDecimal(b));
            // Strings are compared ordinally, so case counts here, whereas under PX.Data the
            // database compares them by its collation, which on SQL Server is commonly
            // case-insensitive.
            if (a is string || b is string)
                return string.CompareOrdinal(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
            if (a.GetType() == b.GetType() && a is IComparable comparable)
                return comparable.CompareTo(b);
            return a.Equals(b) ? 0 : 1;
        }

        private static bool IsNumber(object value) => value is int || value is short || value is long || value is decimal || value is double || value is byte;

        public Func<BqlRow, object> Operand(Type type)
        {
            if (typeof(IBqlField).IsAssignableFrom(type))
            {
                Fields.Add(type);
                return row => row.Read(type);
            }
            return Create<IBqlOperand>(type).Compile(this);
        }

        public Func<BqlRow, bool> Predicate(Type type) => Create<IBqlPredicate>(type).Compile(this);

        public Func<BqlRow, bool> Comparison(Type operand, Type comparison)
        {
            Func<BqlRow, object> left = Operand(operand);
            Func<BqlRow, object, bool> test = Create<IBqlComparison>(comparison).Compile(this);
            return row => test(row, left(row));
        }

        /// <summary>A first term and the links after it; AND binds before OR.</summary>
        public Func<BqlRow, bool> Chain(Func<BqlRow, bool> first, Type next)
        {
            var terms = new List<(bool Or, Func<BqlRow, bool> Term)> { (false, first) };
            if (next != null)
                Create<IBqlChain>(next).Compile(this, terms);
            var groups = new List<List<Func<BqlRow, bool>>>();
            foreach (var term in terms)
            {
                if (term.Or || groups.Count == 0)
                    groups.Add(new List<Func<BqlRow, bool>>());
                groups[groups.Count - 1].Add(term.Term);
            }
            return row => groups.Any(group => group.All(term => term(row)));
        }

        /// <summary>The field of the Current row of its cache (or of the row that a lookup runs for).</summary>
        public object Current(Type field)
        {
            object row = ownRow != null && field.DeclaringType.IsInstanceOfType(ownRow)
                ? ownRow
                : Graph?.Caches[field.DeclaringType].Current;
            return row == null ? null : PXCache.GetField(row, field.Name);
        }

        public object NextArgument() => nextArgument < arguments.Length ? arguments[nextArgument++] : null;

        public static List<(string Kind, Type Field)> Collect(Type function)
        {
            var functions = new List<(string Kind, Type Field)>();
            if (function != null)
                Create<IBqlFunction>(function).Collect(functions);
            return functions;
        }

        /// <summary>Main table rows, then each join, where, aggregate, order and window.</summary>
        public List<BqlRow> Select(Type table, Type join, IEnumerable<Type> where, Type aggregate = null, Type order = null, int start = 0, int count = -1)
        {
            var steps = new List<(Type Table, bool Left, Func<BqlRow, bool> On)>();
            if (join != null)
                Create<IBqlJoin>(join).Compile(this, steps);
            List<Func<BqlRow, bool>> tests = where.Select(Predicate).ToList();

            // Every row that PXDatabase gives for each table is read, then joined, filtered,
            // grouped and sorted in memory, while PX.Data translates the whole select into one SQL
            // statement.
            IEnumerable<BqlRow> rows = PXDatabase.Select(table).Select(row => new BqlRow(table, row)).ToList();
            foreach (var step in steps)
            {
                rows = rows.SelectMany(row =>
                {
                    List<BqlRow> matches = PXDatabase.Select(step.Table).Select(other => row.With(step.Table, other)).Where(step.On).ToList();
                    if (matches.Count == 0 && step.Left)
                        matches.Add(row.With(step.Table, Activator.CreateInstance(step.Table)));
                    return matches;
                }).ToList();
            }
            rows = rows.Where(row => tests.All(test => test(row)));

            var functions = Collect(aggregate);
            if (functions.Count > 0)
                rows = Aggregate(rows, functions);
            foreach (var column in Enumerable.Reverse(Collect(order)))
            {
                Func<BqlRow, object> key = row => row.Read(column.Field);
                rows = column.Kind == "Desc" ? rows.OrderByDescending(key, Order) : rows.OrderBy(key, Order);
            }
            rows = rows.Skip(start);
            return (count < 0 ? rows : rows.Take(count)).ToList();
        }

        private static IEnumerable<BqlRow> Aggregate(IEnumerable<BqlRow> rows, List<(string Kind, Type Field)> functions)
        {
            List<Type> keys = functions.Where(f => f.Kind == "GroupBy").Select(f => f.Field).ToList();
            foreach (var group in rows.GroupBy(row => string.Join("\u0001", keys.Select(k => row.Read(k) is object v ? Convert.ToString(v, CultureInfo.InvariantCulture) : "\u0000"))))
            {
                BqlRow result = group.First().Copy();
                foreach (var function in functions.Where(f => f.Kind != "GroupBy"))
                {
                    List<object> values = group.Select(row => row.Read(function.Field)).Where(v => v != null).ToList();
                    object value = values.Count == 0 ? null
                        : function.Kind == "Sum" ? values.Sum(Convert.ToDecimal)
                        : values.Aggregate((a, b) => Compare(a, b) >= 0 ? a : b);
                    PXCache.SetField(result.Table(function.Field.DeclaringType), function.Field.Name, value);
                }
                yield return result;
            }
        }
    }

    #endregion

    #region Building blocks

    public abstract class BqlWhere : IBqlPredicate
    {
        private readonly Type first, comparison, next;

        protected BqlWhere(Type first, Type comparison, Type next)
        {
            this.first = first;
            this.comparison = comparison;
            this.next = next;
        }

        public Func<BqlRow, bool> Compile(BqlQuery query)
            => query.Chain(comparison == null ? query.Predicate(first) : query.Comparison(first, comparison), next);
    }

    public abstract class BqlLink : IBqlChain
    {
        private readonly bool or;
        private readonly Type first, comparison, next;

        protected BqlLink(bool or, Type first, Type comparison, Type next)
        {
            this.or = or;
            this.first = first;
            this.comparison = comparison;
            this.next = next;
        }

        public void Compile(BqlQuery query, List<(bool Or, Func<BqlRow, bool> Term)> terms)
        {
            terms.Add((or, comparison == null ? query.Predicate(first) : query.Comparison(first, comparison)));
            if (next != null)
                BqlQuery.Create<IBqlChain>(next).Compile(query, terms);
        }
    }

    public abstract class BqlCompare : IBqlComparison
    {
        private readonly Type value;
        private readonly Func<int, bool> test;

        protected BqlCompare(Type value, Func<int, bool> test)
        {
            this.value = value;
            this.test = test;
        }

        /// <summary>As in SQL, a comparison with null is false.</summary>
        public Func<BqlRow, object, bool> Compile(BqlQuery query)
        {
            Func<BqlRow, object> right = query.Operand(value);
            return (row, left) => right(row) is object other && left != null && test(BqlQuery.Compare(left, other));
        }
    }

    public abstract class BqlJoin : IBqlJoin
    {
        private readonly Type table, on, next;
        private readonly bool left;

        protected BqlJoin(Type table, Type on, Type next, bool left)
        {
            this.table = table;
            this.on = on;
            this.next = next;
            this.left = left;
        }

        public void Compile(BqlQuery query, List<(Type Table, bool Left, Func<BqlRow, bool> On)> steps)
        {
            steps.Add((table, left, query.Predicate(on)));
            if (next != null)
                BqlQuery.Create<IBqlJoin>(next).Compile(query, steps);
        }
    }

    public abstract class BqlFunction : IBqlFunction
    {
        private readonly string kind;
        private readonly Type field, next;

        protected BqlFunction(string kind, Type field, Type next)
        {
            this.kind = kind;
            this.field = field;
            this.next = next;
        }

        public void Collect(List<(string Kind, Type Field)> functions)
        {
            if (kind != null)
                functions.Add((kind, field));
            if (next != null)
                BqlQuery.Create<IBqlFunction>(next).Collect(functions);
        }
    }

    public abstract class BqlArithmetic : IBqlOperand
    {
        private readonly Type a, b;
        private readonly Func<decimal, decimal, decimal> apply;

        protected BqlArithmetic(Type a, Type b, Func<decimal, decimal, decimal> apply)
        {
            this.a = a;
            this.b = b;
            this.apply = apply;
        }

        /// <summary>Null in, null out.</summary>
        public Func<BqlRow, object> Compile(BqlQuery query)
        {
            Func<BqlRow, object> left = query.Operand(a), right = query.Operand(b);
            return row => left(row) is object x && right(row) is object y ? apply(Convert.ToDecimal(x), Convert.ToDecimal(y)) : null;
        }
    }

    /// <summary>A lookup's search: its field, joins and conditions.</summary>
    public abstract class BqlSearch
    {
        protected BqlSearch(Type field, Type join, Type where)
        {
            Field = field;
            Join = join;
            Where = where;
        }

        public Type Field { get; }
        public Type Join { get; }
        public Type Where { get; }
    }

    #endregion
}

namespace PX.Data
{
    #region Operands

    public abstract class Constant<T> : IBqlOperand
    {
        protected Constant(T value)
        {
            Value = value;
        }

        public T Value { get; }

        public Func<BqlRow, object> Compile(BqlQuery query) => row => Value;
    }

    public class True : Constant<bool>
    {
        public True() : base(true) { }
    }

    public class decimal0 : Constant<decimal>
    {
        public decimal0() : base(0m) { }
    }

    public class decimal100 : Constant<decimal>
    {
        public decimal100() : base(100m) { }
    }

    public class Current<F> : IBqlOperand
    {
        public Func<BqlRow, object> Compile(BqlQuery query)
        {
            object value = query.Current(typeof(F));
            return row => value;
        }
    }

    public class Required<F> : IBqlOperand
    {
        public Func<BqlRow, object> Compile(BqlQuery query)
        {
            object value = query.NextArgument();
            return row => value;
        }
    }

    public class Sub<A, B> : BqlArithmetic
    {
        public Sub() : base(typeof(A), typeof(B), (a, b) => a - b) { }
    }

    public class Mult<A, B> : BqlArithmetic
    {
        public Mult() : base(typeof(A), typeof(B), (a, b) => a * b) { }
    }

    public class Div<A, B> : BqlArithmetic
    {
        public Div() : base(typeof(A), typeof(B), (a, b) => a / b) { }
    }

    public class Case<W, V> : IBqlCase
    {
        public (Func<BqlRow, bool> When, Func<BqlRow, object> Then) Compile(BqlQuery query) => (query.Predicate(typeof(W)), query.Operand(typeof(V)));
    }

    public class Switch<C, D> : IBqlOperand
    {
        public Func<BqlRow, object> Compile(BqlQuery query)
        {
            var (when, then) = BqlQuery.Create<IBqlCase>(typeof(C)).Compile(query);
            Func<BqlRow, object> otherwise = query.Operand(typeof(D));
            return row => when(row) ? then(row) : otherwise(row);
        }
    }

    #endregion

    #region Conditions

    public class Where<W> : BqlWhere
    {
        public Where() : base(typeof(W), null, null) { }
    }

    public class Where<O, C> : BqlWhere
    {
        public Where() : base(typeof(O), typeof(C), null) { }
    }

    public class Where<O, C, N> : BqlWhere
    {
        public Where() : base(typeof(O), typeof(C), typeof(N)) { }
    }

    public class Where2<W, N> : BqlWhere
    {
        public Where2() : base(typeof(W), null, typeof(N)) { }
    }

    public class On<O, C> : Where<O, C> { }

    public class On<O, C, N> : Where<O, C, N> { }

    public class And<W> : BqlLink
    {
        public And() : base(false, typeof(W), null, null) { }
    }

    public class And<O, C> : BqlLink
    {
        public And() : base(false, typeof(O), typeof(C), null) { }
    }

    public class And<O, C, N> : BqlLink
    {
        public And() : base(false, typeof(O), typeof(C), typeof(N)) { }
    }

    public class And2<W, N> : BqlLink
    {
        public And2() : base(false, typeof(W), null, typeof(N)) { }
    }

    public class Or<W> : BqlLink
    {
        public Or() : base(true, typeof(W), null, null) { }
    }

    public class Or<O, C> : BqlLink
    {
        public Or() : base(true, typeof(O), typeof(C), null) { }
    }

    public class Or<O, C, N> : BqlLink
    {
        public Or() : base(true, typeof(O), typeof(C), typeof(N)) { }
    }

    public class Or2<W, N> : BqlLink
    {
        public Or2() : base(true, typeof(W), null, typeof(N)) { }
    }

    public class Not<W> : IBqlPredicate
    {
        public Func<BqlRow, bool> Compile(BqlQuery query)
        {
            Func<BqlRow, bool> test = query.Predicate(typeof(W));
            return row => !test(row);
        }
    }

    public class FeatureInstalled<F> : IBqlPredicate
    {
        public Func<BqlRow, bool> Compile(BqlQuery query)
        {
            bool installed = PXAccess.FeatureInstalled(typeof(F));
            return row => installed;
        }
    }

    /// <summary>True while the Current V is null, else F must equal it.</summary>
    public class WhereEqualNotNull<F, V> : IBqlPredicate
    {
        public Func<BqlRow, bool> Compile(BqlQuery query)
        {
            Func<BqlRow, object> field = query.Operand(typeof(F));
            object value = query.Current(typeof(V));
            return row => value == null || (field(row) is object own && BqlQuery.Compare(own, value) == 0);
        }
    }

    public class Equal<V> : BqlCompare
    {
        public Equal() : base(typeof(V), c => c == 0) { }
    }

    public class NotEqual<V> : BqlCompare
    {
        public NotEqual() : base(typeof(V), c => c != 0) { }
    }

    public class GreaterEqual<V> : BqlCompare
    {
        public GreaterEqual() : base(typeof(V), c => c >= 0) { }
    }

    public class LessEqual<V> : BqlCompare
    {
        public LessEqual() : base(typeof(V), c => c <= 0) { }
    }

    public class IsNull : IBqlComparison
    {
        public Func<BqlRow, object, bool> Compile(BqlQuery query) => (row, left) => left == null;
    }

    #endregion

    #region Joins, aggregates, order, searches

    public class InnerJoin<T, O> : BqlJoin
    {
        public InnerJoin() : base(typeof(T), typeof(O), null, false) { }
    }

    public class InnerJoin<T, O, N> : BqlJoin
    {
        public InnerJoin() : base(typeof(T), typeof(O), typeof(N), false) { }
    }

    public class LeftJoin<T, O> : BqlJoin
    {
        public LeftJoin() : base(typeof(T), typeof(O), null, true) { }
    }

    public class LeftJoin<T, O, N> : BqlJoin
    {
        public LeftJoin() : base(typeof(T), typeof(O), typeof(N), true) { }
    }

    public class Aggregate<F> : BqlFunction
    {
        public Aggregate() : base(null, null, typeof(F)) { }
    }

    public class GroupBy<F> : BqlFunction
    {
        public GroupBy() : base("GroupBy", typeof(F), null) { }
    }

    public class GroupBy<F, N> : BqlFunction
    {
        public GroupBy() : base("GroupBy", typeof(F), typeof(N)) { }
    }

    public class Sum<F> : BqlFunction
    {
        public Sum() : base("Sum", typeof(F), null) { }
    }

    public class Sum<F, N> : BqlFunction
    {
        public Sum() : base("Sum", typeof(F), typeof(N)) { }
    }

    public class Max<F> : BqlFunction
    {
        public Max() : base("Max", typeof(F), null) { }
    }

    public class OrderBy<S> : BqlFunction
    {
        public OrderBy() : base(null, null, typeof(S)) { }
    }

    public class Desc<F> : BqlFunction
    {
        public Desc() : base("Desc", typeof(F), null) { }
    }

    public class Search<F> : BqlSearch
    {
        public Search() : base(typeof(F), null, null) { }
    }

    public class Search2<F, J> : BqlSearch
    {
        public Search2() : base(typeof(F), typeof(J), null) { }
    }

    public class Search2<F, J, W> : BqlSearch
    {
        public Search2() : base(typeof(F), typeof(J), typeof(W)) { }
    }

    #endregion
}
