/*
 * Tests the actions of the OrderTreeView sales view, each test building a view through Host and
 * pressing one action. An action that opens a screen is expected to throw
 * PXRedirectRequiredException in new-window mode, and Opened catches it and returns the target
 * graph so that its current record can be checked. Refusals are checked by the exact message of a
 * PXException, and the "does nothing" cases press the action and require that it returns normally.
 * Before the press, Tick marks grid lines and Source picks a tree node. Customer 1, items 501 and
 * 502 and orders SO001 to SO004 come from the store that the Host helpers fill.
 */
using System.Linq;
using MellaTia;
using PX.Data;
using PX.Objects.AR;
using PX.Objects.IN;
using PX.Objects.PO;
using PX.Objects.SO;
using Xunit;

namespace MellaTia.Tests
{
    /// <summary>The actions of the sales view.</summary>
    public class ActionTests
    {
        /// <summary>
        /// Presses the action and passes only if it throws PXRedirectRequiredException in NewWindow
        /// mode, carrying a graph of exactly type T, which is returned. If the press returns
        /// normally or throws anything else, the test fails.
        /// </summary>
        private static T Opened<T>(PXAction action) where T : PXGraph
        {
            var redirect = Assert.Throws<PXRedirectRequiredException>(() => action.Press());
            Assert.Equal(PXBaseRedirectException.WindowMode.NewWindow, redirect.Mode);
            return Assert.IsType<T>(redirect.Graph);
        }

        /// <summary>
        /// Setting Selected changes only the local object, so each line is also passed to
        /// PrevItems.Update, which stores the tick through the view.
        /// </summary>
        private static void Tick(OrderTreeView graph, params LineDetails[] lines)
        {
            foreach (LineDetails line in lines)
            {
                line.Selected = true;
                graph.PrevItems.Update(line);
            }
        }

        /// <summary>
        /// Flattens the inserted order lines, in insertion order, into groups of four values:
        /// OrderNbr, LineNbr, InventoryID and CustomerID. One Equal then checks every line, and two
        /// lines give eight values.
        /// </summary>
        private static object[] Lines(SOOrderEntry entry)
            => entry.Transactions.Cache.Inserted.Cast<SOLine>().SelectMany(l => new object[] { l.OrderNbr, l.LineNbr, l.InventoryID, l.CustomerID }).ToArray();

        #region Inventory summary

        [Fact]
        public void InventorySummaryOpensOnTheLinesItemAndNeedsALineWithAnItem()
        {
            OrderTreeView graph = Host.SalesView(1);
            graph.PrevItems.Current = Host.Lines(graph, "0", "OOSO001")[1];
            Assert.Equal(502, Opened<InventorySummaryEnq>(graph.viewInvSummary).Filter.Current.InventoryID);

            graph.PrevItems.Current = new LineDetails();
            // A line without an item must give no redirect: the press has to return normally,
            // since any exception fails the test.
            graph.viewInvSummary.Press();
        }

        #endregion

        #region Quick SO creation

        [Fact]
        public void QuickOrderMakesAnUnsavedOrderForTheCustomerWithEachTickedItemOnce()
        {
            // SO003's line has no item: ticked, it adds nothing.
            OrderTreeView graph = Host.SalesView(1, ("\"InventoryID\": 502, \"SiteID\": 1", "\"SiteID\": 1"));
            LineDetails[] lines = Host.Lines(graph, null, "0");
            Tick(graph, lines);

            SOOrderEntry entry = Opened<SOOrderEntry>(graph.newOrder);
            Assert.Equal(PXEntryStatus.Inserted, entry.Document.Cache.GetStatus(entry.Document.Current));
            Assert.Equal(new object[] { 1, "H" }, new object[] { entry.Document.Current.CustomerID, entry.Document.Current.Status });
            // The stub's SOOrderEntry numbers the lines: the first finds no earlier line, so it
            // gets 0 + 1 = 1, and the second gets 1 + 1 = 2. Each item appears once, and SO003's
            // line without an item adds none.
            Assert.Equal(new object[] { "<NEW>", 1, 501, 1, "<NEW>", 2, 502, 1 }, Lines(entry));
            // The new order stays unsaved, so the store holds no order under the placeholder
            // number <NEW>.
            Assert.Empty(PXSelect<SOOrder, Where<SOOrder.orderNbr, Equal<Required<SOOrder.orderNbr>>>>.Select(graph, "<NEW>"));
        }

        [Fact]
        public void QuickOrderFromAnOpenOrderAddsAndSavesTheLinesThere()
        {
            Host.Load();
            OrderTreeView graph = Host.FromOrder("SO001");
            Tick(graph, Host.Lines(graph, null, "0")[1]);
            graph.newOrder.Press();

            Assert.Equal(new object[] { 1, 501, 2, 502, 3, 502 }, PXSelect<SOLine, Where<SOLine.orderNbr, Equal<Required<SOLine.orderNbr>>>>
                .Select(graph, "SO001").Select(r => (SOLine)r).SelectMany(l => new object[] { l.LineNbr, l.InventoryID }));
        }

        [Fact]
        public void QuickOrderRefusesAClosedOrderAndAMissingCustomerAndDoesNothingWithoutTicks()
        {
            Host.Load();
            OrderTreeView graph = Host.FromOrder("SO003");
            Tick(graph, Host.Lines(graph, null, "0")[0]);
            Assert.Equal("Records can only be inserted in open Sales Orders", Assert.Throws<PXException>(() => graph.newOrder.Press()).Message);

            // A sales view built with no customer is refused with a message of its own.
            Assert.Equal("A Customer ID must be indicated", Assert.Throws<PXException>(() => Host.SalesView(null).newOrder.Press()).Message);

            graph = Host.SalesView(1);
            Host.Lines(graph, null, "0");
            // With nothing ticked, the press must return normally, neither throwing nor
            // redirecting.
            graph.newOrder.Press();
        }

        #endregion

        #region View source

        private static T Source<T>(OrderTreeView graph, string parent, string node) where T : PXGraph
        {
            // Single fails the test unless exactly one child of parent has this ItemCD. Making
            // that node Current tells OpenDoc which node to open.
            graph.TreeViewDataSource.Current = graph.TreeViewDataSource.Select(parent).Select(r => (TreeViewItem)r).Single(n => n.ItemCD == node);
            return Opened<T>(graph.OpenDoc);
        }

        [Fact]
        public void ViewSourceOpensTheOrderShipmentOrReceiptOfTheNode()
        {
            OrderTreeView graph = Host.SalesView(1);
            // Each ItemCD here is a two-letter prefix followed by the document number: OOSO001
            // opens order SO001, SSSH001 opens shipment SH001 and SSPR001 opens receipt PR001.
            Assert.Equal("SO001", Source<SOOrderEntry>(graph, "0", "OOSO001").Document.Current.OrderNbr);
            Assert.Equal("SH001", Source<SOShipmentEntry>(graph, "OOSO001", "SSSH001").Document.Current.ShipmentNbr);
            Assert.Equal("PR001", Source<POReceiptEntry>(graph, "OOSO002", "SSPR001").Document.Current.ReceiptNbr);
        }

        [Fact]
        public void ViewSourceOpensAnInvoiceOnTheArScreenElseOnTheSoScreen()
        {
            OrderTreeView graph = Host.SalesView(1);
            // AR002, a child of the root, opens on the AR invoice screen. INV003, under order
            // SO003, opens on the SO invoice screen, and the stub views of these two screens
            // filter invoices by OrigModule AR and SO.
            Assert.Equal("AR002", Source<ARInvoiceEntry>(graph, "0", "IIAR002").Document.Current.RefNbr);
            Assert.Equal("INV003", Source<SOInvoiceEntry>(graph, "OOSO003", "IIINV003").Document.Current.RefNbr);
        }

        #endregion

        #region Duplicate order

        [Fact]
        public void DuplicateOrderCopiesTheOrderNodesLinesIntoANewOrder()
        {
            OrderTreeView graph = Host.SalesView(1);
            graph.TreeViewDataSource.Current = graph.TreeViewDataSource.Select("0").Select(r => (TreeViewItem)r).First();
            SOOrderEntry entry = Opened<SOOrderEntry>(graph.CopyOrder);

            Assert.Equal(PXEntryStatus.Inserted, entry.Document.Cache.GetStatus(entry.Document.Current));
            // Each copied line gives five values: item, site, quantity, unit and branch. The new
            // order holds item 501 with quantity 3 and item 502 with quantity 1, both at site 1,
            // in EA and in branch 1.
            Assert.Equal(new object[] { 501, 1, 3m, "EA", 1, 502, 2, 1m, "EA", 1 }, entry.Transactions.Cache.Inserted.Cast<SOLine>()
                .SelectMany(l => new object[] { l.InventoryID, l.SiteID, l.OrderQty, l.UOM, l.BranchID }));
        }

        [Fact]
        public void DuplicateOrderDoesNothingOnOtherNodes()
        {
            OrderTreeView graph = Host.SalesView(1);
            graph.TreeViewDataSource.Current = graph.TreeViewDataSource.Select("OOSO001").Select(r => (TreeViewItem)r).Single();
            // The only child of OOSO001 is not an order node, so the press must return normally
            // without a redirect.
            graph.CopyOrder.Press();
        }

        #endregion

        #region View customer

        [Fact]
        public void ViewCustomerOpensTheCustomerOfTheGridLine()
        {
            OrderTreeView graph = Host.SalesView(null);
            // Unlike a plain assignment, SetValueExt raises the field's events. With no customer
            // given, showing all customers lets the grid include SO004's line, which belongs to
            // customer 2.
            graph.CustFilter.Cache.SetValueExt<CustomerFilter.showAllCustomers>(graph.CustFilter.Current, true);
            graph.PrevItems.Current = Host.Lines(graph, null, "0").Single(l => l.OrderNbr == "SO004");
            Assert.Equal(2, Opened<CustomerMaint>(graph.ViewCustomer).BAccount.Current.BAccountID);
        }

        #endregion
    }
}
