// Test helpers: load the tests' data file (its {Y} and {Y-1} are this year and last year) and play
// the host around the sales view.
using System;
using System.IO;
using System.Linq;
using MellaTia;
using PX.Data;
using PX.Objects.SO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MellaTia.Tests
{
    public static class Host
    {
        /// <summary>Loads data.json into the store, each change (text, replacement) made first.</summary>
        public static void Load(params (string From, string To)[] changes)
        {
            int year = DateTime.Now.Year;
            string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))
                .Replace("{Y}", year.ToString()).Replace("{Y-1}", (year - 1).ToString());
            foreach (var change in changes)
                text = text.Replace(change.From, change.To);
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            PXDatabase.Load(path);
        }

        /// <summary>A sales view on the loaded store, its filter's customer set as the host sets it.</summary>
        public static OrderTreeView SalesView(int? customerID, params (string From, string To)[] changes)
        {
            Load(changes);
            OrderTreeView graph = PXGraph.CreateInstance<OrderTreeView>();
            graph.CustFilter.Cache.SetValueExt<CustomerFilter.customerID>(graph.CustFilter.Current, customerID);
            return graph;
        }

        /// <summary>The sales view that the sales orders screen opens on an order of the loaded store.</summary>
        public static OrderTreeView FromOrder(string orderNbr)
        {
            SOOrderEntry screen = PXGraph.CreateInstance<SOOrderEntry>();
            screen.Document.Current = screen.Document.Search<SOOrder.orderNbr>(orderNbr, "SO");
            return (OrderTreeView)Assert.Throws<PXRedirectRequiredException>(() => screen.inquiry.MenuActions.Single().Press()).Graph;
        }

        /// <summary>The tree's children of a node, as "ItemCD: Description".</summary>
        public static string[] Nodes(OrderTreeView graph, string parent)
            => graph.TreeViewDataSource.Select(parent).Select(r => ((TreeViewItem)r).ItemCD + ": " + ((TreeViewItem)r).Description).ToArray();

        /// <summary>Makes the node current and returns the lines grid.</summary>
        public static LineDetails[] Lines(OrderTreeView graph, string parent, string itemCD)
        {
            graph.TreeViewDataSource.Current = graph.TreeViewDataSource.Select(parent).Select(r => (TreeViewItem)r).Single(n => n.ItemCD == itemCD);
            return graph.PrevItems.Select().Select(r => (LineDetails)r).ToArray();
        }
    }
}
