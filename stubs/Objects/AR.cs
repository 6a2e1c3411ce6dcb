// Stand-in of the host framework (PX.Objects.AR), written for this project: the receivables row types
// with the members that src/ uses, and the customers and AR invoice screens.
using System;
using PX.Data;
using PX.Objects.CR;
using PX.Objects.GL;

namespace PX.Objects.AR
{
    #region Rows

    public class Customer : BAccount
    {
        public virtual string CustomerClassID { get; set; }
    }

    public class CustomerClass : IBqlTable
    {
        [PXString(10, IsKey = true)]
        public virtual string CustomerClassID { get; set; }
        public abstract class customerClassID : IBqlField { }

        public virtual string Descr { get; set; }
        public abstract class descr : IBqlField { }
    }

    /// <summary>An AR document; its table also holds the ARInvoice and ARPayment rows.</summary>
    public class ARRegister : IBqlTable
    {
        [PXString(3, IsKey = true)]
        public virtual string DocType { get; set; }
        public abstract class docType : IBqlField { }

        [PXString(15, IsKey = true)]
        public virtual string RefNbr { get; set; }
        public abstract class refNbr : IBqlField { }

        public virtual int? CustomerID { get; set; }
        public abstract class customerID : IBqlField { }
        public abstract class customerID_Customer_acctName : IBqlField { }

        public virtual int? CustomerLocationID { get; set; }
        public abstract class customerLocationID : IBqlField { }

        public virtual string OrigModule { get; set; }
        public abstract class origModule : IBqlField { }

        public virtual DateTime? DocDate { get; set; }
        public abstract class docDate : IBqlField { }

        public virtual string Status { get; set; }
        public virtual string PrintDocType { get; set; }
    }

    /// <summary>Redeclares its key field classes, so a join with ARRegister tells the two apart.</summary>
    public class ARInvoice : ARRegister
    {
        public new abstract class docType : IBqlField { }
        public new abstract class refNbr : IBqlField { }

        public virtual string InvoiceNbr { get; set; }
        public abstract class invoiceNbr : IBqlField { }
    }

    public class ARPayment : ARRegister { }

    public class ARTran : IBqlTable
    {
        public virtual string TranType { get; set; }
        public abstract class tranType : IBqlField { }

        public virtual string RefNbr { get; set; }
        public abstract class refNbr : IBqlField { }

        public virtual int? CustomerID { get; set; }
        public abstract class customerID : IBqlField { }

        public virtual int? InventoryID { get; set; }
        public abstract class inventoryID : IBqlField { }

        public virtual DateTime? TranDate { get; set; }
        public abstract class tranDate : IBqlField { }

        public virtual string SOOrderType { get; set; }
        public abstract class sOOrderType : IBqlField { }

        public virtual string SOOrderNbr { get; set; }
        public abstract class sOOrderNbr : IBqlField { }

        public virtual int? SOOrderLineNbr { get; set; }
        public abstract class sOOrderLineNbr : IBqlField { }

        public virtual int? LineNbr { get; set; }
        public virtual int? BranchID { get; set; }
        public virtual decimal? CuryDiscAmt { get; set; }
        public virtual decimal? TranAmt { get; set; }
        public virtual decimal? TranCost { get; set; }
        public virtual decimal? CuryUnitPrice { get; set; }
        public virtual string TranDesc { get; set; }
        public virtual decimal? DiscPct { get; set; }
        public virtual decimal? Qty { get; set; }
        public virtual string InvtDocType { get; set; }
        public virtual int? SalesPersonID { get; set; }
        public virtual int? SiteID { get; set; }
        public virtual int? SubItemID { get; set; }
        public virtual string UOM { get; set; }
    }

    public class ARBalances : IBqlTable
    {
        public virtual int? CustomerID { get; set; }
        public abstract class customerID : IBqlField { }

        public virtual decimal? CurrentBal { get; set; }
        public abstract class currentBal : IBqlField { }

        public virtual decimal? TotalOpenOrders { get; set; }
        public abstract class totalOpenOrders : IBqlField { }

        public virtual DateTime? LastInvoiceDate { get; set; }
        public abstract class lastInvoiceDate : IBqlField { }
    }

    public class ARHistory : IBqlTable
    {
        public virtual int? BranchID { get; set; }
        public abstract class branchID : IBqlField { }

        public virtual int? AccountID { get; set; }
        public abstract class accountID : IBqlField { }

        public virtual int? SubID { get; set; }
        public abstract class subID : IBqlField { }

        public virtual int? CustomerID { get; set; }
        public abstract class customerID : IBqlField { }

        public virtual string FinPeriodID { get; set; }
        public abstract class finPeriodID : IBqlField { }

        public virtual decimal? FinPtdSales { get; set; }
    }

    public class BaseARHistoryByPeriod : IBqlTable
    {
        public virtual int? BranchID { get; set; }
        public abstract class branchID : IBqlField { }

        public virtual int? AccountID { get; set; }
        public abstract class accountID : IBqlField { }

        public virtual int? SubID { get; set; }
        public abstract class subID : IBqlField { }

        public virtual int? CustomerID { get; set; }
        public abstract class customerID : IBqlField { }

        public virtual string LastActivityPeriod { get; set; }
        public abstract class lastActivityPeriod : IBqlField { }

        public virtual string FinPeriodID { get; set; }
    }

    /// <summary>
    /// Only field classes are declared here, with no value properties, so a row of this type
    /// carries no data in this stub. In Acumatica, SalesPerson also holds SalesPersonID and
    /// SalesPersonCD values.
    /// </summary>
    public class SalesPerson : IBqlTable
    {
        public abstract class salesPersonID : IBqlField { }
        public abstract class salesPersonCD : IBqlField { }
    }

    #endregion

    #region Attributes and screens

    /// <summary>
    /// In this stub the attribute adds nothing to PXEntityAttribute. In Acumatica it is a customer
    /// lookup that lists only active customers.
    /// </summary>
    public class CustomerActiveAttribute : PXEntityAttribute { }

    public class CustomerMaint : PXGraph<CustomerMaint>
    {
        public PXSelect<Customer> BAccount;
        public PXAction<Customer> inquiry;
    }

    public class ARInvoiceEntry : PXGraph<ARInvoiceEntry>
    {
        public PXSelect<ARInvoice, Where<ARInvoice.origModule, Equal<BatchModule.moduleAR>>> Document;
    }

    #endregion
}
