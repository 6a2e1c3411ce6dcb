/*
 * Holds one grid row for an item a customer bought before. It ties the item to an earlier sales
 * order and shipment, with dates and quantities, and carries read-only purchase figures: last
 * purchase date, total previous quantity, availability, last price, last cost and last quantity.
 * An editable quantity and a Selected check box sit beside them. Counter is the only key, so the
 * cache tells rows apart by it alone. Only Selected and Counter use database-bound attributes and
 * every other field is unbound. The class holds no logic, so every value is set from outside.
 */
using System;
using PX.Common;
using PX.Data;
using PX.Objects.GL;
using PX.Objects.CS;
using PX.Objects.AR;
using PX.Objects.CR;
using PX.Objects.IN;
using PX.Objects.EP;
using PX.TM;
using PX.Objects.CM.Extensions;
using PX.Objects.CS.Services;

namespace MellaTia
{
	[Serializable]
  [PXCacheName("Previous Item")]
  public class PreviousItems : IBqlTable
	{
		#region Selected
		/// <summary>
		/// Selected is a stored flag. Its PXDefault of false means a new row starts unchecked, and
		/// PersistingCheck.Nothing means saving never rejects the row for an empty flag.
		/// </summary>
		public abstract class selected : PX.Data.IBqlField
		{
		}
		protected bool? _Selected;
		/// <summary>
		/// Selection of the item to be added to SO line
		/// </summary>
		[PXDBBool]
		[PXDefault(false, PersistingCheck = PXPersistingCheck.Nothing)]
		[PXUIField(DisplayName = "Selected")]
		public virtual bool? Selected {get;set;}
		#endregion

		#region Counter
		public abstract class counter : PX.Data.IBqlField
		{
		}
		protected int? _Counter;
		/// <summary>
		/// Counter is the sole key, so two rows given the same Counter collapse into one cached
		/// record. Each row added needs a distinct value, for example a running number 1, 2, 3.
		/// </summary>
		[PXDBInt(IsKey = true)]
		public virtual int? Counter
		{
			get
			{
				return this._Counter;
			}
			set
			{
				this._Counter = value;
			}
		}
		#endregion

		#region OrderNbr
		public abstract class orderNbr : PX.Data.IBqlField
		{
		}
		protected string _OrderNbr;
		/// <summary>
		/// The mask upper-cases input and accepts up to 15 characters of any kind, matching the
		/// declared string length. The RefNbr attribute adds a lookup over sales order numbers.
		/// </summary>
		[PXString(15, IsUnicode = true, InputMask = ">CCCCCCCCCCCCCCC")]
		[PXUIField(DisplayName = "Order Nbr.", Visibility = PXUIVisibility.SelectorVisible)]
		[PX.Objects.SO.SO.RefNbr(typeof(Search<PX.Objects.SO.SOOrder.orderNbr>))]
		public virtual string OrderNbr
		{
			get
			{
				return this._OrderNbr;
			}
			set
			{
				this._OrderNbr = value;
			}
		}
		#endregion

		#region ShipmentNbr
		public abstract class shipmentNbr : PX.Data.IBqlField
		{
		}
		protected string _ShipmentNbr;
		/// <summary>
		/// The selector looks up shipment numbers from order-to-shipment links and shows shipment
		/// number, order number and customer as columns. DirtyRead lets the lookup also list
		/// records that are in the cache but not yet saved.
		/// </summary>
		[PXString(15, IsUnicode = true)]
		[PXUIField(DisplayName = "Shipment Nbr.")]
		[PXSelector(typeof(Search<PX.Objects.SO.SOOrderShipment.shipmentNbr>)
			, typeof(PX.Objects.SO.SOShipment.shipmentNbr), typeof(PX.Objects.SO.SOOrderShipment.orderNbr), typeof(PX.Objects.SO.SOOrderShipment.customerID), DirtyRead = true)]
		public virtual string ShipmentNbr
		{
			get
			{
				return this._ShipmentNbr;
			}
			set
			{
				this._ShipmentNbr = value;
			}
		}
		#endregion

		#region ItemID
		public abstract class itemID : PX.Data.IBqlField
		{
		}
		protected int? _ItemID;
		/// <summary>
		/// The Inventory attribute provides the item lookup, storing the integer item ID while the
		/// user sees and types the item code.
		/// </summary>
		[Inventory(DisplayName = "Inventory ID")]
		public virtual int? ItemID
		{
			get
			{
				return this._ItemID;
			}
			set
			{
				this._ItemID = value;
			}
		}
		#endregion

		#region ItemClassID
		/// <summary>
		/// The dimension selector uses the INITEMCLASS segmented key, stores the integer class ID,
		/// and shows the class code and description.
		/// </summary>
		public abstract class itemClassID : PX.Data.IBqlField
		{
		}
		protected int? _ItemClassID;
		/// <summary>
		/// Identifier of the <see cref="INItemClass">Item Class</see> to which the item belongs.
		/// </summary>
		[PXInt()]
		[PXDimensionSelector("INITEMCLASS", typeof(Search<INItemClass.itemClassID>), typeof(INItemClass.itemClassCD), DescriptionField = typeof(INItemClass.descr))]
		[PXUIField(DisplayName = "Item Class ID")]
		public virtual int? ItemClassID
		{
			get
			{
				return this._ItemClassID;
			}
			set
			{
				this._ItemClassID = value;
			}
		}
		#endregion

		#region LineNbr
		public abstract class lineNbr : PX.Data.IBqlField
		{
		}
		protected int? _LineNbr;
		/// <summary>
		/// LineNbr is a plain unbound number and not part of the key, so two rows may share it;
		/// only Counter must differ.
		/// </summary>
		[PXInt()]
		[PXUIField(DisplayName = "Line Nbr")]
		public virtual int? LineNbr
		{
			get
			{
				return this._LineNbr;
			}
			set
			{
				this._LineNbr = value;
			}
		}
		#endregion

		#region OrderDate
		public abstract class orderDate : PX.Data.IBqlField
		{
		}
		protected DateTime? _OrderDate;
		[PXDate()]
		[PXUIField(DisplayName = "Order Date")]
		public virtual DateTime? OrderDate
		{
			get
			{
				return this._OrderDate;
			}
			set
			{
				this._OrderDate = value;
			}
		}
		#endregion

		#region OrderQty
		public abstract class orderQty : PX.Data.IBqlField
		{
		}
		protected decimal? _OrderQty;
		/// <summary>
		/// Quantities here and in the fields below are declared with two decimal places.
		/// </summary>
		[PXDecimal(2)]
		[PXUIField(DisplayName = "Ordered Qty")]
		public virtual decimal? OrderQty
		{
			get
			{
				return this._OrderQty;
			}
			set
			{
				this._OrderQty = value;
			}
		}
		#endregion

		#region ShipDate
		public abstract class shipDate : PX.Data.IBqlField
		{
		}
		protected DateTime? _ShipDate;
		[PXDate()]
		[PXUIField(DisplayName = "Ship Date")]
		public virtual DateTime? ShipDate
		{
			get
			{
				return this._ShipDate;
			}
			set
			{
				this._ShipDate = value;
			}
		}
		#endregion

		#region ShippedQty
		public abstract class shippedQty : PX.Data.IBqlField
		{
		}
		protected decimal? _ShippedQty;
		[PXDecimal(2)]
		[PXUIField(DisplayName = "Shipped Qty")]
		public virtual decimal? ShippedQty
		{
			get
			{
				return this._ShippedQty;
			}
			set
			{
				this._ShippedQty = value;
			}
		}
		#endregion

		#region UOM
		public abstract class uOM : PX.Data.IBqlField
		{
		}
		protected string _UOM;
		[PXString]
		[PXUIField(DisplayName = "UOM")]
		public virtual string UOM
		{
			get
			{
				return this._UOM;
			}
			set
			{
				this._UOM = value;
			}
		}
		#endregion

		#region LastOrdDate
		public abstract class lastOrdDate : PX.Data.IBqlField
		{
		}
		protected DateTime? _LastOrdDate;
		/// <summary>
		/// Enabled = false on this field and the next five (TotQtyPrev, QtyAvail, LastPrice,
		/// LastCost, LastQty) makes them read-only in the UI. The order, shipment, item and date
		/// fields above stay editable.
		/// </summary>
		[PXDate()]
		[PXUIField(DisplayName = "Last Purchased", Enabled = false)]
		public virtual DateTime? LastOrdDate
		{
			get
			{
				return this._LastOrdDate;
			}
			set
			{
				this._LastOrdDate = value;
			}
		}
		#endregion

		#region TotQtyPrev
		public abstract class totQtyPrev : PX.Data.IBqlField
		{
		}
		protected decimal? _TotQtyPrev;
		[PXDecimal(2)]
		[PXUIField(DisplayName = "Tot Prev Qty", Enabled = false)]
		public virtual decimal? TotQtyPrev
		{
			get
			{
				return this._TotQtyPrev;
			}
			set
			{
				this._TotQtyPrev = value;
			}
		}
		#endregion

		#region QtyAvail
		public abstract class qtyAvail : PX.Data.IBqlField
		{
		}
		protected decimal? _QtyAvail;
		[PXDecimal(2)]
		[PXUIField(DisplayName = "Qty Avail", Enabled = false)]
		public virtual decimal? QtyAvail
		{
			get
			{
				return this._QtyAvail;
			}
			set
			{
				this._QtyAvail = value;
			}
		}
		#endregion

		#region LastPrice
		public abstract class lastPrice : PX.Data.IBqlField
		{
		}
		protected decimal? _LastPrice;
		[PXDecimal(2)]
		[PXUIField(DisplayName = "Last Price", Enabled = false)]
		public virtual decimal? LastPrice
		{
			get
			{
				return this._LastPrice;
			}
			set
			{
				this._LastPrice = value;
			}
		}
		#endregion

		#region LastCost
		public abstract class lastCost : PX.Data.IBqlField
		{
		}
		protected decimal? _LastCost;
		[PXDecimal(2)]
		[PXUIField(DisplayName = "Last Cost", Enabled = false)]
		public virtual decimal? LastCost
		{
			get
			{
				return this._LastCost;
			}
			set
			{
				this._LastCost = value;
			}
		}
		#endregion

		#region LastQty
		public abstract class lastQty : PX.Data.IBqlField
		{
		}
		protected decimal? _LastQty;
		[PXDecimal(2)]
		[PXUIField(DisplayName = "Last Qty", Enabled = false)]
		public virtual decimal? LastQty
		{
			get
			{
				return this._LastQty;
			}
			set
			{
				this._LastQty = value;
			}
		}
		#endregion

		#region QtyToOrder
		public abstract class qtyToOrder : PX.Data.IBqlField
		{
		}
		protected decimal? _QtyToOrder;
		/// <summary>
		/// Unlike the read-only figures just above it, this quantity has no Enabled = false and can
		/// be typed into. Its caption "Ord Qty" differs from OrderQty's "Ordered Qty".
		/// </summary>
		[PXDecimal(2)]
		[PXUIField(DisplayName = "Ord Qty")]
		public virtual decimal? QtyToOrder
		{
			get
			{
				return this._QtyToOrder;
			}
			set
			{
				this._QtyToOrder = value;
			}
		}
		#endregion


	}
}
