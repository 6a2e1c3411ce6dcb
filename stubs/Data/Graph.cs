// Stand-in of the host framework (PX.Data), written for this project: graphs and their extensions,
// views (with their delegates), actions (with their handlers, enabled state and menus), select
// results and the exceptions that the host reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PX.Data.BQL;

namespace PX.Data
{
    public interface IBqlTable { }

    public interface IBqlField { }

    #region Graphs

    public class PXGraph
    {
        private static readonly Dictionary<Type, List<Type>> ExtensionTypes = new Dictionary<Type, List<Type>>();
        private readonly List<PXGraphExtension> extensions = new List<PXGraphExtension>();

        public PXGraph()
        {
            Caches = new PXCacheCollection(this);
            Actions = new PXActionCollection(this);
        }

        public PXCacheCollection Caches { get; }
        public PXActionCollection Actions { get; }

        /// <summary>The graph and its extensions: where views, actions and events find their methods.</summary>
        internal IEnumerable<object> Owners => new object[] { this }.Concat(extensions);

        /// <summary>Creates the graph, its views and actions, and every extension of it in the loaded
        /// assemblies, whose Initialize then runs.</summary>
        public static T CreateInstance<T>() where T : PXGraph, new()
        {
            T graph = new T();
            graph.Bind(graph);
            foreach (Type type in FindExtensions(typeof(T)))
            {
                var extension = (PXGraphExtension)Activator.CreateInstance(type);
                extension.BaseGraph = graph;
                graph.extensions.Add(extension);
                graph.Bind(extension);
            }
            graph.Clear();
            foreach (PXGraphExtension extension in graph.extensions)
                extension.Initialize();
            return graph;
        }

        private static List<Type> FindExtensions(Type graphType)
        {
            lock (ExtensionTypes)
            {
                if (!ExtensionTypes.TryGetValue(graphType, out List<Type> types))
                {
                    string host = typeof(PXGraph).Assembly.GetName().Name;
                    ExtensionTypes[graphType] = types = AppDomain.CurrentDomain.GetAssemblies()
                        .Where(a => a.GetName().Name == host || a.GetReferencedAssemblies().Any(r => r.Name == host))
                        .SelectMany(a => a.GetTypes())
                        .Where(t => !t.IsAbstract && t.BaseType != null && t.BaseType.IsGenericType
                            && t.BaseType.GetGenericTypeDefinition() == typeof(PXGraphExtension<>)
                            && t.BaseType.GetGenericArguments()[0].IsAssignableFrom(graphType))
                        .ToList();
                }
                return types;
            }
        }

        private void Bind(object owner)
        {
            foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Where(f => typeof(IPXGraphMember).IsAssignableFrom(f.FieldType)))
            {
                var member = (IPXGraphMember)Activator.CreateInstance(field.FieldType);
                member.Bind(this, owner, field.Name);
                field.SetValue(owner, member);
            }
        }

        /// <summary>Empties every cache; the session's AccessInfo is Current again.</summary>
        public virtual void Clear()
        {
            foreach (PXCache cache in Caches)
                cache.Clear();
            Caches[typeof(AccessInfo)].Current = PXDatabase.Select(typeof(AccessInfo)).FirstOrDefault() ?? new AccessInfo { BusinessDate = DateTime.Today };
        }

        public virtual void Persist()
        {
            foreach (PXCache cache in Caches)
                cache.Persist();
        }

        public T GetExtension<T>() where T : PXGraphExtension => extensions.OfType<T>().FirstOrDefault();

        /// <summary>Calls the handlers named RowType_Suffix (e.g. CustomerFilter_CustomerID_FieldUpdated)
        /// of the graph and its extensions.</summary>
        internal void RaiseEvent(PXCache cache, string suffix, EventArgs args)
        {
            string name = cache.ItemType.Name + "_" + suffix;
            foreach (object owner in Owners.ToList())
            {
                MethodInfo handler = owner.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                // Each handler gets exactly the cache and the event arguments. The host also lets
                // an extension's handler take the base handler as a third parameter; such a
                // handler fails in this stub.
                handler?.Invoke(owner, BindingFlags.DoNotWrapExceptions, null, new object[] { cache, args }, null);
            }
        }
    }

    public class PXGraph<TGraph> : PXGraph where TGraph : PXGraph
    {
    }

    public abstract class PXGraphExtension
    {
        internal PXGraph BaseGraph { get; set; }

        public abstract void Initialize();
    }

    public abstract class PXGraphExtension<TGraph> : PXGraphExtension where TGraph : PXGraph
    {
        public TGraph Base => (TGraph)BaseGraph;
    }

    public class PXCacheCollection : IEnumerable<PXCache>
    {
        private readonly PXGraph graph;
        private readonly Dictionary<Type, PXCache> caches = new Dictionary<Type, PXCache>();

        public PXCacheCollection(PXGraph graph)
        {
            this.graph = graph;
        }

        /// <summary>The one cache of the row type.</summary>
        public PXCache this[Type itemType]
        {
            get
            {
                if (!caches.TryGetValue(itemType, out PXCache cache))
                    caches[itemType] = cache = new PXCache(graph, itemType);
                return cache;
            }
        }

        public IEnumerator<PXCache> GetEnumerator() => caches.Values.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class PXActionCollection
    {
        private readonly PXGraph graph;

        public PXActionCollection(PXGraph graph)
        {
            this.graph = graph;
        }

        public void PressSave() => graph.Persist();
    }

    internal interface IPXGraphMember
    {
        void Bind(PXGraph graph, object owner, string name);
    }

    #endregion

    #region Views

    public abstract class PXSelectBase<T> : IPXGraphMember where T : class, IBqlTable, new()
    {
        private readonly Type join, where, aggregate, order;

        protected PXSelectBase(Type join, Type where, Type aggregate, Type order)
        {
            this.join = join;
            this.where = where;
            this.aggregate = aggregate;
            this.order = order;
        }

        public PXGraph Graph { get; private set; }
        public string Name { get; private set; }

        /// <summary>Host side: the answer of the dialog that AskExt opens.</summary>
        public WebDialogResult Answer { get; set; }

        public PXCache Cache => Graph.Caches[typeof(T)];

        public virtual T Current
        {
            get => (T)Cache.Current;
            set => Cache.Current = value;
        }

        void IPXGraphMember.Bind(PXGraph graph, object owner, string name)
        {
            Graph = graph;
            Name = name;
        }

        /// <summary>
        /// This stub returns the preset Answer at once. The host's AskExt interrupts the call with
        /// an exception to show the dialog when no answer is there yet.
        /// </summary>
        public WebDialogResult AskExt() => Answer;

        public T Insert() => (T)Cache.Insert();

        public T Insert(T row) => (T)Cache.Insert(row);

        public T Update(T row) => (T)Cache.Update(row);

        /// <summary>The view's delegate (the method of the view's name in another case, on the graph
        /// or an extension) with the arguments as its parameters; without one, its BQL.</summary>
        public virtual PXResultset<T> Select(params object[] arguments)
        {
            foreach (object owner in Graph.Owners)
            {
                MethodInfo handler = owner.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                    .FirstOrDefault(m => m.ReturnType == typeof(IEnumerable) && string.Equals(m.Name, Name, StringComparison.OrdinalIgnoreCase));
                if (handler == null)
                    continue;
                object[] parameters = handler.GetParameters().Select((p, i) => i < arguments.Length ? arguments[i] : null).ToArray();
                var rows = (IEnumerable)handler.Invoke(owner, BindingFlags.DoNotWrapExceptions, null, parameters, null);
                return new PXResultset<T>(rows.Cast<object>().Select(row => row as PXResult<T> ?? new PXResult<T>(row)));
            }
            return Run(Graph, arguments);
        }

        /// <summary>Rows of the view whose F equals the first value and whose other key fields equal
        /// the following values in order.</summary>
        public PXResultset<T> Search<F>(params object[] values) where F : IBqlField
        {
            PropertyInfo searched = PXCache.Field(typeof(T), typeof(F).Name);
            List<PropertyInfo> fields = new[] { searched }.Concat(PXCache.Keys(typeof(T)).Where(f => f.Name != searched.Name)).ToList();
            return new PXResultset<T>(Run(Graph, null).Where(result =>
            {
                T row = result;
                return values.Zip(fields, (value, field) => field.GetValue(row) is object own && value != null && BqlQuery.Compare(own, value) == 0)
                    .All(match => match);
            }));
        }

        protected PXResultset<T> Run(PXGraph graph, object[] arguments, int start = 0, int count = -1)
            => new PXResultset<T>(new BqlQuery(graph, arguments)
                .Select(typeof(T), join, new[] { where }.Where(w => w != null), aggregate, order, start, count)
                .Select(row => (PXResult<T>)row.ToResult()));
    }

    public class PXSelect<T> : PXSelectBase<T> where T : class, IBqlTable, new()
    {
        public PXSelect() : base(null, null, null, null) { }
    }

    public class PXSelect<T, W> : PXSelectBase<T> where T : class, IBqlTable, new()
    {
        public PXSelect() : base(null, typeof(W), null, null) { }

        public static PXResultset<T> Select(PXGraph graph, params object[] arguments) => new PXSelect<T, W>().Run(graph, arguments);
    }

    public class PXSelect<T, W, O> : PXSelectBase<T> where T : class, IBqlTable, new()
    {
        public PXSelect() : base(null, typeof(W), null, typeof(O)) { }

        public static PXResultset<T> Select(PXGraph graph, params object[] arguments) => new PXSelect<T, W, O>().Run(graph, arguments);

        public static PXResultset<T> SelectWindowed(PXGraph graph, int startRow, int totalRows, params object[] arguments)
            => new PXSelect<T, W, O>().Run(graph, arguments, startRow, totalRows);
    }

    public class PXSelectJoin<T, J, W> : PXSelectBase<T> where T : class, IBqlTable, new()
    {
        public PXSelectJoin() : base(typeof(J), typeof(W), null, null) { }

        public static PXResultset<T> Select(PXGraph graph, params object[] arguments) => new PXSelectJoin<T, J, W>().Run(graph, arguments);
    }

    public class PXSelectGroupBy<T, W, A> : PXSelectBase<T> where T : class, IBqlTable, new()
    {
        public PXSelectGroupBy() : base(null, typeof(W), typeof(A), null) { }

        public static PXResultset<T> Select(PXGraph graph, params object[] arguments) => new PXSelectGroupBy<T, W, A>().Run(graph, arguments);
    }

    public class PXSelectJoinGroupBy<T, J, W, A> : PXSelectBase<T> where T : class, IBqlTable, new()
    {
        public PXSelectJoinGroupBy() : base(typeof(J), typeof(W), typeof(A), null) { }

        public static PXResultset<T> Select(PXGraph graph, params object[] arguments) => new PXSelectJoinGroupBy<T, J, W, A>().Run(graph, arguments);
    }

    /// <summary>The one row of a form: Current and Select give it, inserting a defaulted one when there
    /// is none.</summary>
    public class PXFilter<T> : PXSelectBase<T> where T : class, IBqlTable, new()
    {
        public PXFilter() : base(null, null, null, null) { }

        public override T Current
        {
            get => (T)(Cache.Current ?? Cache.Insert());
            set => Cache.Current = value;
        }

        public override PXResultset<T> Select(params object[] arguments) => new PXResultset<T>(new[] { new PXResult<T>(Current) });
    }

    #endregion

    #region Results

    public class PXResult<T0>
    {
        protected readonly object[] Items;

        public PXResult(params object[] items)
        {
            Items = items;
        }

        public static implicit operator T0(PXResult<T0> result) => (T0)result.Items[0];
    }

    public class PXResult<T0, T1> : PXResult<T0>
    {
        public PXResult(params object[] items) : base(items) { }

        public static implicit operator T1(PXResult<T0, T1> result) => (T1)result.Items[1];
    }

    public class PXResult<T0, T1, T2> : PXResult<T0, T1>
    {
        public PXResult(params object[] items) : base(items) { }

        public static implicit operator T2(PXResult<T0, T1, T2> result) => (T2)result.Items[2];
    }

    public class PXResult<T0, T1, T2, T3> : PXResult<T0, T1, T2>
    {
        public PXResult(params object[] items) : base(items) { }

        public static implicit operator T3(PXResult<T0, T1, T2, T3> result) => (T3)result.Items[3];
    }

    public class PXResult<T0, T1, T2, T3, T4> : PXResult<T0, T1, T2, T3>
    {
        public PXResult(params object[] items) : base(items) { }

        public static implicit operator T4(PXResult<T0, T1, T2, T3, T4> result) => (T4)result.Items[4];
    }

    public class PXResultset<T0> : List<PXResult<T0>> where T0 : class
    {
        public PXResultset(IEnumerable<PXResult<T0>> results) : base(results) { }

        public static implicit operator T0(PXResultset<T0> results) => results.Count == 0 ? null : (T0)results[0];
    }

    #endregion

    #region Actions

    public class PXAdapter
    {
        public PXAdapter(PXCache cache)
        {
            Cache = cache;
        }

        public PXCache Cache { get; }

        /// <summary>The rows the action ran on: the Current row of its cache.</summary>
        public IEnumerable Get() => Cache.Current == null ? new object[0] : new[] { Cache.Current };
    }

    public abstract class PXAction : IPXGraphMember
    {
        private readonly List<PXAction> menu = new List<PXAction>();
        private MethodInfo handler;
        private object owner;
        private bool enabled = true;

        public PXGraph Graph { get; private set; }
        public string Name { get; private set; }

        protected abstract Type RowType { get; }

        /// <summary>The handler's PXUIField display name.</summary>
        public string DisplayName => handler?.GetCustomAttribute<PXUIFieldAttribute>()?.DisplayName ?? Name;

        /// <summary>Host side: the actions shown in this action's menu.</summary>
        public IReadOnlyList<PXAction> MenuActions => menu;

        void IPXGraphMember.Bind(PXGraph graph, object owner, string name)
        {
            Graph = graph;
            Name = name;
            this.owner = owner;
            handler = owner.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public void SetEnabled(bool isEnabled) => enabled = isEnabled;

        /// <summary>Host side: whether the action is shown enabled.</summary>
        public bool GetEnabled() => enabled;

        public void AddMenuAction(PXAction action) => menu.Add(action);

        /// <summary>Host side: the button is pressed; the handler runs with an adapter on the action's
        /// row type (a redirect comes out as PXRedirectRequiredException).</summary>
        public virtual IEnumerable Press()
        {
            var adapter = new PXAdapter(Graph.Caches[RowType]);
            if (handler == null)
                return adapter.Get();
            object[] parameters = handler.GetParameters().Length == 0 ? null : new object[] { adapter };
            object result = handler.Invoke(owner, BindingFlags.DoNotWrapExceptions, null, parameters, null);
            return result is IEnumerable rows ? rows.Cast<object>().ToList() : adapter.Get();
        }
    }

    public class PXAction<T> : PXAction where T : class, IBqlTable, new()
    {
        protected override Type RowType => typeof(T);
    }

    /// <summary>Cancel: clears the graph.</summary>
    public class PXCancel<T> : PXAction<T> where T : class, IBqlTable, new()
    {
        public override IEnumerable Press()
        {
            Graph.Clear();
            return base.Press();
        }
    }

    #endregion

    #region Exceptions

    public class PXException : Exception
    {
        public PXException(string message) : base(message) { }
    }

    public class PXSetPropertyException : PXException
    {
        public PXSetPropertyException(string message, PXErrorLevel errorLevel) : base(message)
        {
            ErrorLevel = errorLevel;
        }

        public PXErrorLevel ErrorLevel { get; }
    }

    public abstract class PXBaseRedirectException : PXException
    {
        public enum WindowMode { Same, NewWindow, Popup }

        protected PXBaseRedirectException(string message) : base(message) { }

        public WindowMode Mode { get; set; }
    }

    /// <summary>Opens another screen: the host shows Graph in the window that Mode names.</summary>
    public class PXRedirectRequiredException : PXBaseRedirectException
    {
        public PXRedirectRequiredException(PXGraph graph, string message) : this(graph, false, message) { }

        public PXRedirectRequiredException(PXGraph graph, bool newWindow, string message) : base(message)
        {
            Graph = graph;
            Mode = newWindow ? WindowMode.NewWindow : WindowMode.Same;
        }

        public PXGraph Graph { get; }
    }

    #endregion
}
