// Stand-in of the host framework (PX.Objects.IN), written for this project: stock items, item
// classes and warehouse quantities with the members that src/ uses, and the stock items and
// inventory summary screens.
using PX.Data;

namespace PX.Objects.IN
{
    #region Rows

    public class InventoryItem : IBqlTable
    {
        [PXInt(IsKey = true)]
        public virtual int? InventoryID { get; set; }
        public abstract class inventoryID : IBqlField { }

        public virtual string InventoryCD { get; set; }
        public abstract class inventoryCD : IBqlField { }

        public virtual int? ItemClassID { get; set; }
        public abstract class itemClassID : IBqlField { }

        public virtual string BaseUnit { get; set; }
    }

    public class INItemClass : IBqlTable
    {
        [PXInt(IsKey = true)]
        public virtual int? ItemClassID { get; set; }
        public abstract class itemClassID : IBqlField { }

        public virtual string ItemClassCD { get; set; }
        public abstract class itemClassCD : IBqlField { }

        public virtual string Descr { get; set; }
        public abstract class descr : IBqlField { }
    }

    /// <summary>Quantities of an item (and subitem) in one warehouse.</summary>
    public class INSiteStatus : IBqlTable
    {
        public virtual int? InventoryID { get; set; }
        public abstract class inventoryID : IBqlField { }

        public virtual int? SubItemID { get; set; }
        public abstract class subItemID : IBqlField { }

        public virtual decimal? QtyOnHand { get; set; }
        public abstract class qtyOnHand : IBqlField { }

        public virtual decimal? QtyAvail { get; set; }
        public abstract class qtyAvail : IBqlField { }

        public virtual decimal? QtyHardAvail { get; set; }
        public abstract class qtyHardAvail : IBqlField { }
    }

    public class InventorySummaryEnqFilter : IBqlTable
    {
        public virtual int? InventoryID { get; set; }
    }

    #endregion

    #region Attributes and screens

    /// <summary>
    /// Both attributes add nothing to PXEntityAttribute in this stub, so they behave alike. In
    /// Acumatica, InventoryAttribute hides items by status that AnyInventoryAttribute still lists.
    /// </summary>
    public class InventoryAttribute : PXEntityAttribute { }

    public class AnyInventoryAttribute : PXEntityAttribute { }

    public class InventoryItemMaint : PXGraph<InventoryItemMaint>
    {
        public PXSelect<InventoryItem> Item;
        public PXAction<InventoryItem> inquiry;
    }

    public class InventorySummaryEnq : PXGraph<InventorySummaryEnq>
    {
        public PXFilter<InventorySummaryEnqFilter> Filter;
    }

    #endregion
}
