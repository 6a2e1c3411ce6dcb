/*
 * Unbound, read-only record of a customer's summary figures: last order, payment and invoice
 * dates, open balance, and sales for this year and last year. Every field is disabled in the UI,
 * so the values are only ever set from code.
 */
using System;
using PX.Data;

namespace MellaTia;

[Serializable]
[PXCacheName("Customer Info")]
public class CustomerInfo : IBqlTable
{
  #region LastOrdDate

  [PXDate]
  [PXUIField(DisplayName = "Last Order Date", Enabled = false)]
  [PXDefault]
  public virtual DateTime? LastOrdDate { get; set; }
  public abstract class lastOrdDate : IBqlField { }
  #endregion
  #region LastPmtDate

  [PXDate]
  [PXUIField(DisplayName = "Last Pmt Date", Enabled = false)]
  [PXDefault]
  public virtual DateTime? LastPmtDate { get; set; }
  public abstract class lastPmtDate : IBqlField { }
  #endregion
  #region LastInvDate

  [PXDate]
  [PXUIField(DisplayName = "Last Invc Date", Enabled = false)]
  [PXDefault]
  public virtual DateTime? LastInvDate { get; set; }
  public abstract class lastInvDate : IBqlField { }
  #endregion
  #region Balance

  /// <summary>
  /// Balance and the two sales totals are decimals rounded to two places; their value-less defaults
  /// leave them empty until assigned.
  /// </summary>
  [PXDecimal(2)]
  [PXUIField(DisplayName = "Balance", Enabled = false)]
  [PXDefault]
  public virtual decimal? Balance { get; set; }
  public abstract class balance : IBqlField { }


  #endregion
  #region YTDSales

  [PXDecimal(2)]
  [PXUIField(DisplayName = "YTD Sales", Enabled = false)]
  [PXDefault]
  public virtual decimal? YTDSales { get; set; }
  public abstract class yTDSales : IBqlField { }


  #endregion

  #region LastYRSales

  [PXDecimal(2)]
  [PXUIField(DisplayName = "Last YR Sales", Enabled = false)]
  [PXDefault]
  public virtual decimal? LastYRSales { get; set; }
  public abstract class lastYRSales : IBqlField { }


  #endregion
}
