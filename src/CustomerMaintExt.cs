/*
 * Adds a menu item under the customer screen's inquiry menu that opens the OrderTreeView graph in
 * a popup, with its customer filter set to the current business account. The action works only on
 * a selected account that is not in the Inserted state. Otherwise it returns adapter.Get() and the
 * screen stays as it is. The RowSelected handler enables the button for each row shown.
 */
using PX.Data;
using PX.Objects;
using System.Collections;

using PX.Objects.AR;
using PX.Objects.CR;
using PX.Objects.PM;

namespace MellaTia
{
	public class CustomerMaintExt : PXGraphExtension<CustomerMaint>
	{
		public PXAction<Customer> openCustomerLaunchPad;
		public override void Initialize()
		{
			Base.inquiry.AddMenuAction(openCustomerLaunchPad);
		}

		[PXUIField(DisplayName = "360 Sales View", MapEnableRights = PXCacheRights.Select, MapViewRights = PXCacheRights.Select)]
		[PXButton(CommitChanges = true)]
		public virtual IEnumerable OpenCustomerLaunchPad(PXAdapter adapter)
		{
			// New, unsaved accounts fail this check, so no redirect happens for them.
			if (Base.BAccount.Current != null && Base.BAccount.Current.BAccountID != null && Base.BAccount.Cache.GetStatus(Base.BAccount.Current) != PXEntryStatus.Inserted)
			{
				var graph = PXGraph.CreateInstance<OrderTreeView>();
				graph.Clear();
				CustomerFilter filter = new CustomerFilter();
				filter.CustomerID = Base.BAccount.Current.BAccountID;

				// Insert returns the row held in the filter cache, so that instance replaces the
				// local one.
				filter = graph.CustFilter.Insert(filter);

				throw new PXRedirectRequiredException(graph, null) { Mode = PXBaseRedirectException.WindowMode.Popup };

			}
			return adapter.Get();
		}

		protected virtual void Customer_RowSelected(PXCache sender, PXRowSelectedEventArgs e)
		{
			if (e.Row == null) return;

			var customer = (Customer)e.Row;

			// For example, an inserted record with AcctCD typed and Status "A" is enabled, while a
			// saved record with any other Status is disabled.
			if ((sender.GetStatus(customer) != PXEntryStatus.Inserted || customer.AcctCD != null) && customer.Status == "A")
			{
				openCustomerLaunchPad.SetEnabled(true);
			}
			else
			{
				openCustomerLaunchPad.SetEnabled(false);
			}
		}

	}
}
