/*
 * Drives a fresh sales view from Host.SalesView, which reloads the store each time, and checks the
 * customer filter. It covers the filter's year-long date defaults, which fields a customer change
 * clears, and how Cancel and the show-all flag reset it. It also checks what each selector lookup
 * lists as the customer or order changes, and the customer summary row.
 */
using System;
using System.Linq;
using MellaTia;
using PX.Data;
using PX.Objects.AR;
using PX.Objects.CR;
using PX.Objects.IN;
using PX.Objects.SO;
using Xunit;

namespace MellaTia.Tests
{
    /// <summary>The filter's defaults and resets, its lookups and the customer summary.</summary>
    public class FilterTests
    {
        #region Filter

        [Fact]
        public void NewFilterIsDefaultedAndSettingTheCustomerResetsTheOtherFields()
        {
            // A null customer leaves the filter on its defaults, with the dates computed from
            // DateTime.Now so the test holds in any year.
            OrderTreeView graph = Host.SalesView(null);
            CustomerFilter filter = graph.CustFilter.Current;
            Assert.False(filter.ShowAllCustomers);
            Assert.Equal(new DateTime(DateTime.Now.Year, 1, 1), filter.StartDate);
            Assert.Equal(new DateTime(DateTime.Now.Year, 12, 31), filter.EndDate);

            filter.OrderNbr = "SO001";
            filter.ContactID = 10;
            filter.ShipmentNbr = "SH001";
            filter.InventoryID = 501;
            filter.InvoiceNbr = "AR001";
            filter.ShowAllCustomers = true;
            // Update raises the field events. The expected row shows the customer's class RETAIL
            // filled in and the order, contact, shipment, item, invoice and show-all values set
            // just before it all cleared.
            filter.CustomerID = 1;
            graph.CustFilter.Update(filter);

            Assert.Equal(new object[] { 1, "RETAIL", null, null, null, null, null, false },
                new object[] { filter.CustomerID, filter.CustomerClassID, filter.OrderNbr, filter.ContactID, filter.ShipmentNbr, filter.InventoryID, filter.InvoiceNbr, filter.ShowAllCustomers });
        }

        [Fact]
        public void ClearingTheCustomerClearsTheScreenAndCancelResetsTheFilter()
        {
            // Customer 1 has lines under root "0", so the empty checks below follow from clearing
            // the customer.
            OrderTreeView graph = Host.SalesView(1);
            Assert.NotEmpty(Host.Lines(graph, null, "0"));

            // SetValueExt raises the field events, unlike a plain assignment. A cleared customer
            // is expected to drop the grid's inserted lines and the current tree node.
            graph.CustFilter.Cache.SetValueExt<CustomerFilter.customerID>(graph.CustFilter.Current, null);
            Assert.Empty(graph.PrevItems.Cache.Inserted.Cast<object>());
            Assert.Null(graph.TreeViewDataSource.Current);

            graph.CustFilter.Cache.SetValueExt<CustomerFilter.customerID>(graph.CustFilter.Current, 1);
            // InvoiceNbr is assigned without events, yet Cancel must reset it along with the
            // customer.
            graph.CustFilter.Current.InvoiceNbr = "AR001";
            graph.Cancel.Press();
            Assert.Null(graph.CustFilter.Current.CustomerID);
            Assert.Null(graph.CustFilter.Current.InvoiceNbr);
        }

        [Fact]
        public void ShowAllClearsTheCustomerAndWithoutEitherTreeAndLinesAreEmpty()
        {
            OrderTreeView graph = Host.SalesView(1);
            // Show-all clears the customer and gives one root, "0", whose children include
            // customer 2's order SO004.
            graph.CustFilter.Cache.SetValueExt<CustomerFilter.showAllCustomers>(graph.CustFilter.Current, true);
            Assert.Null(graph.CustFilter.Current.CustomerID);
            Assert.Equal(new[] { "0: All customers Orders" }, Host.Nodes(graph, null));
            Assert.Contains("OOSO004: Ord: SO004 - Open", Host.Nodes(graph, "0"));

            // With neither a customer nor show-all there is no root, and forcing node "0" still
            // gives no lines.
            graph.CustFilter.Cache.SetValueExt<CustomerFilter.showAllCustomers>(graph.CustFilter.Current, false);
            Assert.Empty(Host.Nodes(graph, null));
            graph.TreeViewDataSource.Current = new TreeViewItem { ItemCD = "0" };
            Assert.Empty(graph.PrevItems.Select());
        }

        #endregion

        #region Lookups

        /// <summary>
        /// The contact selector's rows for the current filter values, as IDs in the order returned.
        /// </summary>
        private static int?[] Contacts(OrderTreeView graph)
            => PXSelectorAttribute.SelectAll<CustomerFilter.contactID>(graph.CustFilter.Cache, graph.CustFilter.Current).Select(c => ((Contact)c).ContactID).ToArray();

        /// <summary>
        /// The same lookup for any selector field F, where key turns each row into the string
        /// compared.
        /// </summary>
        private static string[] Lookup<F>(OrderTreeView graph, Func<object, string> key) where F : IBqlField
            => PXSelectorAttribute.SelectAll<F>(graph.CustFilter.Cache, graph.CustFilter.Current).Select(key).ToArray();

        [Fact]
        public void ContactLookupListsActiveNonAccountContactsOfTheCustomerOrOfAll()
        {
            // 11 is the account's own, 12 inactive, 14 has no type (a comparison with null is false).
            OrderTreeView graph = Host.SalesView(1);
            Assert.Equal(new int?[] { 10 }, Contacts(graph));

            graph.CustFilter.Cache.SetValueExt<CustomerFilter.customerID>(graph.CustFilter.Current, null);
            Assert.Equal(new int?[] { 10, 13 }, Contacts(graph));
        }

        [Fact]
        public void OrderShipmentInvoiceAndItemClassLookupsFollowCustomerAndOrder()
        {
            OrderTreeView graph = Host.SalesView(1);
            Func<object, string> order = r => ((SOOrder)r).OrderNbr, shipment = r => ((SOOrderShipment)r).ShipmentNbr;
            Assert.Equal(new[] { "SO001", "SO002", "SO003" }, Lookup<CustomerFilter.orderNbr>(graph, order));
            Assert.Equal(new[] { "SH001" }, Lookup<CustomerFilter.shipmentNbr>(graph, shipment));

            // OrderNbr set without events narrows the shipment lookup to SO002, which has none.
            // The invoice lookup still lists all four of customer 1's AR documents.
            graph.CustFilter.Current.OrderNbr = "SO002";
            Assert.Empty(Lookup<CustomerFilter.shipmentNbr>(graph, shipment));
            Assert.Equal(new[] { "INV001", "INV003", "AR001", "AR002" }, Lookup<CustomerFilter.invoiceNbr>(graph, r => ((ARInvoice)r).RefNbr));

            // Customer 2 has only order SO004 and no AR documents.
            graph.CustFilter.Cache.SetValueExt<CustomerFilter.customerID>(graph.CustFilter.Current, 2);
            Assert.Equal(new[] { "SO004" }, Lookup<CustomerFilter.orderNbr>(graph, order));
            Assert.Empty(Lookup<CustomerFilter.invoiceNbr>(graph, r => ((ARInvoice)r).RefNbr));

            // With no customer the lookups span the whole store: four orders, shipment SH001 and
            // item classes HW and SW.
            graph.CustFilter.Cache.SetValueExt<CustomerFilter.customerID>(graph.CustFilter.Current, null);
            Assert.Equal(4, Lookup<CustomerFilter.orderNbr>(graph, order).Length);
            Assert.Equal(new[] { "SH001" }, Lookup<CustomerFilter.shipmentNbr>(graph, shipment));
            Assert.Equal(new[] { "HW", "SW" }, Lookup<CustomerFilter.itemClassID>(graph, r => ((INItemClass)r).ItemClassCD));
        }

        #endregion

        #region Customer summary

        [Fact]
        public void SummaryGivesBalanceLastDatesAndSalesFromHistory()
        {
            int year = DateTime.Now.Year;
            // The dates use the current year because Host replaces the data file's {Y} with it on
            // load.
            CustomerInfo info = Host.SalesView(1).CustInfoQuery.Select();
            Assert.Equal(new object[] { 350m, new DateTime(year, 4, 1), new DateTime(year, 6, 1), new DateTime(year, 7, 1), 190m, 500m },
                new object[] { info.Balance, info.LastOrdDate, info.LastInvDate, info.LastPmtDate, info.YTDSales, info.LastYRSales });
        }

        [Fact]
        public void SummaryWithoutCustomerIsOneEmptyRow()
        {
            // Assert.Single checks there is exactly one row and returns it, with every figure
            // null.
            CustomerInfo info = Assert.Single(Host.SalesView(null).CustInfoQuery.Select());
            Assert.True(info.Balance == null && info.LastOrdDate == null && info.YTDSales == null && info.LastYRSales == null);
        }

        #endregion
    }
}
