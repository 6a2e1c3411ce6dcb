/*
 * Extends the sales order line cache with unbound fields: a selection flag, item class, shipment
 * number, an availability text, and a margin amount and percentage. PXFormula recomputes both
 * margins from the line amount and extended cost whenever either value changes on the line.
 */
using System;

using PX.Objects.IN;
using PX.Objects.AR;
using PX.Objects.SO;
using PX.Objects.PO;
using PX.Objects.EP;
using PX.Objects.CS;
using PX.Objects.DR;
using PX.Objects.CM;

using PX.Common;
using PX.Data;

namespace MellaTia
{
	public class SOLine_Ext : PXCacheExtension<PX.Objects.SO.SOLine>
	{
		#region Selected
		/// <summary>
		/// Selected here uses PXBool rather than a bound flag, so it is never saved with the line.
		/// It only marks lines in memory and defaults to false.
		/// </summary>
		public abstract class selected : PX.Data.IBqlField
		{
		}
		/// <summary>
		/// Selection of the item to be added to SO line
		/// </summary>
		[PXBool]
		[PXDefault(false, PersistingCheck = PXPersistingCheck.Nothing)]
		[PXUIField(DisplayName = "Selected")]
		public virtual bool? Selected {get;set;}
		#endregion

		#region ItemClassID
		public abstract class itemClassID : PX.Data.IBqlField
		{
		}
		[PXInt()]
		[PXDimensionSelector("INITEMCLASS", typeof(Search<INItemClass.itemClassID>), typeof(INItemClass.itemClassCD), DescriptionField = typeof(INItemClass.descr))]
		[PXUIField(DisplayName = "Item Class ID")]
		public virtual int? ItemClassID { get; set; }
		#endregion		
		
		#region ShipmentNbr
		public abstract class shipmentNbr : PX.Data.IBqlField
		{
		}
		[PXString(15, IsUnicode = true)]
		[PXUIField(DisplayName = "Shipment Nbr.")]
		[PXSelector(typeof(Search<PX.Objects.SO.SOOrderShipment.shipmentNbr>)
			, typeof(PX.Objects.SO.SOShipment.shipmentNbr), typeof(PX.Objects.SO.SOOrderShipment.orderNbr), typeof(PX.Objects.SO.SOOrderShipment.customerID), DirtyRead = true)]
		public virtual string ShipmentNbr
		{ get; set; }
		#endregion	
		
		#region ItemAvailability
		public abstract class itemAvailability : PX.Data.IBqlField
		{
		}
		/// <summary>
		/// Read-only text with no length limit declared.
		/// </summary>
		[PXString(IsUnicode=true)]
		[PXUIField(DisplayName = "Item Availability", Enabled = false)]
		public virtual string ItemAvailability
		{ get; set; }
		#endregion

		#region Margin
		public abstract class margin : PX.Data.IBqlField
		{ }
		/// <summary>
		/// Margin = CuryLineAmt − CuryExtCost, for example 100 − 60 = 40. It is kept to four
		/// decimals and defaults to 0.
		/// </summary>
		[PXDecimal(4)]
		[PXUIField(DisplayName = "Margin")]
		[PXFormula(typeof(Sub<SOLine.curyLineAmt, SOLine.curyExtCost>))]
		[PXDefault(TypeCode.Decimal, "0.0")]
		public virtual decimal? Margin { get; set; }
		#endregion

		#region MarginPct
		public abstract class marginPct : PX.Data.IBqlField
		{ }
		/// <summary>
		/// When the line amount is zero or negative the percentage is forced to 0, which also
		/// avoids dividing by zero. Otherwise (100 − 60) / 100 × 100 gives 40.
		/// </summary>
		[PXDecimal(4)]
		[PXUIField(DisplayName = "Margin Percent")]
		[PXFormula(typeof(Switch<Case<Where<PX.Objects.SO.SOLine.curyLineAmt, LessEqual<decimal0>>, decimal0>, Mult<Div<Sub<SOLine.curyLineAmt, SOLine.curyExtCost>, SOLine.curyLineAmt>, decimal100>>))]
		[PXDefault(TypeCode.Decimal, "0.0")]
		public virtual decimal? MarginPct { get; set; }
		#endregion
	}
}
