/*
 * Adds a launch-pad menu item to the sales order screen. It fills OrderTreeView's customer filter
 * from the current order, records the order's type and number in a bridge row, and then opens the
 * graph in a popup. RowSelected allows this only for saved orders that have a customer, a location
 * and a project set.
 */
using PX.Data;
using PX.Objects;

using PX.Objects.SO;
using PX.Objects.IN;
using PX.Data.BQL.Fluent;
using PX.Data.BQL;
using System.Collections.Generic;
using System.Collections;

namespace MellaTia
{
	public class SOOrderEntryExt : PXGraphExtension<SOOrderEntry>
	{
		public PXAction<SOOrder> openCustomerLaunchPad;
		public override void Initialize()
		{
			Base.inquiry.AddMenuAction(openCustomerLaunchPad);
		}

		[PXUIField(DisplayName = "360 Sales View", MapEnableRights = PXCacheRights.Select, MapViewRights = PXCacheRights.Select)]
		[PXButton(CommitChanges = true, OnClosingPopup = PXSpecialButtonType.Cancel)]
		public virtual IEnumerable OpenCustomerLaunchPad(PXAdapter adapter)
		{
			if (Base.Document.Current != null)
			{
				var graph = PXGraph.CreateInstance<OrderTreeView>();
				graph.Clear();
				CustomerFilter filter = new CustomerFilter();
				filter.CustomerID = Base.Document.Current.CustomerID;

				// The filter is inserted with only CustomerID. OrderNbr is then set on the cached
				// row and applied through Update below.
				filter = graph.CustFilter.Insert(filter);
				// An unsaved order gives null here, so the filter then carries only the customer.
				filter.OrderNbr = Base.Document.Cache.GetStatus(Base.Document.Current) != PXEntryStatus.Inserted
					? Base.Document.Current.OrderNbr
					: null;

                graph.CustFilter.Update(filter);
                SOOrder order = Base.Document.Current;
                SOOrderBridge bridge = new SOOrderBridge();
                // The bridge takes OrderNbr whether or not the order is saved, unlike the filter.
                bridge.OrderNbr = order.OrderNbr;
                bridge.OrderType = order.OrderType;
                graph.TriggeredFromSO.Insert(bridge);

				throw new PXRedirectRequiredException(graph, null) { Mode = PXBaseRedirectException.WindowMode.Popup };

			}
			return adapter.Get();
		}

		protected virtual void SOOrder_RowSelected(PXCache sender, PXRowSelectedEventArgs e)
		{
			if (e.Row == null) return;

			var order = (SOOrder)e.Row;

			openCustomerLaunchPad.SetEnabled(sender.GetStatus(order) != PXEntryStatus.Inserted && order.CustomerID != null && order.CustomerLocationID != null && order.ProjectID != null);

		}
	}
}
