/*
 * Describes one node of a tree display that links an item code and description to related sales
 * order, shipment and invoice references. ItemCD is the only key, so rows with the same code merge
 * into one cached record. Every field is unbound. Shipment and invoice references sit beside the
 * order reference on the same row, each as plain text with no lookups. The class holds no logic of
 * its own.
 */
using System;
using PX.Data;

namespace MellaTia
{
	[Serializable]
  [PXCacheName("Tree View Item")]
  public class TreeViewItem : IBqlTable
	{
		#region ItemCD
		public abstract class itemCD : PX.Data.IBqlField
		{
		}
		protected string _ItemCD;
		/// <summary>
		/// ItemCD is the sole key and is limited to 10 characters. PXDefault with no value makes it
		/// required, so a row saved without a code fails the default check.
		/// </summary>
		[PXString(10, IsUnicode = true, IsKey = true)]
		[PXUIField(DisplayName = "Item CD")]
		[PXDefault]
		public virtual string ItemCD
		{
			get
			{
				return this._ItemCD;
			}
			set
			{
				this._ItemCD = value;
			}
		}
		#endregion

		#region Description
		public abstract class description : PX.Data.IBqlField
		{
		}
		protected string _Description;
		/// <summary>
		/// Description is also required through PXDefault and holds up to 50 characters.
		/// </summary>
		[PXString(50, IsUnicode = true)]
		[PXUIField(DisplayName = "Description")]
		[PXDefault]
		public virtual string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				this._Description = value;
			}
		}
		#endregion

		#region OrderNbr
		public abstract class orderNbr : PX.Data.IBqlField
		{
		}
		protected string _OrderNbr;
		[PXString(15, IsUnicode = true)]
		[PXUIField(DisplayName = "Order Nbr")]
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

		#region OrderType
		public abstract class orderType : PX.Data.IBqlField
		{
		}
		protected string _OrderType;
		[PXString(2)]
		[PXUIField(DisplayName = "Order Type")]
		public virtual string OrderType
		{
			get
			{
				return this._OrderType;
			}
			set
			{
				this._OrderType = value;
			}
		}
		#endregion

		#region ShipmentNbr
		public abstract class shipmentNbr : PX.Data.IBqlField
		{
		}
		protected string _ShipmentNbr;
		[PXString(15, IsUnicode = true)]
		[PXUIField(DisplayName = "Shipment Nbr")]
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

		#region ShipmentSource
		public abstract class shipmentSource : PX.Data.IBqlField
		{
		}
		protected string _ShipmentSource;
		/// <summary>
		/// ShipmentSource has no UI field attribute, so it gets no caption and is not set up for
		/// display like the other fields.
		/// </summary>
		[PXString(15, IsUnicode = true)]
		public virtual string ShipmentSource
		{
			get
			{
				return this._ShipmentSource;
			}
			set
			{
				this._ShipmentSource = value;
			}
		}
		#endregion

		#region InvoiceNbr
		public abstract class invoiceNbr : PX.Data.IBqlField
		{
		}
		protected string _InvoiceNbr;
		[PXString(15, IsUnicode = true)]
		[PXUIField(DisplayName = "Invoice Nbr")]
		public virtual string InvoiceNbr
		{
			get
			{
				return this._InvoiceNbr;
			}
			set
			{
				this._InvoiceNbr = value;
			}
		}
		#endregion

		#region InvoiceDocType
		public abstract class invoiceDocType : PX.Data.IBqlField
		{
		}
		protected string _InvoiceDocType;
		/// <summary>
		/// The invoice document type, like the order type, is a 2-character non-Unicode code stored
		/// separately from its 15-character number.
		/// </summary>
		[PXString(2)]
		[PXUIField(DisplayName = "Invoice Doc Type")]
		public virtual string InvoiceDocType
		{
			get
			{
				return this._InvoiceDocType;
			}
			set
			{
				this._InvoiceDocType = value;
			}
		}
		#endregion

	}
}
