// Stand-in of the host framework (PX.Data), written for this project: the attributes that src/ puts
// on its rows, fields and actions. The stand-in reads keys, defaults, formulas, decimal precision,
// selectors, restrictors and the UI name and enabled state from them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using PX.Data.BQL;

namespace PX.Data
{
    #region Enumerations

    public enum PXUIVisibility { Undefined, Visible, SelectorVisible }

    public enum PXCacheRights { Denied, Select, Update, Insert, Delete }

    public enum PXSpecialButtonType { Default, Cancel }

    public enum PXPersistingCheck { Null, Nothing }

    /// <summary>
    /// Only three levels in this stub; the PX.Data enum also has row-level ones such as RowWarning
    /// and RowError.
    /// </summary>
    public enum PXErrorLevel { Undefined, Warning, Error }

    /// <summary>
    /// No Deleted status in this stub, unlike PX.Data, where a deleted row's cache status is
    /// Deleted.
    /// </summary>
    public enum PXEntryStatus { Notchanged, Updated, Inserted }

    public enum WebDialogResult { None, OK, Cancel }

    #endregion

    #region Row and member attributes

    [AttributeUsage(AttributeTargets.Class)]
    public class PXCacheNameAttribute : Attribute
    {
        public PXCacheNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PXVirtualAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class PXVirtualDACAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class PXFilterableAttribute : Attribute { }

    public class PXUIFieldAttribute : Attribute
    {
        public string DisplayName { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public PXUIVisibility Visibility { get; set; }
        public PXCacheRights MapEnableRights { get; set; }
        public PXCacheRights MapViewRights { get; set; }

        public static void SetEnabled<F>(PXCache cache, object row, bool isEnabled) where F : IBqlField
            => cache.SetEnabled(row, typeof(F).Name, isEnabled);

        /// <summary>Host side: the enabled state shown for the field of the row.</summary>
        public static bool GetEnabled<F>(PXCache cache, object row) where F : IBqlField
            => cache.GetEnabled(row, typeof(F).Name);

        /// <summary>Host side: the error text shown on the field of the row, null when there is none.</summary>
        public static string GetError<F>(PXCache cache, object row) where F : IBqlField
            => cache.GetError(row, typeof(F).Name);
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class PXButtonAttribute : Attribute
    {
        public bool CommitChanges { get; set; }
        public PXSpecialButtonType OnClosingPopup { get; set; }
    }

    #endregion

    #region Field types

    /// <summary>The stand-in's base of the field type attributes: it marks a key field.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public abstract class PXFieldAttribute : Attribute
    {
        public bool IsKey { get; set; }
    }

    public class PXBoolAttribute : PXFieldAttribute { }

    public class PXDBBoolAttribute : PXBoolAttribute { }

    public class PXIntAttribute : PXFieldAttribute { }

    public class PXDBIntAttribute : PXIntAttribute { }

    public class PXDateAttribute : PXFieldAttribute { }

    public class PXStringAttribute : PXFieldAttribute
    {
        public PXStringAttribute() { }

        public PXStringAttribute(int length)
        {
            Length = length;
        }

        public int Length { get; }
        public bool IsUnicode { get; set; }
        public bool IsFixed { get; set; }
        public string InputMask { get; set; }
    }

    public class PXDecimalAttribute : PXFieldAttribute
    {
        public PXDecimalAttribute() { }

        public PXDecimalAttribute(int precision)
        {
            Precision = precision;
        }

        /// <summary>Places a formula's result is rounded to; null leaves it as computed.</summary>
        public int? Precision { get; }
    }

    public class PXDBDecimalAttribute : PXDecimalAttribute
    {
        public PXDBDecimalAttribute() { }

        public PXDBDecimalAttribute(int precision) : base(precision) { }
    }

    /// <summary>The stand-in's base of the host's own int field attributes (customer, item, branch).</summary>
    public abstract class PXEntityAttribute : PXIntAttribute
    {
        public string DisplayName { get; set; }
        public bool Enabled { get; set; } = true;
        public PXUIVisibility Visibility { get; set; }
        public Type DescriptionField { get; set; }
        public bool Filterable { get; set; }
        public int TabOrder { get; set; }
    }

    #endregion

    #region Defaults and formulas

    public class PXDefaultAttribute : Attribute
    {
        private readonly object constant;
        private readonly Type sourceField;
        private readonly TypeCode typeCode;
        private readonly string text;

        /// <summary>No value: the field is required and gets no default.</summary>
        public PXDefaultAttribute() { }

        public PXDefaultAttribute(object constant)
        {
            this.constant = constant;
        }

        /// <summary>That field of the Current row of its cache.</summary>
        public PXDefaultAttribute(Type sourceField)
        {
            this.sourceField = sourceField;
        }

        public PXDefaultAttribute(TypeCode typeCode, string text)
        {
            this.typeCode = typeCode;
            this.text = text;
        }

        public PXPersistingCheck PersistingCheck { get; set; }

        /// <summary>
        /// Only a field type is taken as a source here; PX.Data's PXDefault also accepts a BQL
        /// search such as Search&lt;&gt; as its source, which this stub does not evaluate.
        /// </summary>
        public object GetDefault(PXGraph graph)
        {
            if (sourceField != null)
            {
                object current = graph?.Caches[sourceField.DeclaringType].Current;
                return current == null ? null : PXCache.GetField(current, sourceField.Name);
            }
            return text != null ? Convert.ChangeType(text, typeCode, CultureInfo.InvariantCulture) : constant;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PXFormulaAttribute : Attribute
    {
        public PXFormulaAttribute(Type formula)
        {
            Formula = formula;
        }

        public Type Formula { get; }
    }

    #endregion

    #region Lookups

    /// <summary>
    /// SubstituteKey, DescriptionField, CacheGlobal and DirtyRead are only stored in this stub; in
    /// PX.Data they change the shown key, the description and the caching of the lookup.
    /// </summary>
    public class PXSelectorAttribute : Attribute
    {
        public PXSelectorAttribute(Type search, params Type[] fieldList)
        {
            Search = search;
            FieldList = fieldList;
        }

        public Type Search { get; }
        public Type[] FieldList { get; }
        public Type DescriptionField { get; set; }
        public Type SubstituteKey { get; set; }
        public bool CacheGlobal { get; set; }
        public bool Filterable { get; set; }
        public bool DirtyRead { get; set; }

        /// <summary>Host side: the rows that a field's lookup lists for the row: its selector's search
        /// with the field's restrictors, Current read from the graph and the row.</summary>
        public static List<object> SelectAll<F>(PXCache cache, object row) where F : IBqlField
        {
            PropertyInfo field = PXCache.Field(typeof(F).DeclaringType, typeof(F).Name);
            Type search = field.GetCustomAttribute<PXSelectorAttribute>().Search;
            BqlSearch lookup = typeof(BqlSearch).IsAssignableFrom(search) ? BqlQuery.Create<BqlSearch>(search) : null;
            IEnumerable<Type> where = new[] { lookup?.Where }.Where(w => w != null)
                .Concat(field.GetCustomAttributes<PXRestrictorAttribute>().Select(r => r.Where));
            return new BqlQuery(cache.Graph, null, row).Select((lookup?.Field ?? search).DeclaringType, lookup?.Join, where)
                .Select(r => r.Slots[0].Row).ToList();
        }
    }

    public class PXDimensionSelectorAttribute : PXSelectorAttribute
    {
        public PXDimensionSelectorAttribute(string dimension, Type search, Type substituteKey) : base(search)
        {
            Dimension = dimension;
            SubstituteKey = substituteKey;
        }

        public string Dimension { get; }
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class PXRestrictorAttribute : Attribute
    {
        /// <summary>
        /// The message and its parameters are only stored here, and SelectAll uses just the Where,
        /// while PX.Data shows this message as the field's error when a chosen value fails the
        /// restriction.
        /// </summary>
        public PXRestrictorAttribute(Type where, string message, params Type[] parameters)
        {
            Where = where;
            Message = message;
            Parameters = parameters;
        }

        public Type Where { get; }
        public string Message { get; }
        public Type[] Parameters { get; }
    }

    #endregion
}
