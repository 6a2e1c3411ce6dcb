// Stand-in of the host framework (PX.Data), written for this project: the store that selects read
// (rows loaded from a JSON file), the session's AccessInfo and the feature switches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace PX.Data
{
    public static class PXDatabase
    {
        private static Dictionary<Type, List<object>> tables = new Dictionary<Type, List<object>>();

        /// <summary>Replaces the store with a JSON file: { "SOOrder": [ { ... }, ... ], ... }, a key per
        /// row type's class name.</summary>
        public static void Load(string path)
        {
            Dictionary<string, Type> types = typeof(PXDatabase).Assembly.GetTypes()
                .Where(t => typeof(IBqlTable).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface)
                .ToDictionary(t => t.Name);
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            using JsonDocument document = JsonDocument.Parse(File.ReadAllText(path));
            tables = document.RootElement.EnumerateObject().ToDictionary(
                table => types[table.Name],
                table => table.Value.EnumerateArray().Select(row => row.Deserialize(types[table.Name], options)).ToList());
        }

        /// <summary>Copies of the rows of a table: of its type and of its subclasses.</summary>
        internal static List<object> Select(Type table)
            => tables.Where(t => table.IsAssignableFrom(t.Key)).SelectMany(t => t.Value).Select(PXCache.Copy).ToList();

        internal static void Save(object row, bool inserted)
        {
            if (!tables.TryGetValue(row.GetType(), out List<object> table))
                tables[row.GetType()] = table = new List<object>();
            int index = inserted ? -1 : table.FindIndex(r => PXCache.SameKeys(r, row));
            if (index < 0)
                table.Add(row);
            else
                table[index] = row;
        }
    }

    public static class PXAccess
    {
        public static bool FeatureInstalled<F>() where F : IBqlField => FeatureInstalled(typeof(F));

        /// <summary>The feature's switch in the FeaturesSet row; every feature is on without one.</summary>
        internal static bool FeatureInstalled(Type feature)
        {
            object features = PXDatabase.Select(feature.DeclaringType).FirstOrDefault();
            return features == null || PXCache.GetField(features, feature.Name) as bool? == true;
        }
    }

    /// <summary>The session: its business date (today without a row in the store) and branch.</summary>
    public class AccessInfo : IBqlTable
    {
        #region BusinessDate
        public virtual DateTime? BusinessDate { get; set; }
        public abstract class businessDate : IBqlField { }
        #endregion

        #region BranchID
        public virtual int? BranchID { get; set; }
        public abstract class branchID : IBqlField { }
        #endregion
    }
}
