// Stand-in of the host framework (PX.Objects.SO), written for this project: sales orders, lines,
// shipments and splits with the members that src/ uses, and the sales order, shipment and SO invoice
// screens.
using System;
using System.Linq;
using PX.Data;
using PX.Objects.AR;
using PX.Objects.GL;

namespace PX.Objects.SO
{
    #region Rows

    public class SOOrder : IBqlTable
    {
        [PXString(2, IsKey = true)]
        [PXDefault("SO")]
        public virtual string OrderType { get; set; }
        public abstract class orderType : IBqlField { }

        /// <summary>
        /// In this stub the order number carries only this fixed default and no numbering
        /// attribute. In Acumatica, the order type's numbering sequence replaces the placeholder
        /// with a real number when the order is saved.
        /// </summary>
        [PXString(15, IsKey = true)]
        [PXDefault("<NEW>")]
        public virtual string OrderNbr { get; set; }
        public abstract class orderNbr : IBqlField { }

        public virtual int? CustomerID { get; set; }
        public abstract class customerID : IBqlField { }

        [PXDefault(typeof(AccessInfo.businessDate))]
        public virtual DateTime? OrderDate { get; set; }
        public abstract class orderDate : IBqlField { }

        [PXDefault(typeof(AccessInfo.branchID))]
        public virtual int? BranchID { get; set; }
        public abstract class branchID : IBqlField { }

        [PXDefault(SOOrderStatus.Hold)]
        public virtual string Status { get; set; }
        public virtual int? CustomerLocationID { get; set; }
        public virtual int? ProjectID { get; set; }
    }

    public class SOLine : IBqlTable
    {
        [PXString(2, IsKey = true)]
        [PXDefault(typeof(SOOrder.orderType))]
        public virtual string OrderType { get; set; }
        public abstract class orderType : IBqlField { }

        [PXString(15, IsKey = true)]
        [PXDefault(typeof(SOOrder.orderNbr))]
        public virtual string OrderNbr { get; set; }
        public abstract class orderNbr : IBqlField { }

        [PXInt(IsKey = true)]
        public virtual int? LineNbr { get; set; }
        public abstract class lineNbr : IBqlField { }

        [PXDefault(typeof(SOOrder.customerID))]
        public virtual int? CustomerID { get; set; }
        public abstract class customerID : IBqlField { }

        [PXDefault(typeof(SOOrder.branchID))]
        public virtual int? BranchID { get; set; }

        public virtual int? InventoryID { get; set; }
        public abstract class inventoryID : IBqlField { }

        public virtual decimal? CuryLineAmt { get; set; }
        public abstract class curyLineAmt : IBqlField { }

        public virtual decimal? CuryExtCost { get; set; }
        public abstract class curyExtCost : IBqlField { }

        public virtual decimal? OrderQty { get; set; }

        /// <summary>The same value as OrderQty.</summary>
        public virtual decimal? Qty
        {
            get => OrderQty;
            set => OrderQty = value;
        }

        public virtual decimal? CuryDiscAmt { get; set; }
        public virtual decimal? CuryUnitCost { get; set; }
        public virtual decimal? CuryUnitPrice { get; set; }
        public virtual decimal? UnitPrice { get; set; }
        public virtual string TranDesc { get; set; }
        public virtual decimal? DiscPct { get; set; }
        public virtual DateTime? OrderDate { get; set; }
        public virtual int? SalesPersonID { get; set; }
        public virtual DateTime? ShipDate { get; set; }
        public virtual decimal? ShippedQty { get; set; }
        public virtual int? SiteID { get; set; }
        public virtual int? SubItemID { get; set; }
        public virtual string UOM { get; set; }
    }

    /// <summary>Links an order to a shipment (or PO receipt) and to the invoice billed for it.</summary>
    public class SOOrderShipment : IBqlTable
    {
        public virtual string OrderType { get; set; }
        public abstract class orderType : IBqlField { }

        public virtual string OrderNbr { get; set; }
        public abstract class orderNbr : IBqlField { }

        public virtual string ShipmentType { get; set; }
        public abstract class shipmentType : IBqlField { }

        public virtual string ShipmentNbr { get; set; }
        public abstract class shipmentNbr : IBqlField { }

        public virtual int? CustomerID { get; set; }
        public abstract class customerID : IBqlField { }

        public virtual string InvoiceType { get; set; }
        public abstract class invoiceType : IBqlField { }

        public virtual string InvoiceNbr { get; set; }
        public abstract class invoiceNbr : IBqlField { }
    }

    public class SOShipment : IBqlTable
    {
        [PXString(15, IsKey = true)]
        public virtual string ShipmentNbr { get; set; }
        public abstract class shipmentNbr : IBqlField { }

        public virtual string ShipmentType { get; set; }
        public abstract class shipmentType : IBqlField { }

        public virtual string Status { get; set; }
    }

    public class SOShipLine : IBqlTable
    {
        public virtual string ShipmentNbr { get; set; }
        public abstract class shipmentNbr : IBqlField { }

        public virtual string OrigOrderType { get; set; }
        public abstract class origOrderType : IBqlField { }

        public virtual string OrigOrderNbr { get; set; }
        public abstract class origOrderNbr : IBqlField { }

        public virtual int? OrigLineNbr { get; set; }
        public abstract class origLineNbr : IBqlField { }

        public virtual int? LineNbr { get; set; }
        public virtual decimal? LineAmt { get; set; }
        public virtual decimal? ExtCost { get; set; }
        public virtual decimal? UnitPrice { get; set; }
        public virtual int? CustomerID { get; set; }
        public virtual string TranDesc { get; set; }
        public virtual decimal? DiscPct { get; set; }
        public virtual int? InventoryID { get; set; }
        public virtual DateTime? TranDate { get; set; }
        public virtual decimal? Qty { get; set; }
        public virtual DateTime? ShipDate { get; set; }
        public virtual decimal? ShippedQty { get; set; }
        public virtual int? SiteID { get; set; }
        public virtual int? SubItemID { get; set; }
        public virtual string UOM { get; set; }
    }

    public class SOLineSplit : IBqlTable
    {
        public virtual string OrderType { get; set; }
        public abstract class orderType : IBqlField { }

        public virtual string OrderNbr { get; set; }
        public abstract class orderNbr : IBqlField { }

        public virtual int? LineNbr { get; set; }
        public abstract class lineNbr : IBqlField { }

        public virtual string POReceiptNbr { get; set; }
        public abstract class pOReceiptNbr : IBqlField { }

        public virtual decimal? Qty { get; set; }
        public virtual int? InventoryID { get; set; }
        public virtual DateTime? TranDate { get; set; }
        public virtual int? SiteID { get; set; }
        public virtual int? SubItemID { get; set; }
        public virtual string UOM { get; set; }
    }

    public static class SOOrderStatus
    {
        public const string Open = "N";
        public const string Hold = "H";
    }

    public class SO
    {
        /// <summary>An order number field: a lookup over the search it is given.</summary>
        public class RefNbrAttribute : PXSelectorAttribute
        {
            public RefNbrAttribute(Type search) : base(search) { }
        }
    }

    #endregion

    #region Screens

    public class SOOrderEntry : PXGraph<SOOrderEntry>
    {
        public PXSelect<SOOrder> Document;
        public PXSelect<SOLine, Where<SOLine.orderType, Equal<Current<SOOrder.orderType>>, And<SOLine.orderNbr, Equal<Current<SOOrder.orderNbr>>>>> Transactions;
        public PXAction<SOOrder> inquiry;

        /// <summary>A new line takes the number after the order's last one, saved or not.</summary>
        protected virtual void SOLine_LineNbr_FieldDefaulting(PXCache sender, PXFieldDefaultingEventArgs e)
        {
            e.NewValue = Transactions.Select().Select(result => ((SOLine)result).LineNbr ?? 0)
                .Concat(sender.Inserted.Cast<SOLine>().Select(line => line.LineNbr ?? 0))
                .DefaultIfEmpty(0).Max() + 1;
        }
    }

    public class SOShipmentEntry : PXGraph<SOShipmentEntry>
    {
        public PXSelect<SOShipment> Document;
    }

    public class SOInvoiceEntry : PXGraph<SOInvoiceEntry>
    {
        public PXSelect<ARInvoice, Where<ARInvoice.origModule, Equal<BatchModule.moduleSO>>> Document;
    }

    #endregion
}
