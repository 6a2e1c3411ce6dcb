/*
 * Unbound filter record whose fields narrow the customer, contact, order, shipment, invoice, item
 * and date range used for lookups. The selected customer is the hub: the contact, order, shipment
 * and invoice selectors read it through Current<customerID> or WhereEqualNotNull and list every
 * matching document when it is empty. The shipment selector also reads the chosen order number, so
 * picking a customer first, then an order, narrows the choices step by step. The date pair bounds
 * a period, with the end defaulting to the business date.
 */
using System;
using PX.Data;
using PX.Objects.AR;
using PX.Objects.CR;
using PX.Objects.IN;
using PX.Objects.SO;

namespace MellaTia;

[Serializable]
[PXCacheName("Customer Filter")]
public class CustomerFilter : IBqlTable
{
  #region CustomerID

  /// <summary>
  /// Customer lookup limited to active customers and showing the account name as description; the
  /// other selectors depend on its current value.
  /// </summary>
  [CustomerActive(DisplayName = "Customer ID", Visibility = PXUIVisibility.SelectorVisible, DescriptionField = typeof(Customer.acctName), Filterable = true, TabOrder = 2)]
  public virtual int? CustomerID { get; set; }
  /// <summary>
  /// Nested BQL field type that lets queries such as Current&lt;customerID&gt; refer to this
  /// property.
  /// </summary>
  public abstract class customerID : IBqlField { }
  #endregion

  #region ShowAllCustomers

  /// <summary>
  /// Unbound flag that starts unchecked because of the default below.
  /// </summary>
  [PXBool]
  [PXDefault(false)]
  [PXUIField(DisplayName = "Show All Customers")]
  public virtual bool? ShowAllCustomers { get; set; }
  public abstract class showAllCustomers : IBqlField { }
  #endregion

  #region CustomerClassID

  /// <summary>
  /// Read-only in the UI; holds a class code of up to 10 characters, validated against customer
  /// classes.
  /// </summary>
  [PXString(10, IsUnicode = true)]
  [PXSelector(typeof(CustomerClass.customerClassID), DescriptionField = typeof(CustomerClass.descr), CacheGlobal = true)]
  [PXUIField(DisplayName = "Customer Class", Enabled = false)]
  public virtual string CustomerClassID { get; set; }
  public abstract class customerClassID : IBqlField { }
  #endregion

  #region ContactID

  /// <summary>
  /// Contacts are joined to their business account so the restrictors below can filter on account
  /// fields.
  /// </summary>
  [PXInt]
  [PXUIField(DisplayName = "Contact ID", Visibility = PXUIVisibility.SelectorVisible)]
  [PXSelector(typeof(Search2<Contact.contactID,
    InnerJoin<BAccount,
    On<BAccount.bAccountID, Equal<Contact.bAccountID>>>>),
    DescriptionField = typeof(Contact.displayName), Filterable = true, DirtyRead = true)]
  [PXRestrictor(typeof(
                Where<Contact.contactType, NotEqual<ContactTypesAttribute.bAccountProperty>,
                And<WhereEqualNotNull<BAccount.bAccountID, customerID>>>), "")]
  [PXRestrictor(typeof(Where<Contact.isActive, Equal<True>>), "", typeof(Contact.displayName))]
  public virtual Int32? ContactID { get; set; }
  public abstract class contactID : PX.Data.IBqlField { }
  #endregion

  #region OrderNbr

  /// <summary>
  /// The mask uppercases input and allows up to 15 characters. The selector lists orders of the
  /// current customer, or every order when no customer is set; e.g. customer empty gives all
  /// orders, customer 42 gives only orders with customerID 42.
  /// </summary>
  [PXString(15, IsUnicode = true, InputMask = ">CCCCCCCCCCCCCCC")]
  [PXUIField(DisplayName = "Order Nbr.", Visibility = PXUIVisibility.SelectorVisible)]
  [PX.Objects.SO.SO.RefNbr(typeof(Search2<SOOrder.orderNbr,
                         InnerJoin<Customer,
                            On<SOOrder.customerID, Equal<Customer.bAccountID>
                        >>, Where<
                            SOOrder.customerID, Equal<Current<customerID>>,
                         Or<
                            Current<customerID>, IsNull>>>))]
  public virtual string OrderNbr { get; set; }
  public abstract class orderNbr : IBqlField { }
  #endregion

  #region ShipmentNbr
  /// <summary>
  /// Each Where pair is optional: a null customer or null order drops that condition, so with both
  /// empty every shipment linked to an order appears. The join matches both shipment number and
  /// type, since one number alone can appear under more than one type.
  /// </summary>
  [PXString(15, IsUnicode = true)]
  [PXUIField(DisplayName = "Shipment Nbr.")]
  [PXSelector(typeof(Search2<SOOrderShipment.shipmentNbr,
                    InnerJoin<SOShipment, On<
                        SOShipment.shipmentNbr, Equal<SOOrderShipment.shipmentNbr>,
                        And<SOShipment.shipmentType, Equal<SOOrderShipment.shipmentType>
                    >>>,
                    Where2<
                        Where<
                            SOOrderShipment.customerID, Equal<Current<customerID>>,
                    Or<
                            Current<customerID>, IsNull>>,
                    And<
                        Where<
                            SOOrderShipment.orderNbr, Equal<Current<orderNbr>>,
                    Or<
                            Current<orderNbr>, IsNull>>>>>),
              typeof(SOShipment.shipmentNbr),
              typeof(SOOrderShipment.orderNbr),
              typeof(SOOrderShipment.customerID),
              DirtyRead = true)]
  public virtual string ShipmentNbr { get; set; }
  public abstract class shipmentNbr : IBqlField { }
  #endregion

  #region ItemClassID

  /// <summary>
  /// Stores the integer class ID but shows the class code segmented by the INITEMCLASS dimension.
  /// </summary>
  [PXInt]
  [PXUIField(DisplayName = "Item Class ID")]
  [PXDimensionSelector("INITEMCLASS", typeof(Search<INItemClass.itemClassID>), typeof(INItemClass.itemClassCD), DescriptionField = typeof(INItemClass.descr))]
  public virtual Int32? ItemClassID { get; set; }
  public abstract class itemClassID : IBqlField { }
  #endregion

  #region InventoryID

  /// <summary>
  /// Accepts any inventory item, with no status restriction applied here.
  /// </summary>
  [AnyInventory(DisplayName = "Inventory ID")]
  public virtual int? InventoryID { get; set; }
  public abstract class inventoryID : IBqlField { }
  #endregion

  #region InvoiceNbr

  /// <summary>
  /// The join on document type and reference number pairs each invoice with its register row, where
  /// the customer filter is applied; an empty customer lists invoices of all customers.
  /// </summary>
  [PXString(15, IsUnicode = true)]
  [PXUIField(DisplayName = "Invoice Nbr.")]
  [PXSelector(typeof(Search2<PX.Objects.AR.ARInvoice.refNbr,
          InnerJoin<ARRegister,
          On<PX.Objects.AR.ARInvoice.docType, Equal<PX.Objects.AR.ARRegister.docType>,
              And<PX.Objects.AR.ARInvoice.refNbr, Equal<PX.Objects.AR.ARRegister.refNbr>>>>,
          Where<
              Where<PX.Objects.AR.ARRegister.customerID, Equal<Current<customerID>>,
          Or<
              Current<customerID>, IsNull>>>>),
      typeof(PX.Objects.AR.ARInvoice.refNbr),
              typeof(PX.Objects.AR.ARInvoice.invoiceNbr),
              typeof(ARRegister.customerID),
              typeof(PX.Objects.AR.ARRegister.customerID_Customer_acctName),
              typeof(PX.Objects.AR.ARRegister.customerLocationID),
              DirtyRead = true)]
  public virtual string InvoiceNbr { get; set; }
  public abstract class invoiceNbr : IBqlField { }
  #endregion

  #region StartDate

  /// <summary>
  /// Declares a default with no value, so the start date begins empty.
  /// </summary>
  [PXDate]
  [PXUIField(DisplayName = "From Date")]
  [PXDefault]
  public virtual DateTime? StartDate { get; set; }
  public abstract class startDate : IBqlField { }
  #endregion

  #region EndDate

  /// <summary>
  /// Defaults to the current business date from the user's access info.
  /// </summary>
  [PXDate]
  [PXDefault(typeof(AccessInfo.businessDate))]
  [PXUIField(DisplayName = "To Date")]
  public virtual DateTime? EndDate { get; set; }
  public abstract class endDate : IBqlField { }

  #endregion

}
