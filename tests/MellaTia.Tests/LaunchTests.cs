/*
 * Checks the menu action each host screen gains: its caption, when it is enabled, and the sales
 * view it opens. It also checks the licence check run when the filter row is shown. Opening is
 * expected to throw PXRedirectRequiredException in popup mode, whose Graph is the new sales view.
 * The enabled-state tests raise RowSelected before each GetEnabled read.
 */
using MellaTia;
using PX.Data;
using PX.Objects.AR;
using PX.Objects.IN;
using PX.Objects.SO;
using Xunit;

namespace MellaTia.Tests
{
    /// <summary>The menu actions of the host screens and the licence check.</summary>
    public class LaunchTests
    {
        /// <summary>
        /// Presses the action, expects a popup redirect, and returns the sales view that the
        /// redirect carries.
        /// </summary>
        private static OrderTreeView Opened(PXAction action)
        {
            var redirect = Assert.Throws<PXRedirectRequiredException>(() => action.Press());
            Assert.Equal(PXBaseRedirectException.WindowMode.Popup, redirect.Mode);
            return (OrderTreeView)redirect.Graph;
        }

        #region Customers screen

        /// <summary>
        /// Makes the customer current and raises RowSelected for it before reading the first
        /// action's state.
        /// </summary>
        private static bool Enabled(CustomerMaint screen, Customer customer)
        {
            screen.BAccount.Current = customer;
            screen.BAccount.Cache.RaiseRowSelected(customer);
            return screen.inquiry.MenuActions[0].GetEnabled();
        }

        [Fact]
        public void CustomersScreenOpensTheSalesViewOnTheCustomer()
        {
            // Load only fills the store, because here the host screen builds the sales view.
            Host.Load();
            CustomerMaint screen = PXGraph.CreateInstance<CustomerMaint>();
            PXAction action = Assert.Single(screen.inquiry.MenuActions);
            Assert.Equal("360 Sales View", action.DisplayName);
            Assert.True(Enabled(screen, screen.BAccount.Search<Customer.bAccountID>(1)));
            Assert.Equal(1, Opened(action).CustFilter.Current.CustomerID);
        }

        [Fact]
        public void CustomersActionNeedsAnActiveSavedOrCodedCustomerAndOpensNothingWithoutOne()
        {
            Host.Load();
            CustomerMaint screen = PXGraph.CreateInstance<CustomerMaint>();
            // Customer 2 leaves the action off. A new active customer stays off until it gets an
            // AcctCD, which RowSelected inside Enabled then rereads.
            Assert.False(Enabled(screen, screen.BAccount.Search<Customer.bAccountID>(2)));
            Customer added = screen.BAccount.Insert(new Customer { Status = "A" });
            Assert.False(Enabled(screen, added));
            added.AcctCD = "C009";
            Assert.True(Enabled(screen, added));

            // With no current customer, pressing returns an empty result instead of redirecting.
            screen.BAccount.Current = null;
            Assert.Empty(screen.inquiry.MenuActions[0].Press());
        }

        #endregion

        #region Stock items screen

        [Fact]
        public void StockItemsScreenOpensTheSalesViewWithNoCustomer()
        {
            Host.Load();
            InventoryItemMaint screen = PXGraph.CreateInstance<InventoryItemMaint>();
            PXAction action = Assert.Single(screen.inquiry.MenuActions);
            Assert.Equal("Customer Launch Pad", action.DisplayName);
            screen.Item.Current = screen.Item.Search<InventoryItem.inventoryID>(501);
            screen.Item.Cache.RaiseRowSelected(screen.Item.Current);
            Assert.True(action.GetEnabled());
            // Unlike the customers screen, this action opens the view with no customer in the
            // filter.
            Assert.Null(Opened(action).CustFilter.Current.CustomerID);
        }

        [Fact]
        public void StockItemsActionIsDisabledOnlyForANewItemWithoutCode()
        {
            Host.Load();
            InventoryItemMaint screen = PXGraph.CreateInstance<InventoryItemMaint>();
            // A newly inserted item is disabled only while InventoryCD is empty, and setting a
            // code enables it without saving.
            InventoryItem item = screen.Item.Insert(new InventoryItem());
            screen.Item.Cache.RaiseRowSelected(item);
            Assert.False(screen.inquiry.MenuActions[0].GetEnabled());
            item.InventoryCD = "NEWITEM";
            screen.Item.Cache.RaiseRowSelected(item);
            Assert.True(screen.inquiry.MenuActions[0].GetEnabled());
        }

        #endregion

        #region Sales orders screen

        [Fact]
        public void SalesOrderScreenOpensTheSalesViewOnTheOrder()
        {
            Host.Load();
            // The redirect carries the order's customer and number into the filter and its type
            // and number into TriggeredFromSO.
            OrderTreeView graph = Host.FromOrder("SO001");
            Assert.Equal(new object[] { 1, "SO001", "SO", "SO001" }, new object[]
            {
                graph.CustFilter.Current.CustomerID, graph.CustFilter.Current.OrderNbr, graph.TriggeredFromSO.Current.OrderType, graph.TriggeredFromSO.Current.OrderNbr
            });
        }

        [Fact]
        public void SalesOrderActionNeedsASavedOrderWithCustomerLocationAndProject()
        {
            Host.Load();
            SOOrderEntry screen = PXGraph.CreateInstance<SOOrderEntry>();
            PXAction action = Assert.Single(screen.inquiry.MenuActions);
            // Raises RowSelected for an order without making it current, then reads the action's
            // state.
            bool Enabled(SOOrder order)
            {
                screen.Document.Cache.RaiseRowSelected(order);
                return action.GetEnabled();
            }

            Assert.True(Enabled(screen.Document.Search<SOOrder.orderNbr>("SO001", "SO")));
            // SO002 is rejected although stored. An inserted, unsaved order is rejected even with
            // customer, location and project filled.
            Assert.False(Enabled(screen.Document.Search<SOOrder.orderNbr>("SO002", "SO")));
            Assert.False(Enabled(screen.Document.Insert(new SOOrder { CustomerID = 1, CustomerLocationID = 7, ProjectID = 0 })));
        }

        #endregion

        #region Licence

        [Fact]
        public void ShowingTheFilterRunsTheLicenceCheckWhichRefusesAndLeavesTheScreenEmpty()
        {
            OrderTreeView graph = Host.SalesView(1);
            CustomerFilter filter = graph.CustFilter.Current;
            // Raising RowSelected on the filter runs the licence check.
            graph.CustFilter.Cache.RaiseRowSelected(filter);

            // Without a licence the check clears the customer, puts this error on the field and
            // disables it.
            Assert.Null(filter.CustomerID);
            Assert.Equal("No valid Customer Launch Pad license key was found, please correct.",
                PXUIFieldAttribute.GetError<CustomerFilter.customerID>(graph.CustFilter.Cache, filter));
            Assert.False(PXUIFieldAttribute.GetEnabled<CustomerFilter.customerID>(graph.CustFilter.Cache, filter));

            // Even with the customer set again and a node, panel header and line forced current,
            // the tree, grid, panel and summary all return nothing.
            graph.CustFilter.Cache.SetValueExt<CustomerFilter.customerID>(graph.CustFilter.Current, 1);
            graph.CustFilter.Cache.RaiseRowSelected(graph.CustFilter.Current);
            graph.TreeViewDataSource.Current = new TreeViewItem { ItemCD = "0" };
            graph.SmartPanelHeader.Insert(new SmartpanelFilter { InventoryID = 501, CustomerID = 1 });
            graph.PrevItems.Current = new LineDetails { LineType = "SO", InventoryID = 501 };
            Assert.Empty(Host.Nodes(graph, null));
            Assert.Empty(graph.PrevItems.Select());
            Assert.Empty(graph.SmartPanelGrid.Select());
            Assert.Empty(graph.CustInfoQuery.Select());
        }

        #endregion
    }
}
