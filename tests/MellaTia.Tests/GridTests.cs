/*
 * Checks the lines grid that follows the current tree node: the lines each kind of node gives, the
 * line extension's margins, and how ticks survive only while the node stays the same. It also
 * checks the availability text for a line's item and the item history panel opened from a line.
 */
using System.Linq;
using MellaTia;
using PX.Data;
using Xunit;

namespace MellaTia.Tests
{
    /// <summary>The lines grid, item availability and the item history panel.</summary>
    public class GridTests
    {
        /// <summary>
        /// Flattens a line so a whole row compares in one assertion.
        /// </summary>
        private static object[] Row(LineDetails line) => new object[] { line.LineType, line.OrderNbr, line.LineNbr, line.InventoryID, line.CuryLineAmt };

        #region Lines

        [Fact]
        public void OrderNodeLinesCarryTheMarginsOfTheLineExtension()
        {
            LineDetails[] lines = Host.Lines(Host.SalesView(1), "0", "OOSO001");
            Assert.Equal(new object[] { "SO", "SO001", 1, 40m, 26.6667m, "SO", "SO001", 2, -5m, -25m },
                lines.SelectMany(l => new object[] { l.LineType, l.OrderNbr, l.LineNbr, l.Margin, l.MarginPct }));
        }

        [Fact]
        public void EachNodeKindGivesItsOwnLines()
        {
            OrderTreeView graph = Host.SalesView(1);
            // Root "0" gathers every order line of the customer, while a shipment, receipt or
            // invoice node gives just its own line.
            Assert.Equal(new[] { "SO001/1", "SO001/2", "SO002/1", "SO003/1" }, Host.Lines(graph, null, "0").Select(l => l.OrderNbr + "/" + l.LineNbr));
            Assert.Equal(new object[] { "SH", "SH001", 1, 501, 150m }, Row(Host.Lines(graph, "OOSO001", "SSSH001").Single()));
            Assert.Equal(new object[] { "PO", "PR001", 1, 501, 50m }, Row(Host.Lines(graph, "OOSO002", "SSPR001").Single()));
            Assert.Equal(new object[] { "AR", "AR001", 1, 501, 100m }, Row(Host.Lines(graph, "0", "IIAR001").Single()));
        }

        [Fact]
        public void LinesAndTheirTicksStayOnlyWhileTheNodeIsTheSame()
        {
            OrderTreeView graph = Host.SalesView(1);
            // Updating the ticked line keeps the same object in the cache, so reselecting the same
            // node returns it still ticked.
            LineDetails line = Host.Lines(graph, "0", "OOSO001")[0];
            line.Selected = true;
            graph.PrevItems.Update(line);
            Assert.Same(line, graph.PrevItems.Select().Select(r => (LineDetails)r).First());
            Assert.True(line.Selected);

            // Moving to another node and back rebuilds the lines, so Selected reads null, not
            // false.
            Host.Lines(graph, "0", "OOSO002");
            Assert.Null(Host.Lines(graph, "0", "OOSO001")[0].Selected);
        }

        #endregion

        #region Availability

        /// <summary>
        /// GetValueExt runs the field's selecting logic, so the text is built as on screen.
        /// </summary>
        private static object Availability(OrderTreeView graph, int index)
            => graph.PrevItems.Cache.GetValueExt(Host.Lines(graph, "0", "OOSO001")[index], "ItemAvailability");

        [Fact]
        public void AvailabilitySumsTheWarehousesOfTheItemAndSubitem()
        {
            Assert.Equal("On Hand 12.00 EA, Available 10.00 EA, Available for Shipping 8.00 EA", Availability(Host.SalesView(1), 0));
        }

        [Fact]
        public void AvailabilityTakesEverySubitemWithoutTheFeatureAndIsBlankWithoutStock()
        {
            // The replacements turn the subitem feature off and cut quantity decimals to one.
            // Without the feature every subitem's stock counts, giving 112, 110 and 108.
            OrderTreeView graph = Host.SalesView(1, ("\"SubItem\": true", "\"SubItem\": false"), ("\"DecPlQty\": 2", "\"DecPlQty\": 1"));
            Assert.Equal("On Hand 112.0 EA, Available 110.0 EA, Available for Shipping 108.0 EA", Availability(graph, 0));
            // The second line's item has no stock, so the text is empty rather than zeros.
            Assert.Equal("", Availability(graph, 1));
        }

        #endregion

        #region Item history

        /// <summary>
        /// Presses the history action for a node's first line and checks that the panel header took
        /// the item and the customer. It then lists the panel rows as type and document.
        /// </summary>
        private static string[] History(OrderTreeView graph, string parent, string node)
        {
            graph.PrevItems.Current = Host.Lines(graph, parent, node)[0];
            graph.viewInvItemHistory.Press();
            Assert.Equal(new int?[] { 501, 1 }, new[] { graph.SmartPanelHeader.Current.InventoryID, graph.SmartPanelHeader.Current.CustomerID });
            return graph.SmartPanelGrid.Select().Select(r => ((LineDetailsSmartPanel)r).LineType + " " + ((LineDetailsSmartPanel)r).OrderNbr).ToArray();
        }

        [Fact]
        public void ItemHistoryOfAnOrderLineListsTheItemsOrdersOnceEach()
        {
            Assert.Equal(new[] { "SO SO001", "SO SO002" }, History(Host.SalesView(1), "0", "OOSO001"));
        }

        [Fact]
        public void ItemHistoryOfAnInvoiceLineListsTheItemsArDocuments()
        {
            // From an AR line the panel lists AR documents instead of orders.
            Assert.Equal(new[] { "AR INV001", "AR AR001" }, History(Host.SalesView(1), "0", "IIAR001"));
        }

        #endregion
    }
}
