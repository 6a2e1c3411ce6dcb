/*
 * Holds an order type and order number pair as an unbound record with no key and no UI captions.
 * The order type is limited to 2 characters and the order number to 15. The class carries no logic
 * of its own.
 */
using System;
using PX.Data;

namespace MellaTia
{
	[Serializable]
  [PXCacheName("SO Order Bridge")]
	public class SOOrderBridge: IBqlTable
	{
		#region OrderNbr
		public abstract class orderNbr : PX.Data.IBqlField
		{
		}
		protected string _OrderNbr;
		[PXString(15)]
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

	}
}
