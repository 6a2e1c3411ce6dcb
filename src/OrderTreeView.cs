/*
 * Builds a customer-centred enquiry screen: a tree of sales orders, their shipments or purchase
 * receipts, and their invoices, beside a grid of line details for whichever node is selected. The
 * tree delegate is asked once per node, with that node's code. A two-letter prefix on the code
 * ("OO", "SS", "II") or the root code "0" decides which query answers, and every query narrows by
 * the shared CustomerFilter. The lines delegate reads TreeViewDataSource.Current to pick its query
 * and keeps its rows in the PrevItems cache. The smart panel, the customer summary and the actions
 * all read the current lines row or the filter.
 */
using PX.Data;
using PX.Data.BQL;
using PX.Data.BQL.Fluent;
using PX.Data.WorkflowAPI;
using PX.Objects.AR;
using PX.Objects.CM;
using PX.Objects.CM.Extensions;
using PX.Objects.Common.Extensions;
using PX.Objects.CR;
using PX.Objects.CS;
using PX.Objects.CT;
using PX.Objects.DR;
using PX.Objects.EP;
using PX.Objects.IN;
using PX.Objects.PM;
using PX.Objects.PO;
using PX.Objects.SO;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using PX.TM;
using static PX.Objects.SO.SOOrderStatus;
using AlvinixLicensing;
using System.Globalization;

namespace MellaTia
{
    /// <summary>
    /// Graph behind the screen. The license flag is set by the filter's RowSelected handler, so the
    /// data delegates treat a null flag as allowed.
    /// </summary>
    public class OrderTreeView : PXGraph<OrderTreeView>
    {
        #region Members
        /// <summary>
        /// Header filter read through Current&lt;&gt; by nearly every query here. A null field
        /// means that condition is not applied.
        /// </summary>
        public PXFilter<CustomerFilter> CustFilter;
        public PXCancel<CustomerFilter> Cancel;
        /// <summary>
        /// Tree nodes produced on demand by treeViewDataSource. The row the user selects becomes
        /// Current and steers prevItems, openDoc and copyOrder.
        /// </summary>
        public PXSelect<TreeViewItem> TreeViewDataSource;
        /// <summary>
        /// Virtual cache of detail rows for the selected node. Its Inserted collection is reused
        /// between requests while the node stays the same, and NewOrder reads the Selected flag
        /// from those rows.
        /// </summary>
        [PXVirtualDAC]
        public PXSelect<LineDetails> PrevItems;
        public PXSelect<ARRegister> dummyARRegister;

        /// <summary>
        /// Parameters of the item-history popup, filled by ViewInvItemHistory just before the panel
        /// opens. smartPanelGrid reads them through Current&lt;&gt;.
        /// </summary>
        [PXVirtualDAC]
        public PXFilter<SmartpanelFilter> SmartPanelHeader;

        /// <summary>
        /// Popup grid of past lines for one item, filled by smartPanelGrid from SO lines or AR
        /// lines depending on the type of the current detail row.
        /// </summary>
        [PXVirtualDAC]
        [PXFilterable]
        public PXSelect<LineDetailsSmartPanel> SmartPanelGrid;

        /// <summary>
        /// When this view holds a current row, NewOrder adds lines to that existing order instead
        /// of creating a new one, and no customer is required in the filter.
        /// </summary>
        public PXSelect<SOOrderBridge> TriggeredFromSO;
        /// <summary>
        /// Single-row customer summary, always built fresh by custInfoQuery.
        /// </summary>
        [PXVirtualDAC]
        public PXSelect<CustomerInfo> CustInfoQuery;

        /// <summary>
        /// Three states: null until the first RowSelected of the filter runs the check, then true
        /// or false. Only an explicit false blocks the delegates.
        /// </summary>
        private bool? isLicensed = null;

        /// <summary>
        /// Unbound row type with one string key. CurrentlySelected keeps one instance of it.
        /// </summary>
        public class SelectedNode : IBqlTable
        {
            [PXString(IsKey = true)]
            public string TreeViewID { get; set; }
            public abstract class treeViewID : IBqlField { }
        }
        /// <summary>
        /// Returns the single SelectedNode row, inserting an empty one the first time it is read.
        /// </summary>
        protected SelectedNode CurrentlySelected
        {
            get
            {
                PXCache cache = Caches[typeof(SelectedNode)];
                // A new row is inserted lazily, so callers never receive null.
                if (cache.Current == null)
                {
                    cache.Insert();
                    // Resetting IsDirty keeps this helper insert from counting as a user change on
                    // the graph.
                    cache.IsDirty = false;
                }
                return (SelectedNode)cache.Current;
            }
        }

        /// <summary>
        /// Action fields; the framework binds each one to the handler method with the matching name
        /// further down.
        /// </summary>
        public PXAction<CustomerFilter> viewInvItemHistory;
        public PXAction<CustomerFilter> viewInvSummary;
        public PXAction<CustomerFilter> newOrder;
        public PXAction<CustomerFilter> OpenDoc;
        public PXAction<CustomerFilter> CopyOrder;
        public PXAction<CustomerFilter> ViewCustomer;

        /// <summary>
        /// BQL constant for the string "MAIN".
        /// </summary>
        public class LocMain : Constant<string>
        {
            public LocMain() : base("MAIN") { }
        }

        /// <summary>
        /// BQL constants for AR document types. custInfoQuery uses them to find the latest invoice
        /// and the latest payment.
        /// </summary>
        public static class DocTypes
        {
            public class Invoice : Constant<string>
            {
                public Invoice() : base("INV") { }
            }
            public class Payment : Constant<string>
            {
                public Payment() : base("PMT") { }
            }
        }

        #endregion

        #region Delegate Methods

        /// <summary>
        /// Tree delegate. It is called with the code of the node being expanded, or null for the
        /// top level. The top level yields only the root "0". The root yields orders and AR-module
        /// documents, an "OO" node yields its shipments or receipts and its unshipped invoices, and
        /// an "SS" node yields its invoices. An "II" code matches no branch, so invoice nodes have
        /// no children.
        /// </summary>
        protected virtual IEnumerable treeViewDataSource([PXString] string itemCD)
        {
            // A missing filter row does not stop the tree. Only an existing filter with no
            // customer and ShowAllCustomers off does, or a failed license check.
            CustomerFilter filter = CustFilter.Select();

            // Example: no customer chosen and "show all" unticked gives an empty tree until one of
            // them is set.
            if ((filter != null && !filter.CustomerID.HasValue && filter.ShowAllCustomers == false) || isLicensed == false)
                yield break;

            // Used only for the root caption. A null customer falls back to the all-customers
            // wording.
            Customer customer = PXSelect<Customer, Where<Customer.bAccountID, Equal<Current<CustomerFilter.customerID>>>>.Select(this);

            // Top-level request: emit the root node alone. Its children come later, when the tree
            // asks again with itemCD "0".
            if (itemCD == null)
            {
                yield return new TreeViewItem { ItemCD = "0", Description = (customer == null || customer.AcctName == null) ? "All customers Orders" : (customer.AcctName + " Orders"), OrderNbr = null, ShipmentNbr = null };
                // "1" matches none of the branches below, so nothing else is yielded at the top
                // level.
                itemCD = "1";
            }

            // Shipment node: list the SO-module invoices whose invoice type and number are
            // recorded on that shipment's SOOrderShipment rows.
            if (itemCD.StartsWith("SS"))
            {  //First get the Invoice rows to list

                #region Invoice Loop
                // Every filter condition has the form "field equals filter value, or filter value
                // is null", so blank filter fields do not restrict the result. Grouping by
                // ARTran.refNbr yields one row per invoice, even when the invoice has many lines.
                foreach (ARRegister arRegister in PXSelectJoinGroupBy<ARRegister,
                                LeftJoin<ARTran, On<ARTran.tranType, Equal<ARRegister.docType>, 
                                                And<ARTran.refNbr, Equal<ARRegister.refNbr>>>,
                                    InnerJoin<SOOrderShipment, On<SOOrderShipment.invoiceType, Equal<ARTran.tranType>, 
                                                            And<SOOrderShipment.invoiceNbr, Equal<ARTran.refNbr>>>,
                                            LeftJoin<InventoryItem, 
                                                On<InventoryItem.inventoryID, Equal<ARTran.inventoryID>>>>>,
                                                    Where2<
                                                            Where<ARTran.customerID, Equal<Current<CustomerFilter.customerID>>,
                                                             Or2<Where<Current<CustomerFilter.customerID>,IsNull>,And<True, Equal<True>>>>,
                                                            And2<Where<ARTran.inventoryID, Equal<Current<CustomerFilter.inventoryID>>,
																		Or<Current<CustomerFilter.inventoryID>, IsNull>>,
                                                            And2<Where<InventoryItem.itemClassID, Equal<Current<CustomerFilter.itemClassID>>,
                                                                        Or<Current<CustomerFilter.itemClassID>, IsNull>>,
                                                            And2<Where<ARTran.tranDate, GreaterEqual<Current<CustomerFilter.startDate>>,
                                                                        Or<Current<CustomerFilter.startDate>,IsNull>>,
                                                            And2<Where<ARTran.tranDate, LessEqual<Current<CustomerFilter.endDate>>,
                                                                        Or<Current<CustomerFilter.endDate>, IsNull>>,
                                                            And2<Where<ARTran.refNbr, Equal<Current<CustomerFilter.invoiceNbr>>,
                                                                        Or<Current<CustomerFilter.invoiceNbr>,IsNull>>,
                                                            And<Where<ARRegister.origModule, Equal<PX.Objects.GL.BatchModule.moduleSO>,
                                                                        And<SOOrderShipment.shipmentNbr, Equal<Required<SOOrderShipment.shipmentNbr>>>>>>>>>>>,
                                                        Aggregate<
                                                            GroupBy<ARTran.refNbr>>>
                                                .Select(this, itemCD.Replace("SS", "")))
                {
                    // Invoice nodes carry InvoiceNbr and InvoiceDocType, and their OrderNbr and
                    // ShipmentNbr are null. prevItems and openDoc use this to recognise them.
                    yield return createInvoiceNode(arRegister);
                }
                #endregion
            }

            // Order node: first its shipments or purchase receipts, then the invoices raised
            // without a shipment. The "OO" prefix is stripped to get the order number.
            if (itemCD.StartsWith("OO"))
            {
                //Then list the shipments and receipts of the order
                foreach (PXResult<SOOrderShipment, SOShipment, POReceipt> line in PXSelectJoin<SOOrderShipment,
                        LeftJoin<SOShipment, On<SOShipment.shipmentNbr, Equal<SOOrderShipment.shipmentNbr>, And<SOShipment.shipmentType, Equal<SOOrderShipment.shipmentType>>>,
                            LeftJoin<POReceipt, On<POReceipt.receiptNbr, Equal<SOOrderShipment.shipmentNbr>>>>, 
                                Where<SOOrderShipment.orderNbr, Equal<Required<SOOrderShipment.orderNbr>>>>.Select(this, itemCD.Replace("OO", "")))
                {
                    // The joins are left joins, so soShipment or poReceipt may be empty for a
                    // given SOOrderShipment row.
                    SOOrderShipment soOrderShipment = line;
                    SOShipment soShipment = line;
                    POReceipt poReceipt = line;

                    // Rows without a shipment number cannot become a shipment node, so they are
                    // skipped.
                    if (soOrderShipment == null || soOrderShipment.ShipmentNbr == null)
                    {
                        continue;
                    }
                    else
                    {
                        #region Get Order Status Description
                        // The shipment source chosen here decides later which screen openDoc opens
                        // and which line query prevItems runs.
                        string orderStatusDesc = "";
                        string shipmentSource = "";

                        // The SO shipment is checked before the PO receipt. A number that matches
                        // both is treated as a shipment.
                        if (soShipment != null && soShipment.ShipmentNbr != null)
                        {
                            shipmentSource = "SOSHIPMENT";
                            // Status codes are trimmed and upper-cased before the match. Any code
                            // not listed falls to the default label.
                            switch (soShipment.Status.Trim().ToUpper())
                            {
                                case "N":
                                    orderStatusDesc = "Open";
                                    break;
                                case "H":
                                    orderStatusDesc = "Hold";
                                    break;
                                case "C":
                                    orderStatusDesc = "Completed";
                                    break;
                                case "L":
                                    orderStatusDesc = "Cancelled";
                                    break;
                                case "F":
                                    orderStatusDesc = "Confirmed";
                                    break;
                                case "I":
                                    orderStatusDesc = "Invoiced";
                                    break;
                                case "R":
                                    orderStatusDesc = "Receipted";
                                    break;
                                case "A":
                                    orderStatusDesc = "Auto Generated";
                                    break;
                                // Catch-all: any shipment status other than the eight listed shows
                                // as "Partially Invoiced".
                                default:
                                    orderStatusDesc = "Partially Invoiced";
                                    break;
                            }
                        }
                        else if (poReceipt != null && poReceipt.ReceiptNbr != null)
                        {
                            // A receipt status other than H, B or R leaves the label empty, so the
                            // caption ends with " - ".
                            shipmentSource = "PORECEIPT";
                            switch (poReceipt.Status.Trim().ToUpper())
                            {
                                case "H":
                                    orderStatusDesc = "Hold";
                                    break;
                                case "B":
                                    orderStatusDesc = "Balanced";
                                    break;
                                case "R":
                                    orderStatusDesc = "Released";
                                    break;
                            }
                        }
                        #endregion

                        // The shipment node keeps OrderNbr as well as ShipmentNbr. prevItems and
                        // copyOrder tell shipment nodes apart from order nodes by checking whether
                        // ShipmentNbr is set.
                        TreeViewItem shipmentNode = new TreeViewItem();
                        // The "SS" prefix routes the next expansion of this node to the
                        // shipment-invoice branch above.
                        shipmentNode.ItemCD = "SS" + soOrderShipment.ShipmentNbr.Trim();
                        shipmentNode.Description = "Ship: " + soOrderShipment.ShipmentNbr.Trim() + " - " + orderStatusDesc;
                        shipmentNode.OrderNbr = soOrderShipment.OrderNbr;
                        shipmentNode.ShipmentNbr = soOrderShipment.ShipmentNbr;
                        shipmentNode.ShipmentSource = shipmentSource;  //This is for the Launch button (SO Shipment or Receipt)
                        yield return shipmentNode;
                    }
                }

                //Then list the invoices of the order that are not tied to a shipment
                foreach (ARRegister arRegister in PXSelectJoinGroupBy<ARRegister, 
                        LeftJoin<ARTran, On<ARTran.tranType, Equal<ARRegister.docType>, 
                                        And<ARTran.refNbr, Equal<ARRegister.refNbr >>>,
                        LeftJoin<SOLine,
                            On<SOLine.orderType, Equal<ARTran.sOOrderType>,
                                And<SOLine.orderNbr, Equal<ARTran.sOOrderNbr>,
                                    And<SOLine.lineNbr, Equal<ARTran.sOOrderLineNbr>>>>,
                        LeftJoin<SOOrderShipment, 
                            On<SOOrderShipment.orderNbr, Equal<SOLine.orderNbr>,
                                            And<SOOrderShipment.orderType, Equal<SOLine.orderType>>>,
                                    LeftJoin<InventoryItem, 
                                        On<InventoryItem.inventoryID,Equal<ARTran.inventoryID>>>>>>,
																Where2<
                        Where<ARTran.customerID, Equal<Current<CustomerFilter.customerID>>,
							Or2<Where<Current<CustomerFilter.customerID>, IsNull>, And<True, Equal<True>>>>,
								And2<Where<ARTran.inventoryID, Equal<Current<CustomerFilter.inventoryID>>, Or<Current<CustomerFilter.inventoryID>, IsNull>>,
							And2<Where<InventoryItem.itemClassID, Equal<Current<CustomerFilter.itemClassID>>, Or<Current<CustomerFilter.itemClassID>, IsNull>>,
							And2<Where<ARTran.tranDate, GreaterEqual<Current<CustomerFilter.startDate>>, Or<Current<CustomerFilter.startDate>, IsNull>>,
							And2<Where<ARTran.tranDate, LessEqual<Current<CustomerFilter.endDate>>, Or<Current<CustomerFilter.endDate>, IsNull>>,
							And2<Where<ARTran.refNbr, Equal<Current<CustomerFilter.invoiceNbr>>, Or<Current<CustomerFilter.invoiceNbr>, IsNull>>,
							And<Where<ARRegister.origModule, Equal<PX.Objects.GL.BatchModule.moduleSO>,
                                            And<SOLine.orderNbr, Equal<Required<SOLine.orderNbr>>,
                                                And<SOOrderShipment.shipmentNbr, IsNull>>>>>>>>>>
																	,Aggregate<
                            GroupBy<ARTran.refNbr>>>.Select(this, itemCD.Replace("OO", "")))
                {
                    // Order-level invoices: ARTran lines point back to this order's SOLine, and
                    // the SOOrderShipment left join found no shipment for that order.
                    yield return createInvoiceNode(arRegister);
                }

            }
            else if (itemCD == "0")
            {   //List the Sales Orders matching the filter
                // The order query joins SO tables, so it runs only when the distribution feature
                // is enabled. The AR-document query below runs either way.
                if (PXAccess.FeatureInstalled<FeaturesSet.distributionModule>())
                {   //First, check if the distro module is installed, else it will bomb
                    // Grouped by order number, so an order appears once however many shipments or
                    // lines matched the filter. A shipment-number or item filter keeps only the
                    // orders that have a matching shipment or line.
                    foreach (SOOrder order in PXSelectJoinGroupBy<SOOrder,
                        LeftJoin<SOOrderShipment, On<SOOrderShipment.orderNbr, Equal<SOOrder.orderNbr>, And<SOOrderShipment.orderType, Equal<SOOrder.orderType>>>,
                            LeftJoin<SOLine, On<SOLine.orderNbr, Equal<SOOrder.orderNbr>, And<SOLine.orderType, Equal<SOOrder.orderType>>>,
                                LeftJoin<InventoryItem, On<InventoryItem.inventoryID, Equal<SOLine.inventoryID>>>>>, 
																	Where2<Where<SOOrder.customerID, Equal<Current<CustomerFilter.customerID>>, 
																			Or2<Where<Current<CustomerFilter.customerID>,IsNull>,And<True, Equal<True>>>>, 
															And2<Where<SOOrder.orderNbr, Equal<Current<CustomerFilter.orderNbr>>, Or<Current<CustomerFilter.orderNbr>, IsNull>>, 
															And2<Where<SOOrderShipment.shipmentNbr, Equal<Current<CustomerFilter.shipmentNbr>>, Or<Current<CustomerFilter.shipmentNbr>, IsNull>>, 
															And2<Where<SOLine.inventoryID, Equal<Current<CustomerFilter.inventoryID>>, Or<Current<CustomerFilter.inventoryID>, IsNull>>, 
															And2<Where<InventoryItem.itemClassID, Equal<Current<CustomerFilter.itemClassID>>, Or<Current<CustomerFilter.itemClassID>, IsNull>>, 
															And2<Where<SOOrder.orderDate, GreaterEqual<Current<CustomerFilter.startDate>>, Or<Current<CustomerFilter.startDate>, IsNull>>, 
															And<Where<SOOrder.orderDate, LessEqual<Current<CustomerFilter.endDate>>, Or<Current<CustomerFilter.endDate>, IsNull>>>>>>>>>, 
																					Aggregate<GroupBy<SOOrder.orderNbr>>>.Select(this))
                    {
                        // Order status codes map to labels. Any code not listed shows as
                        // "Invoiced".
                        string orderStatusDesc = "";
                        switch (order.Status.Trim().ToUpper())
                        {
                            case "N":
                                orderStatusDesc = "Open";
                                break;
                            case "H":
                                orderStatusDesc = "Hold";
                                break;
                            case "P":
                                orderStatusDesc = "Pending Approval";
                                break;
                            case "V":
                                orderStatusDesc = "Voided";
                                break;
                            case "R":
                                orderStatusDesc = "Credit Hold";
                                break;
                            case "C":
                                orderStatusDesc = "Completed";
                                break;
                            case "L":
                                orderStatusDesc = "Cancelled";
                                break;
                            case "B":
                                orderStatusDesc = "Back Order";
                                break;
                            case "S":
                                orderStatusDesc = "Shipping";
                                break;
                            default:
                                orderStatusDesc = "Invoiced";
                                break;
                        }

                        //Orders
                        if (!string.IsNullOrEmpty(order.OrderNbr))
                        {
                            // Order nodes get the "OO" prefix and keep OrderType, which openDoc
                            // and prevItems need to find the order by both keys.
                            TreeViewItem orderNode = new TreeViewItem();
                            orderNode.ItemCD = "OO" + order.OrderNbr.Trim();
                            orderNode.Description = "Ord: " + order.OrderNbr.Trim() + " - " + orderStatusDesc;
                            orderNode.OrderNbr = order.OrderNbr.Trim();
                            orderNode.OrderType = order.OrderType.Trim();
                            orderNode.ShipmentNbr = null;

                            yield return orderNode;
                        }

                    }
                }

                //Then list the documents entered directly in AR
                foreach (ARRegister arRegister in PXSelectJoinGroupBy<ARRegister, 
							LeftJoin<ARTran, On<ARTran.tranType, Equal<ARRegister.docType>, 
										And<ARTran.refNbr, Equal<ARRegister.refNbr>>>,
									LeftJoin<InventoryItem, On<InventoryItem.inventoryID, Equal<ARTran.inventoryID>>>>, 
																Where2<Where<ARRegister.customerID, Equal<Current<CustomerFilter.customerID>>,
										Or<Where<Current<CustomerFilter.customerID>,IsNull>>>,
								And2<Where<ARTran.inventoryID, Equal<Current<CustomerFilter.inventoryID>>,Or<Current<CustomerFilter.inventoryID>,IsNull>>,
							And2<Where<InventoryItem.itemClassID,Equal<Current<CustomerFilter.itemClassID>>,Or<Current<CustomerFilter.itemClassID>,IsNull>>,
							And2<Where<ARTran.tranDate, GreaterEqual<Current<CustomerFilter.startDate>>, 
                                                Or<Current<CustomerFilter.startDate>,IsNull>>,
							And2<Where<ARTran.tranDate, LessEqual<Current<CustomerFilter.endDate>>, 
                                                Or<Current<CustomerFilter.endDate>,IsNull>>,
							And2<Where<ARTran.refNbr, Equal<Current<CustomerFilter.invoiceNbr>>, 
                                                Or<Current<CustomerFilter.invoiceNbr>,IsNull>>,
							And<Where<ARRegister.origModule, Equal<PX.Objects.GL.BatchModule.moduleAR>>>>>>>>>,
                        Aggregate<
                            GroupBy<ARTran.refNbr>>>.Select(this))
                {
                    // Documents entered directly in AR, with origModule AR, hang straight under
                    // the root, beside the orders.
                    yield return createInvoiceNode(arRegister);
                }
            }
         }

		/// <summary>
		/// Lines delegate for the grid under the tree. It reuses the cached rows while they still
		/// belong to the selected node. Otherwise it clears the cache and queries by node kind: the
		/// root lists all filtered order lines, an order node lists its lines, a shipment or
		/// receipt node lists its shipment lines or splits, and an invoice node lists its ARTran
		/// rows. Every result row is inserted into the PrevItems cache.
		/// </summary>
		protected virtual IEnumerable prevItems()
        {
            // Also returned empty when a guard below stops the query.
            List<LineDetails> data = new List<LineDetails>();

            // That's how we will find if the user has chosen a customer
            CustomerFilter row = CustFilter.Select();

            // Same gate as the tree delegate. Without a customer or "show all", and with a failed
            // license, the grid is empty.
            if ((row != null && !row.CustomerID.HasValue && row.ShowAllCustomers == false) || isLicensed == false)
                return data;

            // The reuse check applies only to order, shipment or invoice nodes. The root node
            // always falls through to a fresh query.
            if (this.TreeViewDataSource.Current != null &&
                (TreeViewDataSource.Current.OrderNbr != null || TreeViewDataSource.Current.ShipmentNbr != null || TreeViewDataSource.Current.InvoiceNbr != null))
            {
                // Set when any cached row belongs to a different node than the one now selected.
                bool activeRowChanged = false;
                // Order number first, then invoice number. A shipment node sets ShipmentNbr, which
                // replaces this key on the next lines.
                string itemCD = TreeViewDataSource.Current.OrderNbr ?? TreeViewDataSource.Current.InvoiceNbr;
                string shipmentNbr = TreeViewDataSource.Current.ShipmentNbr;
                // Shipment and receipt rows store the shipment or receipt number in OrderNbr, so
                // for those nodes the comparison below must use ShipmentNbr.
                if (shipmentNbr != null)
                    itemCD = null;

                // Cached rows were built for the previously selected node. Their OrderNbr holds
                // that node's order, shipment, receipt or invoice number, set by the mapping
                // methods.
                foreach (LineDetails detail in PrevItems.Cache.Inserted)
                {
                    // Example: the cache holds rows of order A while order B is selected; A
                    // differs from B, so the cache is rebuilt.
                    if (itemCD != null && detail.OrderNbr != itemCD)
                        activeRowChanged = true;

                    if (shipmentNbr != null && detail.OrderNbr != shipmentNbr)
                        activeRowChanged = true;

                    data.Add(detail);
                }
                // One row from another node is enough to discard the whole cache and query again.
                if (activeRowChanged)
                {
                    this.PrevItems.Cache.Clear();
                    data.Clear();
                }
                else if (!activeRowChanged && data.Count > 0)
                {
                    // The same node is still selected, so the cached rows are returned without
                    // touching the database.
                    foreach (var detail in data)
                    {
                        this.PrevItems.Insert(detail);
                    }
                    return data;
                }
            }

            // Reached on a cache mismatch, on an empty cache, or when the root is selected.
            if (this.TreeViewDataSource.Current != null)
            {
                // Cleared before every fresh query so rows of the previous node do not remain in
                // Inserted.
                this.PrevItems.Cache.Clear();
                //No document selected: all order lines matching the filter
                if (TreeViewDataSource.Current.OrderNbr == null && TreeViewDataSource.Current.ShipmentNbr == null && TreeViewDataSource.Current.InvoiceNbr == null)
                {
                    // Root or any node without document keys: every SO line that passes the header
                    // filters, joined to its order for the date range.
                    foreach (PXResult<SOLine, SOOrder> line in PXSelectJoin<SOLine,
                    InnerJoin<SOOrder, On<SOOrder.orderType, Equal<SOLine.orderType>,
                        And<SOOrder.orderNbr, Equal<SOLine.orderNbr>>>,
                    	LeftJoin<InventoryItem, On<InventoryItem.inventoryID, Equal<SOLine.inventoryID>>>>,
						Where2<
							Where<SOLine.customerID, Equal<Current<CustomerFilter.customerID>>,
								Or2<Where<Current<CustomerFilter.customerID>,IsNull>,And<True, Equal<True>>>>,
                		And2<Where<SOLine.orderNbr, Equal<Current<CustomerFilter.orderNbr>>,Or<Current<CustomerFilter.orderNbr>,IsNull>>,
						And2<Where<SOLine.inventoryID, Equal<Current<CustomerFilter.inventoryID>>,Or<Current<CustomerFilter.inventoryID>,IsNull>>,
						And2<Where<InventoryItem.itemClassID,Equal<Current<CustomerFilter.itemClassID>>,Or<Current<CustomerFilter.itemClassID>,IsNull>>,
						And2<Where<SOOrder.orderDate, GreaterEqual<Current<CustomerFilter.startDate>>,Or<Current<CustomerFilter.startDate>,IsNull>>,
						And<Where<SOOrder.orderDate, LessEqual<Current<CustomerFilter.endDate>>,Or<Current<CustomerFilter.endDate>,IsNull>>>>>>>>>.Select(this))
                    {
                        SOLine soLine = line;
                        // The item class is written onto the SOLine extension, so the mapping
                        // method copies it into the detail row along with the extension's margin
                        // fields.
                        SOLine_Ext extension = PXCache<SOLine>.GetExtension<SOLine_Ext>(soLine);

                        // Item read per line. When it is not found, the item class stays unset.
                        InventoryItem item = PXSelect<InventoryItem, Where<InventoryItem.inventoryID, Equal<Required<InventoryItem.inventoryID>>>>
							.Select(this, soLine.InventoryID);

						if (item != null)
                            extension.ItemClassID = item.ItemClassID;

                        data.Add(SOLineToLineDetails(soLine, extension, item));
                    }
                }
                //If a SO has been selected.
                else if (TreeViewDataSource.Current.OrderNbr != null && TreeViewDataSource.Current.ShipmentNbr == null)
                {
                    // Order node: all lines of that order, matched on both order number and order
                    // type.
                    foreach (PXResult<SOLine, SOOrder> line in PXSelectJoin<SOLine,
                                                                InnerJoin<SOOrder, 
                                                                    On<SOOrder.orderNbr, Equal<SOLine.orderNbr>, 
                                                                        And<SOOrder.orderType, Equal<SOLine.orderType>>>>,
                                                                Where<SOLine.orderNbr, Equal<Required<SOLine.orderNbr>>,
                                                                    And<SOLine.orderType, Equal<Required<SOLine.orderType>>>>>
                        .Select(this, TreeViewDataSource.Current.OrderNbr, TreeViewDataSource.Current.OrderType))
                    {
                        SOLine soLine = line;
                        SOLine_Ext extension = PXCache<SOLine>.GetExtension<SOLine_Ext>(soLine);

                        InventoryItem item = PXSelect<InventoryItem, Where<InventoryItem.inventoryID, Equal<Required<InventoryItem.inventoryID>>>>.Select(this, soLine.InventoryID);

						if (item != null)
                            extension.ItemClassID = item.ItemClassID;

                        data.Add(SOLineToLineDetails(soLine, extension, item));
                    }
                }
                //if a Shipment has been selected
                else if (TreeViewDataSource.Current.OrderNbr != null && TreeViewDataSource.Current.ShipmentNbr != null)
                {
                    //If a Shipment (Not Receipt) has been selected.
                    if (TreeViewDataSource.Current.ShipmentSource == "SOSHIPMENT")
                    {
                        // SO shipment node: its shipment lines joined back to the order lines they
                        // came from, which supply branch and salesperson.
                        foreach (PXResult<SOShipLine, SOLine> line in PXSelectJoin<SOShipLine,
                            InnerJoin<SOLine, On<SOLine.orderType, Equal<SOShipLine.origOrderType>,
                                    And<SOLine.orderNbr, Equal<SOShipLine.origOrderNbr>,
                                        And<SOLine.lineNbr, Equal<SOShipLine.origLineNbr>>>>>,
                                            Where<SOShipLine.shipmentNbr, Equal<Required<SOShipLine.shipmentNbr>>>>
                            .Select(this, TreeViewDataSource.Current.ShipmentNbr))
                        {
                            // The shipment line supplies quantities and amounts. soLine is used
                            // only for branch, discount amount and salesperson.
                            SOShipLine shipLine = line;
                            SOLine soLine = line;

                            InventoryItem item = PXSelect<InventoryItem, Where<InventoryItem.inventoryID, Equal<Required<InventoryItem.inventoryID>>>>.Select(this, soLine.InventoryID);

							data.Add(SOShipLineToLineDetailsSmartPanel(shipLine, soLine, item));
                        }
                    }
                    else
                    {
                        // Receipt node: the order line splits that reference this PO receipt
                        // number, joined to their SO lines for price and customer.
                        foreach (PXResult<SOLineSplit, SOLine> line in PXSelectJoin<SOLineSplit,
                                                                        InnerJoin<SOLine,
                                                                            On<SOLine.orderType, Equal<SOLineSplit.orderType>,
                                                                                And<SOLine.orderNbr, Equal<SOLineSplit.orderNbr>,
                                                                                    And<SOLine.lineNbr, Equal<SOLineSplit.lineNbr>>>>>,
                                                                            Where<SOLineSplit.pOReceiptNbr, Equal<Required<SOLineSplit.pOReceiptNbr>>>>
                            .Select(this, TreeViewDataSource.Current.ShipmentNbr))
                        {
                            SOLineSplit split = line;
                            SOLine soLine = line;

							InventoryItem item = PXSelect<InventoryItem, Where<InventoryItem.inventoryID, Equal<Required<InventoryItem.inventoryID>>>>.Select(this, soLine.InventoryID);

							data.Add(POReceiptLineToLineDetailsSmartPanel(split, soLine, item));
                        }
                    }
                }
                //If an Invoice has been selected
                else if (TreeViewDataSource.Current.InvoiceNbr != null)
                {
                    // Invoice node: the ARTran rows of that invoice, matched by reference number
                    // and document type together.
                    foreach (PXResult<ARTran> line in PXSelect<ARTran, Where<ARTran.refNbr, Equal<Required<ARTran.refNbr>>, 
						And<ARTran.tranType, Equal<Required<ARTran.tranType>>>>>.Select(this, TreeViewDataSource.Current.InvoiceNbr, TreeViewDataSource.Current.InvoiceDocType))
                    {
                        ARTran arTran = line;

                        InventoryItem item = PXSelect<InventoryItem, Where<InventoryItem.inventoryID, Equal<Required<InventoryItem.inventoryID>>>>.Select(this, arTran.InventoryID);

						data.Add(ARTranToLineDetails(arTran, item));
                    }
                }
            }

            // insert the results into the cache
            foreach (var detail in data)
            {
                // Every row returned is also kept in the cache. The reuse check above and NewOrder
                // rely on this.
                this.PrevItems.Insert(detail);
            }

            return data;
        }
        #endregion

        /// <summary>
        /// True when the first four characters of a period ID, parsed as a number, equal the given
        /// year. Period IDs start with their year, so a period of the year before today matches
        /// AddYears(-1).Year.
        /// </summary>
        private bool IsPeriodWithinRange(string period, int year)
        {
            return System.Convert.ToInt16(period.Substring(0, 4)) == year;
        }
        #region GetSubnodes
        /// <summary>
        /// Builds a tree node for an AR document, with the "II" prefix, a caption of the form "DM
        /// 000123 - Open", and the keys openDoc and prevItems need. Status codes are trimmed and
        /// upper-cased, and any code not listed shows as "Invoiced".
        /// </summary>
        private TreeViewItem createInvoiceNode(ARRegister arRegister)
        {
            TreeViewItem result = new TreeViewItem();

            string docStatusDesc = "";
            switch (arRegister.Status.Trim().ToUpper())
            {
                case "N":
                    docStatusDesc = "Open";
                    break;
                case "H":
                    docStatusDesc = "Hold";
                    break;
                case "P":
                    docStatusDesc = "Pending Print";
                    break;
                case "V":
                    docStatusDesc = "Voided";
                    break;
                case "R":
                    docStatusDesc = "Credit Hold";
                    break;
                case "C":
                    docStatusDesc = "Closed";
                    break;
                case "B":
                    docStatusDesc = "Balanced";
                    break;
                case "S":
                    docStatusDesc = "Scheduled";
                    break;
                case "E":
                    docStatusDesc = "Pending Email";
                    break;
                case "W":
                    docStatusDesc = "CC Hold";
                    break;
                case "Z":
                    docStatusDesc = "Reserved";
                    break;
                case "D":
                    docStatusDesc = "Pending Approval";
                    break;
                case "J":
                    docStatusDesc = "Rejected";
                    break;
                default:
                    docStatusDesc = "Invoiced";
                    break;
            }

            // A document with an empty reference number comes back as a node with no code or
            // caption.
            if (!string.IsNullOrEmpty(arRegister.RefNbr))
            {
                result.ItemCD = "II" + arRegister.RefNbr.Trim();
                // The caption starts with a short document type from GetFormattedPrintDocTypeFor,
                // for example "DRM" becomes "DM".
                result.Description = GetFormattedPrintDocTypeFor(arRegister.PrintDocType) + " " + arRegister.RefNbr.Trim() + " - " + docStatusDesc;
                result.InvoiceNbr = arRegister.RefNbr.Trim();  //Its InvoiceNbr is its own reference number
                result.InvoiceDocType = arRegister.DocType.Trim();
                result.ShipmentNbr = null;
                result.OrderNbr = null;
            }

            return result;
        }
		/// <summary>
		/// Shortens two print document type codes for tree captions: "DRM" becomes "DM" and "CRM"
		/// becomes "CM". A null code prints as "NULL". Any other code is returned unchanged.
		/// </summary>
		private string GetFormattedPrintDocTypeFor(string printDocType)
		{
			if (printDocType == null)
			{
				return "NULL";
			}

			if (printDocType == "DRM")
			{
				return "DM";
            }

			if (printDocType == "CRM")
			{
				return "CM";
            }

			return printDocType;
        }
        #endregion

        #region SMART PANEL

        /// <summary>
        /// Smart panel data: past lines for the item in SmartPanelHeader, optionally limited to its
        /// customer, one row per document. The current detail row's LineType picks the source. SO,
        /// shipment and receipt rows read SO lines; AR rows read invoice lines. With no current
        /// detail row, the panel is empty.
        /// </summary>
        protected virtual IEnumerable smartPanelGrid()
        {
            SmartpanelFilter panelFilter = SmartPanelHeader.Current;

            // The panel needs at least a customer or an item in its header. ViewInvItemHistory
            // always sets the item before opening it.
            if ((panelFilter != null && !panelFilter.CustomerID.HasValue && !panelFilter.InventoryID.HasValue) || isLicensed == false)
                yield break;

            LineDetails detailsLine = PrevItems.Current;
            if (detailsLine != null && (detailsLine.LineType == "SO" || detailsLine.LineType == "SH" || detailsLine.LineType == "PO"))
            {   //The line is either a so line or a sh line or a po line
                // Grouped by order number, so each order appears once. A null customer in the
                // header lists the item across all customers.
                foreach (var record in PXSelectJoinGroupBy<SOLine,
                    InnerJoin<SOOrder, On<SOOrder.orderNbr,Equal<SOLine.orderNbr>, And<SOOrder.orderType,Equal<SOLine.orderType>>>>,
                        Where<SOLine.inventoryID, Equal<Current<SmartpanelFilter.inventoryID>>,
                            And<Where<SOLine.customerID, Equal<Current<SmartpanelFilter.customerID>>,
                                Or<Current<SmartpanelFilter.customerID>, IsNull>>>>,
                                    Aggregate<
                                        GroupBy<SOOrder.orderNbr>>>.Select(this))
                {
                    SOLine line = record;
                    SOLine_Ext extension = PXCache<SOLine>.GetExtension<SOLine_Ext>(line);

                    InventoryItem item = PXSelect<InventoryItem, Where<InventoryItem.inventoryID, Equal<Required<InventoryItem.inventoryID>>>>.Select(this, line.InventoryID);

					if (item != null)
                        extension.ItemClassID = item.ItemClassID;

                    // These rows are mapped with LineType "SO", so the panel rows are all order
                    // lines even when the row that opened the panel came from a shipment or
                    // receipt.
                    yield return SOLineToLineDetailsSmartPanel(line, extension, item);
                }
            }
            else if (detailsLine != null && detailsLine.LineType == "AR")
            { 
                // AR-sourced history: invoice lines for the item, joined to their documents and
                // grouped so each reference number appears once.
                foreach (var record in PXSelectJoinGroupBy<ARTran,
                    InnerJoin<ARRegister, On<ARTran.refNbr,Equal<ARRegister.refNbr>, And<ARTran.tranType,Equal<ARRegister.docType>>>>,
                        Where<ARTran.inventoryID, Equal<Current<SmartpanelFilter.inventoryID>>,
                            And<Where<ARTran.customerID, Equal<Current<SmartpanelFilter.customerID>>,
                                Or<Current<SmartpanelFilter.customerID>, IsNull>>>>,
                                    Aggregate<
                                        GroupBy<ARTran.refNbr>>>.Select(this))
                {
                    ARTran line = record;

                    InventoryItem item = PXSelect<InventoryItem, Where<InventoryItem.inventoryID, Equal<Required<InventoryItem.inventoryID>>>>.Select(this, line.InventoryID);

					yield return ARTranToLineDetailsSmartPanel(line, item);
                }
            }
        }

        #endregion

        #region SMART PANEL ACTIONS

        #region Data Selecting Events

        /// <summary>
        /// Builds the one-row customer summary: balance, dates of the last order, invoice and
        /// payment, and sales for this year and last year. With no customer chosen, the single row
        /// is returned with its fields unset. With a failed license, the list is empty.
        /// </summary>
        protected virtual IEnumerable custInfoQuery()
        {
            List<CustomerInfo> returnData = new List<CustomerInfo>();
            
            if (isLicensed == false)
                return returnData;
            
            // The row is added to the result even when no customer is set, so the summary form
            // always has a record.
            CustomerInfo newRow = new CustomerInfo();
            CustomerFilter settings = CustFilter.Current;

            if (settings?.CustomerID != null)
            {
                // Balance & Open Orders
                ARBalances balanceInfo = PXSelectGroupBy<ARBalances, Where<ARBalances.customerID, Equal<Current<CustomerFilter.customerID>>>, Aggregate<GroupBy<ARBalances.customerID, Sum<ARBalances.currentBal, Sum<ARBalances.totalOpenOrders, Max<ARBalances.lastInvoiceDate>>>>>>.Select(this);
                // ARBalances is summed across all of the customer's balance rows. Only the current
                // balance is used.
                if (balanceInfo != null)
                {
                    newRow.Balance = balanceInfo.CurrentBal;
                }

                // Last Order Date
                SOOrder lastOrder = PXSelect<SOOrder, Where<SOOrder.customerID, Equal<Current<CustomerFilter.customerID>>>, OrderBy<Desc<SOOrder.orderDate>>>.SelectWindowed(this, 0, 1);
                // The order query is windowed to its first row, ordered by newest order date.
                if (lastOrder != null)
                {
                    newRow.LastOrdDate = lastOrder.OrderDate;
                }

                // Last Invoice Date                       
                ARRegister lastInvoice = PXSelect<ARRegister, Where<ARRegister.customerID, Equal<Current<CustomerFilter.customerID>>, And<ARRegister.docType, Equal<DocTypes.Invoice>>>, OrderBy<Desc<ARRegister.docDate>>>.SelectWindowed(this, 0, 1);
                // Only documents of type "INV" count as the last invoice.
                if (lastInvoice != null)
                {
                    newRow.LastInvDate = lastInvoice.DocDate;
                }

                // Last Payment Date
                ARPayment lastPayment = PXSelect<ARPayment, Where<ARPayment.customerID, Equal<Current<CustomerFilter.customerID>>, And<ARPayment.docType, Equal<DocTypes.Payment>>>, OrderBy<Desc<ARPayment.docDate>>>.SelectWindowed(this, 0, 1);
                // Only documents of type "PMT" count as the last payment.
                if (lastPayment != null)
                {
                    newRow.LastPmtDate = lastPayment.DocDate;
                }

                // Sales
                decimal lastYearSales = 0m; 
                // Both totals start at zero, so a customer with no history shows zero sales rather
                // than an empty field.
                decimal currYearSales = 0m;
				// Each by-period row is joined to the ARHistory row of its last activity period,
				// for the same account, subaccount, branch and customer.
				foreach (PXResult<BaseARHistoryByPeriod, ARHistory> line in PXSelectJoin<BaseARHistoryByPeriod, 
                        InnerJoin<ARHistory, On<BaseARHistoryByPeriod.accountID, Equal<ARHistory.accountID>, 
                                                And<BaseARHistoryByPeriod.customerID, Equal<ARHistory.customerID>, 
                                                    And<BaseARHistoryByPeriod.lastActivityPeriod, Equal<ARHistory.finPeriodID>, 
                                                        And<BaseARHistoryByPeriod.subID, Equal<ARHistory.subID>,
                                                            And<BaseARHistoryByPeriod.branchID, Equal<ARHistory.branchID>>>>>>>,
                                                                Where<ARHistory.customerID, Equal<Required<CustomerFilter.customerID>>>>.Select(this, settings.CustomerID))
                {
                    ARHistory history = line;
                    BaseARHistoryByPeriod historyByPeriod = line;
                    // Only rows whose own period equals their last activity period are summed, so
                    // an ARHistory row is counted for the period it was posted rather than for
                    // every later period that carries it forward.
                    if (IsPeriodWithinRange(history.FinPeriodID, System.DateTime.Today.AddYears(-1).Year) && (historyByPeriod.FinPeriodID == historyByPeriod.LastActivityPeriod))
                    {
                        lastYearSales += (decimal)history.FinPtdSales;
                    }
                    // The current-year test is separate from the last-year test. A period counts
                    // toward at most one of the two, because their years differ.
                    if (IsPeriodWithinRange(history.FinPeriodID, System.DateTime.Today.Year) && (historyByPeriod.FinPeriodID == historyByPeriod.LastActivityPeriod))
                    {
                        currYearSales += (decimal)history.FinPtdSales;
                    }
                }
                newRow.LastYRSales = lastYearSales;
                newRow.YTDSales = currYearSales;
            }

            returnData.Add(newRow);

            return returnData;
        }


        #endregion

        #region Event Handlers

        /// <summary>
        /// Runs the license check once per graph instance and stores the result in isLicensed. On
        /// failure, it clears the customer, shows an error on that field and disables it. On
        /// success, it removes any earlier error from the field.
        /// </summary>
        public virtual void CustomerFilter_RowSelected(PXCache sender, PXRowSelectedEventArgs e)
        {
            var row = e.Row as CustomerFilter;
            if (row == null)
                return;

            // Later RowSelected calls reuse the stored result and do not check again.
            if (!this.isLicensed.HasValue)
                this.isLicensed = PriveTix.CheckLicense(this, "CUSLAUN");

            // Clearing the customer uses SetValueExt, so CustomerID_FieldUpdated also runs and
            // resets the rest of the filter.
            if (isLicensed == false)
            {
                // clear the selector field if checking finds invalid key
                if (row.CustomerID.HasValue)
                    sender.SetValueExt<CustomerFilter.customerID>(row, null);

                // throw an exception to indicate there's a problem.
                sender.RaiseExceptionHandling<CustomerFilter.customerID>(
                    row,
                    null,
                    new PXSetPropertyException(
                            "No valid Customer Launch Pad license key was found, please correct.",
                            PXErrorLevel.Error));
            }
            else
            {
                // no licensing problems detected, so clear the exception if present.
                sender.RaiseExceptionHandling<CustomerFilter.customerID>(
                    row,
                    null,
                    null);
            }

            // disable the ui if the key is invalid
            PXUIFieldAttribute.SetEnabled<CustomerFilter.customerID>(sender, row, isLicensed ?? true);
        }
        /// <summary>
        /// A customer change resets every filter field that belongs to the previous customer and
        /// turns off "show all". The new customer's class is then copied in. When the customer is
        /// cleared, all graph caches are cleared as well.
        /// </summary>
        protected virtual void CustomerFilter_CustomerID_FieldUpdated(PXCache sender, PXFieldUpdatedEventArgs e)
        {
            if (e.Row == null) return;
            CustomerFilter row = (CustomerFilter)e.Row;
            // Clearing these fields prevents an order, shipment or invoice number of the old
            // customer from filtering the new one into an empty result.
            row.OrderNbr = null;
            row.ContactID = null;
            row.ShipmentNbr = null;
            row.CustomerClassID = null;
            row.InventoryID = null;
            row.InvoiceNbr = null;
			// Choosing a specific customer turns off "show all", which is the reverse of the
			// ShowAllCustomers handler below.
			row.ShowAllCustomers = false;

			// With a null CustomerID this finds nothing, and the class stays null.
			Customer customer = PXSelect<Customer, Where<Customer.bAccountID, Equal<Required<Customer.bAccountID>>>>.Select(this, row.CustomerID);
            if (customer != null)
            {
                row.CustomerClassID = customer.CustomerClassID;
            }

            // Clearing the graph also drops cached tree and line rows that belonged to the old
            // customer.
            if (row != null && row.CustomerID == null)
                this.Clear();
        }

        /// <summary>
        /// Turning on "show all" empties the customer field. The value is assigned directly, so the
        /// CustomerID update handler does not run and the other filter fields are kept.
        /// </summary>
        protected virtual void CustomerFilter_ShowAllCustomers_FieldUpdated(PXCache sender, PXFieldUpdatedEventArgs e)
        {
            if (e.Row == null) return;
            CustomerFilter row = (CustomerFilter)e.Row;

            if (row.ShowAllCustomers == true)
                row.CustomerID = null;
        }

        /// <summary>
        /// The start date defaults to the first of January of the current year, so the tree and
        /// lines open on year-to-date documents.
        /// </summary>
        protected virtual void CustomerFilter_StartDate_FieldDefaulting(PXCache sender, PXFieldDefaultingEventArgs e)
        {
            if (e.Row == null) return;

            e.NewValue = new System.DateTime(System.DateTime.Now.Year, 1, 1);
        }

        /// <summary>
        /// Computes the availability text for a detail row. Quantities are summed over all
        /// warehouses for the row's item and subitem; the subitem condition is dropped when the
        /// subitem feature is off. Example: sums of 12, 8 and 5 with unit EA at 2 decimal places
        /// give "On Hand 12.00 EA, Available 8.00 EA, Available for Shipping 5.00 EA".
        /// </summary>
        public virtual void LineDetails_ItemAvailability_FieldSelecting(PXCache sender, PXFieldSelectingEventArgs e)
        {
            // A null row gives an empty string rather than a null value.
            if (e.Row == null)
            {
                e.ReturnValue = string.Empty;
                return;
            }

            LineDetails row = (LineDetails)e.Row;

            // With no warehouse status rows, the sums come back empty and the text below is empty.
            INSiteStatus siteStatus = PXSelectGroupBy<INSiteStatus,
                Where<INSiteStatus.inventoryID, Equal<Required<INSiteStatus.inventoryID>>,
                    And<Where<INSiteStatus.subItemID, Equal<Required<INSiteStatus.subItemID>>,
                        Or<Not<FeatureInstalled<FeaturesSet.subItem>>>>>>,
                Aggregate<Sum<INSiteStatus.qtyOnHand, Sum<INSiteStatus.qtyAvail, Sum<INSiteStatus.qtyHardAvail>>>>>
                .Select(this, row.InventoryID, row.SubItemID);

            // The item is read only for its base unit, which follows every quantity in the text.
            InventoryItem item = PXSelect<InventoryItem, Where<InventoryItem.inventoryID, Equal<Required<InventoryItem.inventoryID>>>>.Select(this, row.InventoryID);

            // All three sums must have values. Otherwise the text stays empty instead of showing a
            // partial line.
            if (siteStatus != null && siteStatus.QtyOnHand.HasValue && siteStatus.QtyAvail.HasValue && siteStatus.QtyHardAvail.HasValue)
            {
                e.ReturnValue = "On Hand " + FormatQty(siteStatus.QtyOnHand) + " " + item.BaseUnit
                    + ", Available " + FormatQty(siteStatus.QtyAvail) + " " + item.BaseUnit
                    + ", Available for Shipping " + FormatQty(siteStatus.QtyHardAvail) + " " + item.BaseUnit;
            }
            else
            {
                e.ReturnValue = string.Empty;
            }
        }
		#endregion

        #region Other Methods
        /// <summary>
        /// Formats a quantity with the site's configured number of quantity decimals and thousands
        /// separators. Example: 1234.5 with 2 decimals gives "1,234.50" under a culture that uses
        /// commas. Null gives an empty string.
        /// </summary>
        protected virtual string FormatQty(decimal? value)
        {
            if (value.HasValue)
                return value.Value.ToString("N" + CommonSetupDecPl.Qty.ToString(), NumberFormatInfo.CurrentInfo);
            return string.Empty;
        }

        /// <summary>
        /// Maps an order line to a detail row tagged "SO". Item class, margin and margin percent
        /// come from the line extension, and the remaining fields come from the line itself. A null
        /// line gives an empty row with no LineType.
        /// </summary>
        private LineDetailsSmartPanel SOLineToLineDetailsSmartPanel(SOLine soLineRow, SOLine_Ext detailExt, InventoryItem item)
        {
            LineDetailsSmartPanel line = new LineDetailsSmartPanel();
            if (soLineRow != null)
            {
                line.LineType = "SO";
                line.LineNbr = soLineRow.LineNbr;
                line.BranchID = soLineRow.BranchID;
                line.CuryDiscAmt = soLineRow.CuryDiscAmt;
                line.CuryExtCost = soLineRow.CuryExtCost;
                line.CuryLineAmt = soLineRow.CuryLineAmt;
                line.CuryUnitCost = soLineRow.CuryUnitCost;
                line.CuryUnitPrice = soLineRow.CuryUnitPrice;
                line.CustomerID = soLineRow.CustomerID;
                line.Descr = soLineRow.TranDesc;
                line.DiscPct = soLineRow.DiscPct;
                line.InventoryID = soLineRow.InventoryID;
                // The tree and smart panel delegates set this extension value from the inventory
                // item just before the call. The item parameter itself is not read here.
                line.ItemClassID = detailExt.ItemClassID;
                line.Margin = detailExt.Margin;
                line.MarginPct = detailExt.MarginPct;
                line.OrderDate = soLineRow.OrderDate;
                line.OrderNbr = soLineRow.OrderNbr;
                line.OrderQty = soLineRow.OrderQty;
                line.OrderType = soLineRow.OrderType;
                line.Qty = soLineRow.Qty;
                line.SalesPersonID = soLineRow.SalesPersonID;
                line.ShipDate = soLineRow.ShipDate;
                line.ShippedQty = soLineRow.ShippedQty;
                line.SiteID = soLineRow.SiteID;
                line.SubItemID = soLineRow.SubItemID;
                line.UOM = soLineRow.UOM;
            }
            return line;
        }
        /// <summary>
        /// Maps an invoice line to a detail row tagged "AR". The reference number goes into
        /// OrderNbr, cost and margins are zero, and ship fields are null. A null line gives an
        /// empty row.
        /// </summary>
        private LineDetailsSmartPanel ARTranToLineDetailsSmartPanel(ARTran arTranRow, InventoryItem item)
        {
            LineDetailsSmartPanel line = new LineDetailsSmartPanel();
            if (arTranRow != null)
            {
                line.LineType = "AR";
                line.LineNbr = arTranRow.LineNbr;
                line.BranchID = arTranRow.BranchID;
                line.CuryDiscAmt = arTranRow.CuryDiscAmt;
                line.CuryExtCost = 0;
                // Line amount is taken from the transaction amount, and unit cost from the
                // transaction cost.
                line.CuryLineAmt = arTranRow.TranAmt;
                line.CuryUnitCost = arTranRow.TranCost;
                line.CuryUnitPrice = arTranRow.CuryUnitPrice;
                line.CustomerID = arTranRow.CustomerID;
                line.Descr = arTranRow.TranDesc;
                line.DiscPct = arTranRow.DiscPct;
                line.InventoryID = arTranRow.InventoryID;
                // Item class comes from the looked-up item and is null when the item was not
                // found.
                line.ItemClassID = item == null ? null : item.ItemClassID;
                line.Margin = 0;
                line.MarginPct = 0;
                line.OrderDate = arTranRow.TranDate;
                // The invoice number stored here lets prevItems recognise these rows as belonging
                // to the selected invoice.
                line.OrderNbr = arTranRow.RefNbr;
                line.OrderQty = arTranRow.Qty;
                line.OrderType = arTranRow.InvtDocType;
                line.Qty = arTranRow.Qty;
                line.SalesPersonID = arTranRow.SalesPersonID;
                line.ShipDate = null;
                line.ShippedQty = null;
                line.SiteID = arTranRow.SiteID;
                line.SubItemID = arTranRow.SubItemID;
                line.UOM = arTranRow.UOM;
            }
            return line;
        }

        /// <summary>
        /// Maps a shipment line to a detail row tagged "SH". Amounts and quantities come from the
        /// shipment line; branch, discount amount and salesperson come from the originating order
        /// line.
        /// </summary>
        private LineDetailsSmartPanel SOShipLineToLineDetailsSmartPanel(SOShipLine soShipLineRow, SOLine soLineRow, InventoryItem item)
        {
            LineDetailsSmartPanel line = new LineDetailsSmartPanel();
            if (soShipLineRow != null)
            {
                // LineType "SH" leads smartPanelGrid to the order-line history of the item.
                line.LineType = "SH";
                line.LineNbr = soShipLineRow.LineNbr;
                line.BranchID = soLineRow.BranchID;
                line.CuryDiscAmt = soLineRow.CuryDiscAmt;
                line.CuryExtCost = 0;
                // Line amount and unit values come from the shipment line, not the order line, so
                // they reflect what was shipped.
                line.CuryLineAmt = soShipLineRow.LineAmt;

                line.CuryUnitCost = soShipLineRow.ExtCost;
                line.CuryUnitPrice = soShipLineRow.UnitPrice;
                line.CustomerID = soShipLineRow.CustomerID;
                line.Descr = soShipLineRow.TranDesc;
                line.DiscPct = soShipLineRow.DiscPct;
                line.InventoryID = soShipLineRow.InventoryID;
                line.ItemClassID = item == null ? null : item.ItemClassID;
                line.Margin = 0;
                line.MarginPct = 0;
                line.OrderDate = soShipLineRow.TranDate;
                // The shipment number is stored as OrderNbr, which is what prevItems compares
                // against the selected shipment node.
                line.OrderNbr = soShipLineRow.ShipmentNbr;
                line.OrderQty = soShipLineRow.Qty;
                line.OrderType = null;
                line.Qty = soShipLineRow.Qty;
                line.SalesPersonID = soLineRow.SalesPersonID;
                line.ShipDate = soShipLineRow.ShipDate;
                line.ShippedQty = soShipLineRow.ShippedQty;
                line.SiteID = soShipLineRow.SiteID;
                line.SubItemID = soShipLineRow.SubItemID;
                line.UOM = soShipLineRow.UOM;
            }
            return line;
        }
        /// <summary>
        /// Maps an order line split tied to a PO receipt to a detail row tagged "PO". The split
        /// supplies quantity, item, warehouse and receipt number; the order line supplies price,
        /// customer, branch and ship data.
        /// </summary>
        private LineDetailsSmartPanel POReceiptLineToLineDetailsSmartPanel(SOLineSplit soLineSplitRow, SOLine soLineRow, InventoryItem item)
        {
            LineDetailsSmartPanel line = new LineDetailsSmartPanel();
            if (soLineSplitRow != null)
            {
                line.LineType = "PO";
                line.LineNbr = soLineSplitRow.LineNbr;
                line.BranchID = soLineRow.BranchID;
                line.CuryDiscAmt = null;
                line.CuryExtCost = 0;
                // Amount is the order line's unit price times the split quantity. For example,
                // 12.50 × 4 gives 50.00, and a null in either value gives null.
                line.CuryLineAmt = soLineRow.UnitPrice * soLineSplitRow.Qty;
                line.CuryUnitCost = null;
                line.CuryUnitPrice = soLineRow.UnitPrice;
                line.CustomerID = soLineRow.CustomerID;
                line.Descr = soLineRow.TranDesc;
                line.DiscPct = null;
                line.InventoryID = soLineSplitRow.InventoryID;
                line.ItemClassID = item == null ? null : item.ItemClassID;
                line.Margin = 0;
                line.MarginPct = 0;
                line.OrderDate = soLineSplitRow.TranDate;
                // The receipt number goes into OrderNbr so the cache check in prevItems matches
                // the selected receipt node.
                line.OrderNbr = soLineSplitRow.POReceiptNbr;
                line.OrderQty = soLineSplitRow.Qty;
                line.OrderType = null;
                line.Qty = soLineSplitRow.Qty;
                line.SalesPersonID = soLineRow.SalesPersonID;
                line.ShipDate = soLineRow.ShipDate;
                line.ShippedQty = soLineRow.ShippedQty;
                line.SiteID = soLineSplitRow.SiteID;
                line.SubItemID = soLineSplitRow.SubItemID;
                line.UOM = soLineSplitRow.UOM;
            }
            return line;
        }

        /// <summary>
        /// The object returned is a LineDetailsSmartPanel stored as LineDetails.
        /// </summary>
        private LineDetails SOLineToLineDetails(SOLine soLineRow, SOLine_Ext detailExt, InventoryItem item)
        {
            // Returns the smart-panel row unchanged as its base type, so the lines grid and the
            // popup share one mapping.
            return SOLineToLineDetailsSmartPanel(soLineRow, detailExt, item);
        }
        /// <summary>
        /// Same reuse of the shipment-line mapping for the LineDetails type.
        /// </summary>
        private LineDetails SOShipLineToLineDetails(SOShipLine soShipLineRow, SOLine soLineRow, InventoryItem item)
        {
            return SOShipLineToLineDetailsSmartPanel(soShipLineRow, soLineRow, item);
        }
        /// <summary>
        /// Same reuse of the invoice-line mapping for the LineDetails type.
        /// </summary>
        private LineDetails ARTranToLineDetails(ARTran arTranRow, InventoryItem item)
        {
            return ARTranToLineDetailsSmartPanel(arTranRow, item);
        }


		#region Action Execution

		/// <summary>
		/// Opens the item-history popup for the current detail row's item, limited to the filter's
		/// customer when one is set. With no current row or no item, nothing is shown.
		/// </summary>
		[PXButton(CommitChanges = true)]
		[PXUIField(DisplayName = "View Item History", Enabled = true, MapEnableRights = PXCacheRights.Select, MapViewRights = PXCacheRights.Select)]
		public virtual IEnumerable ViewInvItemHistory(PXAdapter adapter)
		{
			// Clearing the header first means the popup never shows the item of a previous call.
			SmartPanelHeader.Cache.Clear();

			if (PrevItems.Current != null && PrevItems.Current.InventoryID.HasValue)
			{
				SmartpanelFilter filter = new SmartpanelFilter();
				filter.InventoryID = PrevItems.Current.InventoryID;
				// A null customer here means the popup lists history across all customers.
				filter.CustomerID = CustFilter.Current.CustomerID;
				filter = SmartPanelHeader.Insert(filter);
				// AskExt shows the SmartPanelGrid dialog. The action returns the same result
				// whatever the user answers.
				if (filter != null && SmartPanelGrid.AskExt() == WebDialogResult.OK)
				{
					return adapter.Get();
				}
			}
            return adapter.Get();
		}

		#endregion
		#region Cmd Handlers

        /// <summary>
        /// Opens the inventory summary enquiry in a new window, pre-filtered to the current detail
        /// row's item. Without a current row or item, it does nothing.
        /// </summary>
        [PXUIField(DisplayName = "View Inventory Summary", Enabled = true, MapEnableRights = PXCacheRights.Select, MapViewRights = PXCacheRights.Select)]
        [PXButton(CommitChanges = true)]
        public virtual IEnumerable ViewInvSummary(PXAdapter adapter)
        {
            if (this.PrevItems.Current != null && PrevItems.Current.InventoryID.HasValue)
            {
                InventorySummaryEnq sumEnqGraph = PXGraph.CreateInstance<InventorySummaryEnq>();
                PX.Objects.IN.InventorySummaryEnqFilter summaryFilter = new PX.Objects.IN.InventorySummaryEnqFilter();
                summaryFilter.InventoryID = PrevItems.Current.InventoryID;
                // The filter is inserted into the target graph so the enquiry opens already
                // showing that item.
                summaryFilter = sumEnqGraph.Filter.Insert(summaryFilter);
                // The redirect is signalled by throwing, so no code after this line runs on this
                // path.
                throw new PXRedirectRequiredException(sumEnqGraph, null) { Mode = PXBaseRedirectException.WindowMode.NewWindow };
            }
            return adapter.Get();
        }

        /// <summary>
        /// Creates a sales order from the ticked detail rows, or adds them to the order this screen
        /// was opened from. Each selected item becomes one new line with default values.
        /// </summary>
        [PXButton(CommitChanges = true)]
        [PXUIField(DisplayName = "Quick SO Creation", Enabled = true, MapEnableRights = PXCacheRights.Select, MapViewRights = PXCacheRights.Select)]
        public virtual IEnumerable NewOrder(PXAdapter adapter)
        {
            CustomerFilter settings = CustFilter.Current;
            // A customer is needed only for a new order. When an existing order is the target, its
            // own customer is used.
            if ((settings == null || settings.CustomerID == null)
                && TriggeredFromSO.Current == null)
                throw new PXException("A Customer ID must be indicated");

            List<LineDetails> addedItems = new List<LineDetails>(); 

            // Only rows in the PrevItems cache can be ticked, which is why prevItems inserts every
            // row it returns.
            foreach(LineDetails iLine in PrevItems.Cache.Inserted)
            {
                if(iLine.Selected==true)
                    addedItems.Add(iLine);
            }
            
            // Each selected item is added once with default values, however many of its lines were
            // ticked. Lines with no item add nothing.
            List<int?> addedInventory = addedItems.Where(i => i.InventoryID != null).Select(i => i.InventoryID).Distinct().ToList();

            // When nothing with an item is ticked, the action ends without creating or changing
            // any order.
            if (addedInventory.Count > 0)
            {
                SOOrderEntry eOrder = PXGraph.CreateInstance<SOOrderEntry>();

                if (TriggeredFromSO.Current == null)
                { 
                    // The new order is inserted with defaults first, and the customer is set
                    // through Update so the order graph's customer defaulting runs.
                    SOOrder order = eOrder.Document.Insert();
                    order.CustomerID = settings.CustomerID;
                    order = eOrder.Document.Update(order);
                    foreach(int? item in addedInventory)
                    {
                        SOLine line = new SOLine();
                        line.InventoryID = item;
                        // Each insert lets the order graph default price, unit and warehouse for
                        // the item.
                        line = eOrder.Transactions.Insert(line);
                    }

                    // The new order is not saved here. It opens in a new window for the user to
                    // review and save.
                    throw new PXRedirectRequiredException(eOrder, null) { Mode = PXBaseRedirectException.WindowMode.NewWindow };
                }
                else
                {   //This was triggered from the SO Entry Screen
                    // The target order is found by number and type, taken from the bridge row. If
                    // it no longer exists, nothing is added.
                    eOrder.Document.Current = eOrder.Document.Search<SOOrder.orderNbr>(TriggeredFromSO.Current.OrderNbr, TriggeredFromSO.Current.OrderType);
                    
                    if (eOrder.Document.Current != null)
                    {
                        // Lines may be added only while the order is Open or on Hold. Any other
                        // status raises an error before a line is inserted.
                        if (eOrder.Document.Current.Status != SOOrderStatus.Open &&
                            eOrder.Document.Current.Status != SOOrderStatus.Hold)
                        {
                            throw new PXException("Records can only be inserted in open Sales Orders");
                        }

                        foreach (int? item in addedInventory)
                        {
                            SOLine line = new SOLine();
                            line.InventoryID = item;
                            line = eOrder.Transactions.Insert(line);
                        }

                        // Unlike a new order, the existing order is saved immediately and the user
                        // stays on this screen.
                        eOrder.Actions.PressSave();
                    }
                }
            }

            return adapter.Get();
        }

        /// <summary>
        /// Opens the document behind the selected tree node in a new window. Shipment number is
        /// checked first, then order number, then invoice number, because shipment nodes carry an
        /// order number too. A node the search cannot find leaves the user where they are.
        /// </summary>
        [PXButton(CommitChanges = true)]
        [PXUIField(DisplayName = "View Source", Enabled = true, MapEnableRights = PXCacheRights.Select, MapViewRights = PXCacheRights.Select)]
        public virtual IEnumerable openDoc(PXAdapter adapter)
        {
            if (TreeViewDataSource.Current == null)
                return adapter.Get();

            TreeViewItem item = TreeViewDataSource.Current;

            if (item.ShipmentNbr != null)
            {
                // ShipmentSource, set when the shipment node was built, decides between the SO
                // shipment screen and the PO receipt screen.
                if (item.ShipmentSource == "SOSHIPMENT")
                {//Redirect to the Shipping Document,not Invoice, not Sales Order
                    SOShipmentEntry graph = PXGraph.CreateInstance<SOShipmentEntry>();
                    graph.Document.Current = graph.Document.Search<SOShipment.shipmentNbr>(item.ShipmentNbr);
                    if (graph.Document.Current != null)
                        throw new PXRedirectRequiredException(graph, null ) { Mode = PXBaseRedirectException.WindowMode.NewWindow };
                }
                else if (item.ShipmentSource == "PORECEIPT")
                {//Redirect to PO Receipt,not Invoice, not Sales Order
                    POReceiptEntry graph = PXGraph.CreateInstance<POReceiptEntry>();
                    graph.Document.Current = graph.Document.Search<POReceipt.receiptNbr>(item.ShipmentNbr);
                    if (graph.Document.Current != null)
                        throw new PXRedirectRequiredException(graph, null ) { Mode = PXBaseRedirectException.WindowMode.NewWindow };
                }
            }
            else if (item.OrderNbr != null)
            {
                // Order nodes are searched by both number and type, since order numbers can repeat
                // across order types.
                SOOrderEntry graph = PXGraph.CreateInstance<SOOrderEntry>();
                graph.Document.Current = graph.Document.Search<SOOrder.orderNbr>(item.OrderNbr, item.OrderType);

                if (graph.Document.Current != null)
                    throw new PXRedirectRequiredException(graph, null) { Mode = PXBaseRedirectException.WindowMode.NewWindow };
            }
            else if (item.InvoiceNbr != null)
            {
                // The AR invoice screen is tried first. If it finds nothing, the SO invoice screen
                // is tried with the same keys.
                ARInvoiceEntry arInvoiceEntry = PXGraph.CreateInstance<ARInvoiceEntry>();
                arInvoiceEntry.Document.Current = arInvoiceEntry.Document.Search<ARInvoice.refNbr>(item.InvoiceNbr, item.InvoiceDocType);
                if (arInvoiceEntry.Document.Current != null)
                    throw new PXRedirectRequiredException(arInvoiceEntry, null) { Mode = PXBaseRedirectException.WindowMode.NewWindow };

                SOInvoiceEntry soInvoiceEntry = PXGraph.CreateInstance<SOInvoiceEntry>();
                soInvoiceEntry.Document.Current = soInvoiceEntry.Document.Search<ARInvoice.refNbr>(item.InvoiceNbr, item.InvoiceDocType);
                if (soInvoiceEntry.Document.Current != null)
                    throw new PXRedirectRequiredException(soInvoiceEntry, null) { Mode = PXBaseRedirectException.WindowMode.NewWindow };
            }

            // Reached for the root node, or when no target document was found.
            return adapter.Get();
        }

        [PXButton(CommitChanges = true)]
        [PXUIField(DisplayName = "Duplicate Order", Enabled = true, MapEnableRights = PXCacheRights.Select, MapViewRights = PXCacheRights.Select)]
        public virtual IEnumerable copyOrder(PXAdapter adapter)
        {
            
            // Copies only the lines of an order node into a new order for the filter's customer,
            // or for the order's own customer when the filter shows all customers.
            // Each line keeps its item, warehouse, quantity and unit. Branch comes from the new
            // order header.
            if (this.TreeViewDataSource.Current != null )
            {//Will only work on orders, No shipments or invoices
                // Shipment nodes also carry OrderNbr, so requiring an empty ShipmentNbr keeps them
                // out.
                if(TreeViewDataSource.Current.OrderNbr != null && TreeViewDataSource.Current.ShipmentNbr == null)
                {
                    CustomerFilter settings = CustFilter.Current;
                    SOOrderEntry eOrder = PXGraph.CreateInstance<SOOrderEntry>();

                    // The new order is inserted before the source is looked up, and stays the
                    // current document of the graph.
                    SOOrder order = eOrder.Document.Insert();
                    SOOrder source = eOrder.Document.Search<SOOrder.orderNbr>(TreeViewDataSource.Current.OrderNbr, TreeViewDataSource.Current.OrderType);
                    order.CustomerID = settings.CustomerID ?? source?.CustomerID;
                    order = eOrder.Document.Update(order);

                    // PrevItems.Select runs prevItems, which returns the selected order's lines
                    // from the cache or from a fresh query.
                    foreach (LineDetails detail in PrevItems.Select())
                    {
                        SOLine line = new SOLine();
                        // Taken from the new order's current header, which the earlier Update left
                        // current.
                        line.BranchID = eOrder.Document.Current.BranchID;
                        line.InventoryID = detail.InventoryID;
                        line.SiteID = detail.SiteID;
                        line.OrderQty = detail.OrderQty;
                        line.UOM = detail.UOM;
                        line = eOrder.Transactions.Insert(line);
                    }
                    // The copy is not saved. It opens in a new window for review.
                    throw new PXRedirectRequiredException(eOrder, null) { Mode = PXBaseRedirectException.WindowMode.NewWindow };
                }
            }

            // Nodes that are not orders, and the case with no selection, return without any
            // change.
            return adapter.Get();

        }

        /// <summary>
        /// Opens the customer screen for the customer on the current detail row, not the filter's
        /// customer, so it also works when all customers are shown.
        /// </summary>
        [PXButton(CommitChanges = true)]
        [PXUIField(DisplayName = "View Customer", MapEnableRights = PXCacheRights.Select, MapViewRights = PXCacheRights.Select)]
        public virtual void viewCustomer()
        {
            // With no current detail row there is no customer to open, so the action does nothing.
            if (PrevItems.Current == null)
                return;

            CustomerMaint custEntryGraph = PXGraph.CreateInstance<CustomerMaint>();
            custEntryGraph.BAccount.Current = custEntryGraph.BAccount.Search<Customer.bAccountID>(PrevItems.Current.CustomerID);

            // A customer ID that is not found leaves the user on this screen without a message.
            if (custEntryGraph.BAccount.Current != null)
                throw new PXRedirectRequiredException(custEntryGraph, false, "Customer") { Mode = PXBaseRedirectException.WindowMode.NewWindow };
        }
        #endregion
        #endregion
        #endregion
    }
}
