// Stand-in of the host framework (PX.Objects.CR), written for this project: business accounts and
// contacts with the members that src/ uses.
using PX.Data;

namespace PX.Objects.CR
{
    public class BAccount : IBqlTable
    {
        [PXInt(IsKey = true)]
        public virtual int? BAccountID { get; set; }
        public abstract class bAccountID : IBqlField { }

        public virtual string AcctCD { get; set; }
        public abstract class acctCD : IBqlField { }

        public virtual string AcctName { get; set; }
        public abstract class acctName : IBqlField { }

        public virtual string Status { get; set; }
    }

    public class Contact : IBqlTable
    {
        [PXInt(IsKey = true)]
        public virtual int? ContactID { get; set; }
        public abstract class contactID : IBqlField { }

        public virtual int? BAccountID { get; set; }
        public abstract class bAccountID : IBqlField { }

        public virtual string ContactType { get; set; }
        public abstract class contactType : IBqlField { }

        public virtual bool? IsActive { get; set; }
        public abstract class isActive : IBqlField { }

        public virtual string DisplayName { get; set; }
        public abstract class displayName : IBqlField { }
    }

    public class ContactTypesAttribute : System.Attribute
    {
        /// <summary>The account's own contact.</summary>
        public class bAccountProperty : Constant<string>
        {
            public bAccountProperty() : base("AP") { }
        }
    }
}
