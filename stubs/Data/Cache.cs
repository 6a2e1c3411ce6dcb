// Stand-in of the host framework (PX.Data), written for this project: the cache of a row type in a
// graph (rows, Current, status, defaults, formulas, events, per-field error and enabled state), cache
// extensions and the event arguments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using PX.Data.BQL;

namespace PX.Data
{
    #region Events

    public class PXRowSelectedEventArgs : EventArgs
    {
        public PXRowSelectedEventArgs(object row)
        {
            Row = row;
        }

        public object Row { get; }
    }

    public class PXFieldDefaultingEventArgs : EventArgs
    {
        public PXFieldDefaultingEventArgs(object row)
        {
            Row = row;
        }

        public object Row { get; }
        public object NewValue { get; set; }
    }

    public class PXFieldUpdatedEventArgs : EventArgs
    {
        public PXFieldUpdatedEventArgs(object row, object oldValue)
        {
            Row = row;
            OldValue = oldValue;
        }

        public object Row { get; }
        public object OldValue { get; }
    }

    public class PXFieldSelectingEventArgs : EventArgs
    {
        public PXFieldSelectingEventArgs(object row, object returnValue)
        {
            Row = row;
            ReturnValue = returnValue;
        }

        public object Row { get; }
        public object ReturnValue { get; set; }
    }

    #endregion

    #region Cache

    public class PXCache
    {
        private static readonly MethodInfo Clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly ConditionalWeakTable<object, Dictionary<Type, object>> Extensions = new ConditionalWeakTable<object, Dictionary<Type, object>>();

        private sealed class Entry
        {
            public object Row;
            public object Original;
            public PXEntryStatus Status;
        }

        private readonly List<Entry> entries = new List<Entry>();
        private readonly Dictionary<(object, string), string> errors = new Dictionary<(object, string), string>();
        private readonly Dictionary<(object, string), bool> enabled = new Dictionary<(object, string), bool>();

        public PXCache(PXGraph graph, Type itemType)
        {
            Graph = graph;
            ItemType = itemType;
        }

        public PXGraph Graph { get; }
        public Type ItemType { get; }
        public object Current { get; set; }
        public bool IsDirty { get; set; }

        public IEnumerable Inserted => entries.Where(e => e.Status == PXEntryStatus.Inserted).Select(e => e.Row).ToList();

        #region Row metadata

        public static object Copy(object row) => Clone.Invoke(row, null);

        internal static PropertyInfo[] Fields(Type type)
            => type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite).ToArray();

        internal static PropertyInfo Field(Type type, string name)
            => type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

        public static object GetField(object row, string name) => Field(row.GetType(), name).GetValue(row);

        public static void SetField(object row, string name, object value)
        {
            PropertyInfo field = Field(row.GetType(), name);
            Type type = Nullable.GetUnderlyingType(field.PropertyType) ?? field.PropertyType;
            field.SetValue(row, value == null || type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
        }

        internal static IEnumerable<PropertyInfo> Keys(Type type)
            => Fields(type).Where(f => f.GetCustomAttributes<PXFieldAttribute>().Any(k => k.IsKey));

        internal static bool SameKeys(object a, object b) => Keys(a.GetType()).All(f => Equals(f.GetValue(a), f.GetValue(b)));

        internal static object GetExtension(object row, Type extensionType)
        {
            Dictionary<Type, object> extensions = Extensions.GetOrCreateValue(row);
            if (!extensions.TryGetValue(extensionType, out object extension))
            {
                extensions[extensionType] = extension = Activator.CreateInstance(extensionType);
                var tuple = new BqlRow(extensionType.BaseType.GetGenericArguments()[0], row);
                foreach (PropertyInfo field in Fields(extensionType))
                    Compute(null, tuple, extension, field, null);
            }
            return extension;
        }

        /// <summary>A formula field's value from the row (when changed is given, only if the formula
        /// reads that field), rounded to the field's decimal places.</summary>
        private static void Compute(PXGraph graph, BqlRow tuple, object target, PropertyInfo field, string changed)
        {
            Type formula = field.GetCustomAttribute<PXFormulaAttribute>()?.Formula;
            if (formula == null)
                return;
            var query = new BqlQuery(graph, null);
            Func<BqlRow, object> value = query.Operand(formula);
            if (changed != null && !query.Fields.Any(f => string.Equals(f.Name, changed, StringComparison.OrdinalIgnoreCase)))
                return;
            object result = value(tuple);
            int? precision = field.GetCustomAttribute<PXDecimalAttribute>()?.Precision;
            if (result is decimal number && precision != null)
                result = Math.Round(number, precision.Value, MidpointRounding.AwayFromZero);
            SetField(target, field.Name, result);
        }

        #endregion

        #region Rows

        public object Insert() => Insert(Activator.CreateInstance(ItemType));

        /// <summary>Defaults each null field (formula fields last), then adds the row unless one
        /// with the same keys is there; the row becomes Current.</summary>
        public object Insert(object row)
        {
            // Only FieldDefaulting handlers and formulas run while a row is inserted; the host
            // also raises RowInserting, FieldVerifying and RowInserted, which this stub never
            // raises.
            foreach (PropertyInfo field in Fields(ItemType).OrderBy(f => f.IsDefined(typeof(PXFormulaAttribute))))
            {
                if (field.GetValue(row) != null)
                    continue;
                Compute(Graph, new BqlRow(ItemType, row), row, field, null);
                if (field.GetValue(row) == null)
                    Default(row, field);
            }
            if (entries.Any(e => SameKeys(e.Row, row)))
                return null;
            entries.Add(new Entry { Row = row, Original = Copy(row), Status = PXEntryStatus.Inserted });
            Current = row;
            IsDirty = true;
            return row;
        }

        private void Default(object row, PropertyInfo field)
        {
            var args = new PXFieldDefaultingEventArgs(row);
            Graph.RaiseEvent(this, field.Name + "_FieldDefaulting", args);
            SetField(row, field.Name, args.NewValue ?? field.GetCustomAttribute<PXDefaultAttribute>()?.GetDefault(Graph));
        }

        private Entry Own(object row) => entries.FirstOrDefault(e => ReferenceEquals(e.Row, row));

        private Entry Find(object row) => Own(row) ?? entries.FirstOrDefault(e => SameKeys(e.Row, row));

        /// <summary>Takes the row's values into the cached row of the same keys (a store row joins
        /// the cache as Updated) and raises FieldUpdated for each field that changed.</summary>
        public object Update(object row)
        {
            // Only FieldUpdated handlers and formulas run on update here; the host also raises
            // RowUpdating and RowUpdated, which this stub never raises.
            Entry entry = Find(row);
            if (entry == null)
            {
                object stored = PXDatabase.Select(ItemType).FirstOrDefault(r => SameKeys(r, row));
                if (stored == null)
                    return Insert(row);
                entries.Add(entry = new Entry { Row = row, Original = stored });
            }
            if (!ReferenceEquals(entry.Row, row))
            {
                foreach (PropertyInfo field in Fields(ItemType))
                    field.SetValue(entry.Row, field.GetValue(row));
            }
            if (entry.Status == PXEntryStatus.Notchanged)
                entry.Status = PXEntryStatus.Updated;
            Current = entry.Row;
            IsDirty = true;
            var changed = Fields(ItemType).Select(f => (Field: f, Old: f.GetValue(entry.Original)))
                .Where(c => !Equals(c.Old, c.Field.GetValue(entry.Row))).ToList();
            foreach (var change in changed)
                Updated(entry.Row, change.Field, change.Old);
            if (entries.Contains(entry))
                entry.Original = Copy(entry.Row);
            return entry.Row;
        }

        /// <summary>
        /// Only FieldUpdated is raised here; the host's SetValueExt also raises FieldUpdating and
        /// FieldVerifying before it takes the value.
        /// </summary>
        public void SetValueExt<F>(object row, object value) where F : IBqlField
        {
            PropertyInfo field = Field(ItemType, typeof(F).Name);
            object old = field.GetValue(row);
            SetField(row, field.Name, value);
            Entry entry = Own(row);
            if (entry != null)
            {
                SetField(entry.Original, field.Name, value);
                if (entry.Status == PXEntryStatus.Notchanged)
                    entry.Status = PXEntryStatus.Updated;
            }
            if (!Equals(old, field.GetValue(row)))
                Updated(row, field, old);
        }

        private void Updated(object row, PropertyInfo field, object old)
        {
            Graph.RaiseEvent(this, field.Name + "_FieldUpdated", new PXFieldUpdatedEventArgs(row, old));
            foreach (PropertyInfo formula in Fields(ItemType))
                Compute(Graph, new BqlRow(ItemType, row), row, formula, field.Name);
        }

        public PXEntryStatus GetStatus(object row) => Own(row)?.Status ?? PXEntryStatus.Notchanged;

        public void Clear()
        {
            entries.Clear();
            errors.Clear();
            enabled.Clear();
            Current = null;
            IsDirty = false;
        }

        /// <summary>Writes the inserted and updated rows to the store.</summary>
        public void Persist()
        {
            // The host raises RowPersisting and RowPersisted around each saved row; this stub
            // raises neither.
            foreach (Entry entry in entries.Where(e => e.Status != PXEntryStatus.Notchanged))
            {
                PXDatabase.Save(Copy(entry.Row), entry.Status == PXEntryStatus.Inserted);
                entry.Status = PXEntryStatus.Notchanged;
                entry.Original = Copy(entry.Row);
            }
        }

        #endregion

        #region Host reads and field state

        /// <summary>Host side: the value shown for a field, after its FieldSelecting handlers.</summary>
        public object GetValueExt(object row, string fieldName)
        {
            var args = new PXFieldSelectingEventArgs(row, GetField(row, fieldName));
            Graph.RaiseEvent(this, Field(ItemType, fieldName).Name + "_FieldSelecting", args);
            return args.ReturnValue;
        }

        /// <summary>Host side: the row is shown.</summary>
        public void RaiseRowSelected(object row) => Graph.RaiseEvent(this, "RowSelected", new PXRowSelectedEventArgs(row));

        /// <summary>
        /// This stub only records or removes the message and ignores newValue. The host raises the
        /// field's ExceptionHandling event with the new value.
        /// </summary>
        public void RaiseExceptionHandling<F>(object row, object newValue, Exception exception) where F : IBqlField
        {
            string name = Field(ItemType, typeof(F).Name).Name;
            if (exception == null)
                errors.Remove((row, name));
            else
                errors[(row, name)] = exception.Message;
        }

        internal string GetError(object row, string name)
            => errors.TryGetValue((row, Field(ItemType, name).Name), out string message) ? message : null;

        internal void SetEnabled(object row, string name, bool isEnabled) => enabled[(row, Field(ItemType, name).Name)] = isEnabled;

        internal bool GetEnabled(object row, string name)
        {
            PropertyInfo field = Field(ItemType, name);
            return enabled.TryGetValue((row, field.Name), out bool state) ? state : field.GetCustomAttribute<PXUIFieldAttribute>()?.Enabled ?? true;
        }

        #endregion
    }

    public static class PXCache<TNode> where TNode : class, IBqlTable
    {
        /// <summary>The row's extension, its formulas computed when first taken.</summary>
        public static TExtension GetExtension<TExtension>(TNode row) where TExtension : PXCacheExtension<TNode>
            => (TExtension)PXCache.GetExtension(row, typeof(TExtension));
    }

    /// <summary>Unbound fields added to a host row type; PXCache keeps one per row.</summary>
    public abstract class PXCacheExtension<TNode> where TNode : class, IBqlTable
    {
    }

    #endregion
}
