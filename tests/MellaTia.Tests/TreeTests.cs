/*
 * Checks the tree built for a customer: a root "0", orders and AR documents under it, shipments
 * and receipts under their orders, and invoices under shipments or orders. It also checks how the
 * distribution feature, the filter's item class and dates, and unlisted statuses change the tree.
 * Each node code puts a two-letter kind before the document number.
 */
using System;
using MellaTia;
using Xunit;

namespace MellaTia.Tests
{
    public class TreeTests
    {
        [Fact]
        public void TreeListsOrdersTheirShipmentsReceiptsAndInvoicesThenArDocuments()
        {
            OrderTreeView graph = Host.SalesView(1);

            Assert.Equal(new[] { "0: Acme Corp Orders" }, Host.Nodes(graph, null));
            // Orders come before AR documents, and each AR text shows its document type, INV or
            // DM.
            Assert.Equal(new[]
            {
                "OOSO001: Ord: SO001 - Open", "OOSO002: Ord: SO002 - Hold", "OOSO003: Ord: SO003 - Completed",
                "IIAR001: INV AR001 - Open", "IIAR002: DM AR002 - Hold"
            }, Host.Nodes(graph, "0"));
            Assert.Equal(new[] { "SSSH001: Ship: SH001 - Completed" }, Host.Nodes(graph, "OOSO001"));
            // Receipt PR001 takes the same SS kind as a shipment, and SO003's invoice hangs
            // directly under the order.
            Assert.Equal(new[] { "SSPR001: Ship: PR001 - Released" }, Host.Nodes(graph, "OOSO002"));
            Assert.Equal(new[] { "IIINV003: INV INV003 - Open" }, Host.Nodes(graph, "OOSO003"));
            Assert.Equal(new[] { "IIINV001: INV INV001 - Closed" }, Host.Nodes(graph, "SSSH001"));
        }

        [Fact]
        public void WithoutTheDistributionFeatureTheRootListsArDocumentsOnly()
        {
            // Switching off the distribution flag in the data file removes the order nodes and
            // leaves the AR documents.
            OrderTreeView graph = Host.SalesView(1, ("\"DistributionModule\": true", "\"DistributionModule\": false"));
            Assert.Equal(new[] { "IIAR001: INV AR001 - Open", "IIAR002: DM AR002 - Hold" }, Host.Nodes(graph, "0"));
        }

        [Fact]
        public void FilterNarrowsTheRootByItemClassAndDates()
        {
            OrderTreeView graph = Host.SalesView(1);
            // Filter fields set without events still narrow the next tree read.
            graph.CustFilter.Current.ItemClassID = 200;
            Assert.Equal(new[] { "OOSO001: Ord: SO001 - Open", "OOSO003: Ord: SO003 - Completed", "IIAR002: DM AR002 - Hold" }, Host.Nodes(graph, "0"));

            graph.CustFilter.Current.ItemClassID = null;
            // An end date of 31 March drops SO003 and both AR documents.
            graph.CustFilter.Current.EndDate = new DateTime(DateTime.Now.Year, 3, 31);
            Assert.Equal(new[] { "OOSO001: Ord: SO001 - Open", "OOSO002: Ord: SO002 - Hold" }, Host.Nodes(graph, "0"));
        }

        [Fact]
        public void StatusesOutsideTheListsAndCreditMemosGetTheirTexts()
        {
            // Each replacement gives one record the unlisted status X, and the last also turns the
            // debit memo into a credit memo.
            OrderTreeView graph = Host.SalesView(1,
                ("\"Status\": \"C\", \"CustomerLocationID\": 7, \"ProjectID\": 0", "\"Status\": \"X\", \"CustomerLocationID\": 7"),
                ("\"ShipmentType\": \"I\", \"Status\": \"C\"", "\"ShipmentType\": \"I\", \"Status\": \"X\""),
                ("\"ReceiptNbr\": \"PR001\", \"Status\": \"R\"", "\"ReceiptNbr\": \"PR001\", \"Status\": \"X\""),
                ("\"Status\": \"H\", \"PrintDocType\": \"DRM\"", "\"Status\": \"X\", \"PrintDocType\": \"CRM\""));

            // X reads as Invoiced for an order or AR document and as Partially Invoiced for a
            // shipment, while the receipt's status text is empty.
            Assert.Contains("OOSO003: Ord: SO003 - Invoiced", Host.Nodes(graph, "0"));
            Assert.Contains("IIAR002: CM AR002 - Invoiced", Host.Nodes(graph, "0"));
            Assert.Equal(new[] { "SSSH001: Ship: SH001 - Partially Invoiced" }, Host.Nodes(graph, "OOSO001"));
            Assert.Equal(new[] { "SSPR001: Ship: PR001 - " }, Host.Nodes(graph, "OOSO002"));
        }
    }
}
