/*
 * Header record for a panel that narrows data to one item and one customer. Both fields are
 * unbound integers that store IDs while showing codes through their lookup attributes.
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
using CR = PX.Objects.CR;
using SO = PX.Objects.SO;
using CM = PX.Objects.CM;
using PX.Objects.CA;
using PX.Common.Extensions;
using PX.Objects.Common.Extensions;

namespace MellaTia
{
	[Serializable]
  [PXCacheName("Smart Panel Filter")]
  public class SmartpanelFilter : IBqlTable
	{
		#region InventoryID
		public abstract class inventoryID : PX.Data.IBqlField
		{
		}
		protected int? _InventoryID;
		/// <summary>
		/// The item lookup is disabled, so the inventory ID can only be set from code and the user
		/// can't edit it.
		/// </summary>
		[Inventory(DisplayName = "Inventory ID", Enabled = false)]
		public virtual int? InventoryID
		{
			get
			{
				return this._InventoryID;
			}
			set
			{
				this._InventoryID = value;
			}
		}
		#endregion

		#region CustomerID
		public abstract class customerID : PX.Data.IBqlField
		{
		}
		protected int? _CustomerID;
		/// <summary>
		/// CustomerActive limits the lookup to active customers and shows the account name as the
		/// description. Filterable allows filtering inside the lookup, and TabOrder 2 sets where
		/// the field falls in keyboard navigation.
		/// </summary>
		[CustomerActive(DisplayName = "Customer ID", DescriptionField = typeof(PX.Objects.AR.Customer.acctName), Filterable = true, TabOrder = 2)]
		public virtual int? CustomerID
		{
			get
			{
				return this._CustomerID;
			}
			set
			{
				this._CustomerID = value;
			}
		}
		#endregion
	}
}
