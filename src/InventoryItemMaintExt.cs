/*
 * Adds a launch-pad menu item to the stock item screen that opens OrderTreeView in a popup with no
 * filter set. The action has no guard of its own, so it redirects whenever it is invoked. Its
 * enabled state comes only from RowSelected.
 */
using PX.Data;

using System.Collections;
using PX.Objects.IN;

namespace MellaTia
{
    public class InventoryItemMaintExt : PXGraphExtension<InventoryItemMaint>
    {
        public PXAction<InventoryItem> openCustomerLaunchPad;
        public override void Initialize()
        {
            Base.inquiry.AddMenuAction(openCustomerLaunchPad);
        }

        [PXUIField(DisplayName = "Customer Launch Pad", MapEnableRights = PXCacheRights.Select, MapViewRights = PXCacheRights.Select)]
        [PXButton(CommitChanges = true)]
		public virtual IEnumerable OpenCustomerLaunchPad(PXAdapter adapter)
		{

            var graph = PXGraph.CreateInstance<OrderTreeView>();
            // Clears the new graph's caches before it is handed to the redirect.
            graph.Clear();
            throw new PXRedirectRequiredException(graph, null) { Mode = PXBaseRedirectException.WindowMode.Popup };
        }


		protected virtual void InventoryItem_RowSelected(PXCache sender, PXRowSelectedEventArgs e)
        {
            if (e.Row == null) return;

            var inventoryitem = (InventoryItem)e.Row;

            // The button is disabled only when the item is inserted and has no InventoryCD.
            // Inserted with a CD gives true, and saved items always give true.
            var isEnabled = !(sender.GetStatus(inventoryitem) == PXEntryStatus.Inserted && inventoryitem.InventoryCD == null);

            openCustomerLaunchPad.SetEnabled(isEnabled);
        }
    }
}
