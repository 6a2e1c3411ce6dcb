/*
 * Virtual row for a grid of document lines, with no backing table. The composite key of order
 * type, order number and line number identifies each row in the cache. Most fields are plain
 * copies of order line data. Margin and MarginPct are computed by formulas from CuryLineAmt and
 * CuryExtCost, so those two must be filled for margins to be meaningful.
 */
using System;
using PX.Data;
using PX.Objects.AR;
using PX.Objects.CS;
using PX.Objects.GL;
using PX.Objects.IN;

namespace MellaTia;

[PXVirtual]
public class LineDetails : IBqlTable
{
  #region Selected
  /// <summary>
  /// Checkbox used to mark rows in the grid; it has no default, so it starts null.
  /// </summary>
  [PXBool]
  [PXUIField(DisplayName = "Selected")]
  public virtual bool? Selected { get; set; }
  public abstract class selected : IBqlField { }
  #endregion

  #region LineType
  protected string _LineType;
  /// <summary>
  /// Two-character fixed-width code, hidden and read-only.
  /// </summary>
  [PXString(2, IsFixed = true)]
  [PXUIField(DisplayName = "Line Type", Visible = false, Enabled = false)]
  public virtual string LineType
  {
    get { return _LineType; }
    set { _LineType = value; }
  }
  public abstract class lineType : IBqlField { }

  #endregion

  #region BranchID
  protected int? _BranchID;
  [Branch]
  public virtual int? BranchID
  {
    get { return _BranchID; }
    set { _BranchID = value; }
  }

  public abstract class branchID : IBqlField { }
  #endregion

  #region CustomerID
  protected int? _CustomerID;
  /// <summary>
  /// Stores the integer account ID while the UI shows the customer's account code.
  /// </summary>
  [PXInt]
  [PXSelector(typeof(Customer.bAccountID), SubstituteKey = typeof(Customer.acctCD))]
  public virtual int? CustomerID { get { return _CustomerID; } set { _CustomerID = value; } }
  public abstract class customerID : IBqlField { }
  #endregion

  #region OrderType
  protected string _OrderType;

  /// <summary>
  /// First part of the three-field key; rows matching on order type, order number and line number
  /// are treated by the cache as the same record.
  /// </summary>
  [PXString(2, IsKey = true, IsFixed = true)]
  [PXUIField(DisplayName = "Doc Type", Visible = false, Enabled = false)]
  public virtual string OrderType
  {
    get { return _OrderType; }
    set { _OrderType = value; }
  }
  public abstract class orderType : IBqlField { }
  #endregion

  #region OrderNbr
  protected string _OrderNbr;

  [PXString(15, IsKey = true)]
  [PXUIField(DisplayName = "Doc Nbr.")]
  public virtual string OrderNbr { get { return _OrderNbr; } set { _OrderNbr = value; } }
  public abstract class orderNbr : IBqlField { }
  #endregion

  #region LineNbr
  protected int? _LineNbr;
  /// <summary>
  /// Last part of the key, telling apart lines of one document.
  /// </summary>
  [PXInt(IsKey = true)]
  [PXUIField(DisplayName = "Line Nbr")]
  public virtual int? LineNbr
  {
    get { return _LineNbr; }
    set { _LineNbr = value; }
  }
  public abstract class lineNbr : IBqlField { }
  #endregion

  #region InventoryID
  protected int? _InventoryID;
  /// <summary>
  /// Shows the inventory code in place of the stored integer ID.
  /// </summary>
  [PXInt]
  [PXUIField(DisplayName = "Item")]
  [PXSelector(typeof(InventoryItem.inventoryID), SubstituteKey = typeof(InventoryItem.inventoryCD))]
  public virtual int? InventoryID { get { return _InventoryID; } set { _InventoryID = value; } }
  public abstract class inventoryID : IBqlField { }
  #endregion

  #region SiteID
  protected int? _SiteID;
  [PXInt]
  [PXUIField(DisplayName = "Site ID")]
  public virtual int? SiteID { get { return _SiteID; } set { _SiteID = value; } }
  public abstract class siteID : IBqlField { }
  #endregion

  #region Descr
  protected string _Descr;

  [PXString()]
  [PXUIField(DisplayName = "Description")]
  public virtual string Descr { get { return _Descr; } set { _Descr = value; } }
  public abstract class descr : IBqlField { }
  #endregion

  #region ItemClassID
  protected Int32? _ItemClassID;
  /// <summary>
  /// Shows the item class code in place of the stored ID.
  /// </summary>
  [PXInt]
  [PXUIField(DisplayName = "Item Class")]
  [PXSelector(typeof(INItemClass.itemClassID), SubstituteKey = typeof(INItemClass.itemClassCD))]
  public virtual Int32? ItemClassID { get { return _ItemClassID; } set { _ItemClassID = value; } }
  public abstract class itemClassID : PX.Data.IBqlField { }
  #endregion

  #region SubItemID
  protected Int32? _SubItemID;
  [PXInt]
  [PXUIField(DisplayName = "SubItem ID")]
  public virtual Int32? SubItemID { get { return _SubItemID; } set { _SubItemID = value; } }

  public abstract class subItemID : IBqlField { }
  #endregion

  #region OrderDate
  protected DateTime? _OrderDate;
  [PXDate]
  [PXUIField(DisplayName = "Doc Date")]
  public virtual DateTime? OrderDate { get { return _OrderDate; } set { _OrderDate = value; } }
  public abstract class orderDate : IBqlField { }
  #endregion

  #region CuryUnitPrice
  protected decimal? _CuryUnitPrice;

  [PXDecimal]
  [PXUIField(DisplayName = "Unit Price", Visibility = PXUIVisibility.SelectorVisible)]
  public virtual decimal? CuryUnitPrice
  {
    get { return _CuryUnitPrice; }
    set { _CuryUnitPrice = value; }
  }
  public abstract class curyUnitPrice : IBqlField { }
  #endregion

  #region OrderQty
  protected decimal? _OrderQty;

  /// <summary>
  /// Backing field is shared with the Qty property below.
  /// </summary>
  [PXDBDecimal]
  [PXUIField(DisplayName = "Quantity")]
  public virtual decimal? OrderQty
  {
    get { return _OrderQty; }
    set { _OrderQty = value; }
  }

  /// <summary>
  /// Alias with no attributes, so it is not a cache field; reading or writing it uses the same
  /// backing value as OrderQty, e.g. setting Qty to 5 makes OrderQty 5.
  /// </summary>
  public virtual decimal? Qty
  {
    get
    {
      return _OrderQty;
    }
    set
    {
      _OrderQty = value;
    }
  }
  public abstract class orderQty : IBqlField { }
  #endregion

  #region UOM
  protected string _UOM;
  [PXString(6)]
  [PXUIField(DisplayName = "UOM")]
  public virtual string UOM
  {
    get { return _UOM; }
    set { _UOM = value; }
  }
  public abstract class uOM : IBqlField { }
  #endregion

  #region DiscPct
  protected Decimal? _DiscPct;
  /// <summary>
  /// Six decimal places of precision.
  /// </summary>
  [PXDBDecimal(6)]
  [PXUIField(DisplayName = "Discount Percent")]
  public virtual Decimal? DiscPct { get { return _DiscPct; } set { _DiscPct = value; } }
  public abstract class discPct : IBqlField { }
  #endregion

  #region CuryDiscAmt
  protected decimal? _CuryDiscAmt;
  [PXDecimal]
  [PXUIField(DisplayName = "Discount Amount")]
  public virtual decimal? CuryDiscAmt
  {
    get { return _CuryDiscAmt; }
    set { _CuryDiscAmt = value; }
  }
  public abstract class curyDiscAmt : IBqlField { }
  #endregion

  #region CuryLineAmt
  protected decimal? _CuryLineAmt;

  [PXDecimal]
  [PXUIField(DisplayName = "Ext. Price")]
  public virtual decimal? CuryLineAmt
  {
    get { return _CuryLineAmt; }
    set { _CuryLineAmt = value; }
  }
  public abstract class curyLineAmt : IBqlField { }
  #endregion

  #region CuryUnitCost
  protected decimal? _CuryUnitCost;
  [PXDecimal]
  [PXUIField(DisplayName = "Unit Cost")]
  public virtual decimal? CuryUnitCost
  {
    get { return _CuryUnitCost; }
    set { _CuryUnitCost = value; }
  }
  public abstract class curyUnitCost : IBqlField { }
  #endregion

  #region CuryExtCost
  protected decimal? _CuryExtCost;
  [PXDecimal]
  [PXUIField(DisplayName = "Extended Cost")]
  public virtual decimal? CuryExtCost
  {
    get { return _CuryExtCost; }
    set { _CuryExtCost = value; }
  }
  public abstract class curyExtCost : IBqlField { }
  #endregion

  #region Margin

  /// <summary>
  /// Recomputed whenever CuryLineAmt or CuryExtCost changes: e.g. line amount 200 and extended cost
  /// 150 give 50. Starts at 0.
  /// </summary>
  [PXDecimal(4)]
  [PXUIField(DisplayName = "Margin")]
  [PXFormula(typeof(Sub<curyLineAmt, curyExtCost>))]
  [PXDefault(TypeCode.Decimal, "0.0")]
  public virtual decimal? Margin { get; set; }
  public abstract class margin : IBqlField { }
  #endregion

  #region MarginPct

  /// <summary>
  /// When the line amount is zero or negative the result is 0, which avoids division by zero;
  /// otherwise it is (amount - cost) / amount * 100, e.g. 200 and 150 give 50 / 200 * 100 = 25.
  /// </summary>
  [PXDecimal(4)]
  [PXUIField(DisplayName = "Margin Percent")]
  [PXFormula(typeof(Switch<
                    Case<Where<curyLineAmt, LessEqual<decimal0>>,
                    decimal0>, Mult<
                    Div<
                    Sub<curyLineAmt, curyExtCost>,
                    curyLineAmt>,
                    decimal100>>))]
  [PXDefault(TypeCode.Decimal, "0.0")]
  public virtual decimal? MarginPct { get; set; }
  public abstract class marginPct : IBqlField { }
  #endregion

  #region ShipDate
  protected DateTime? _ShipDate;
  [PXDate]
  [PXUIField(DisplayName = "Ship Date", Visibility = PXUIVisibility.SelectorVisible)]
  public virtual DateTime? ShipDate
  {
    get { return _ShipDate; }
    set { _ShipDate = value; }
  }
  public abstract class shipDate : IBqlField { }
  #endregion

  #region ShippedQty
  protected decimal? _ShippedQty;

  [PXDecimal]
  [PXUIField(DisplayName = "Qty. On Shipments")]
  public virtual decimal? ShippedQty
  {
    get { return _ShippedQty; }
    set { _ShippedQty = value; }
  }
  public abstract class shippedQty : IBqlField { }
  #endregion

  #region SalesPersonID
  protected Int32? _SalesPersonID;
  /// <summary>
  /// Shows the salesperson code in place of the stored ID.
  /// </summary>
  [PXInt]
  [PXSelector(typeof(SalesPerson.salesPersonID), SubstituteKey = typeof(SalesPerson.salesPersonCD))]
  [PXUIField(DisplayName = "Salesperson ID")]
  public virtual Int32? SalesPersonID { get { return _SalesPersonID; } set { _SalesPersonID = value; } }
  public abstract class salesPersonID : IBqlField { }
  #endregion

  #region ItemAvailability

  /// <summary>
  /// Read-only text of unbounded length, filled from code.
  /// </summary>
  [PXString(IsUnicode = true)]
  [PXUIField(DisplayName = "Item Availability", Enabled = false)]
  public virtual string ItemAvailability
  {
    get;
    set;
  }
  public abstract class itemAvailability : IBqlField { }
  #endregion
}
