// The start: plays the host as a person would. It loads the store, opens the customers screen on a
// customer, presses the inquiry menu's "360 Sales View" and shows the sales view it opens.
using System;
using System.IO;
using System.Linq;
using MellaTia;
using PX.Data;
using PX.Objects.AR;

namespace Example
{
    public static class Program
    {
        /// <summary>Arguments: a data file (example/data.json by default) and a customer's AcctCD (C001).</summary>
        public static void Main(string[] args)
        {
            // With no first argument, the data file is data.json beside the built program, not in
            // the working directory.
            PXDatabase.Load(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "data.json"));
            string customerCD = args.Length > 1 ? args[1] : "C001";

            #region Customers screen
            CustomerMaint customers = PXGraph.CreateInstance<CustomerMaint>();
            Customer customer = customers.BAccount.Search<Customer.acctCD>(customerCD);
            customers.BAccount.Current = customer;
            // Raising RowSelected after setting Current runs the screen's row handlers as the host
            // does on display, so the menu's enabled states printed below are those for this
            // customer.
            customers.BAccount.Cache.RaiseRowSelected(customer);
            Console.WriteLine($"Customers screen: {customerCD} {customer?.AcctName ?? "(not found)"}, status {customer?.Status}");
            foreach (PXAction item in customers.inquiry.MenuActions)
                Console.WriteLine($"  Inquiry menu: \"{item.DisplayName}\" {(item.GetEnabled() ? "enabled" : "disabled")}");

            // First throws InvalidOperationException when no menu item has exactly this display
            // name.
            PXAction salesView = customers.inquiry.MenuActions.First(a => a.DisplayName == "360 Sales View");
            OrderTreeView graph;
            try
            {
                // Opening a screen is signalled by PXRedirectRequiredException; if Press returns
                // normally, nothing opened and the program stops.
                salesView.Press();
                Console.WriteLine("Pressed \"360 Sales View\": nothing opens.");
                return;
            }
            catch (PXRedirectRequiredException redirect)
            {
                Console.WriteLine($"Pressed \"360 Sales View\": the sales view opens ({redirect.Mode}).");
                // The cast throws InvalidCastException if the redirect carries another graph type.
                graph = (OrderTreeView)redirect.Graph;
            }
            #endregion

            #region Sales view, shown as the host shows it
            CustomerFilter filter = graph.CustFilter.Current;
            // Raised so that the Customer ID error and enabled state read below come from the
            // screen's handlers for this filter row.
            graph.CustFilter.Cache.RaiseRowSelected(filter);
            Console.WriteLine("Sales view filter:");
            Console.WriteLine($"  Customer ID: {filter.CustomerID?.ToString() ?? "(empty)"}");
            Console.WriteLine($"  Show All Customers: {filter.ShowAllCustomers}");
            Console.WriteLine($"  Customer Class: {filter.CustomerClassID ?? "(empty)"}");
            Console.WriteLine($"  From Date: {filter.StartDate:yyyy-MM-dd}  To Date: {filter.EndDate:yyyy-MM-dd}");
            Console.WriteLine($"  Customer ID error: {PXUIFieldAttribute.GetError<CustomerFilter.customerID>(graph.CustFilter.Cache, filter) ?? "(none)"}");
            Console.WriteLine($"  Customer ID enabled: {PXUIFieldAttribute.GetEnabled<CustomerFilter.customerID>(graph.CustFilter.Cache, filter)}");

            Console.WriteLine("Document tree:");
            if (PrintTree(graph, null, 1) == 0)
                Console.WriteLine("  (empty)");

            Console.WriteLine("Customer summary:");
            CustomerInfo summary = graph.CustInfoQuery.Select();
            Console.WriteLine(summary == null ? "  (empty)"
                : $"  Balance {summary.Balance}, Last Order {summary.LastOrdDate:yyyy-MM-dd}, Last Invoice {summary.LastInvDate:yyyy-MM-dd}, "
                    + $"Last Payment {summary.LastPmtDate:yyyy-MM-dd}, YTD Sales {summary.YTDSales}, Last YR Sales {summary.LastYRSales}");
            #endregion
        }

        /// <summary>
        /// Depth-first: prints the items under parent, two spaces of indent per level, and returns
        /// how many it printed in the whole subtree. Example: top items A and B, with A1 under A: A
        /// gives 1 + 1 = 2, B brings it to 3, so the top call returns 3, and 0 means an empty tree.
        /// </summary>
        private static int PrintTree(OrderTreeView graph, string parent, int depth)
        {
            int count = 0;
            // The parent's ItemCD is the select's argument, null for the top level.
            foreach (TreeViewItem node in graph.TreeViewDataSource.Select(parent).Select(r => (TreeViewItem)r))
            {
                Console.WriteLine(new string(' ', 2 * depth) + node.Description);
                count += 1 + PrintTree(graph, node.ItemCD, depth + 1);
            }
            return count;
        }
    }
}
