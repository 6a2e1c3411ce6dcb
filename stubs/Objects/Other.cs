// Stand-in of the host framework (PX.Objects.PO, GL, CS and the namespaces that src/ imports but takes
// nothing from), written for this project.
using System.Linq;
using PX.Data;

namespace PX.Objects.PO
{
    public class POReceipt : IBqlTable
    {
        [PXString(15, IsKey = true)]
        public virtual string ReceiptNbr { get; set; }
        public abstract class receiptNbr : IBqlField { }

        public virtual string Status { get; set; }
    }

    public class POReceiptEntry : PXGraph<POReceiptEntry>
    {
        public PXSelect<POReceipt> Document;
    }
}

namespace PX.Objects.GL
{
    public static class BatchModule
    {
        public class moduleAR : Constant<string>
        {
            public moduleAR() : base("AR") { }
        }

        public class moduleSO : Constant<string>
        {
            public moduleSO() : base("SO") { }
        }
    }

    public class BranchAttribute : PXEntityAttribute { }
}

namespace PX.Objects.CS
{
    /// <summary>The feature switches; every feature is on when the store has no row.</summary>
    public class FeaturesSet : IBqlTable
    {
        public virtual bool? DistributionModule { get; set; }
        public abstract class distributionModule : IBqlField { }

        public virtual bool? SubItem { get; set; }
        public abstract class subItem : IBqlField { }
    }

    public class CommonSetup : IBqlTable
    {
        public virtual short? DecPlQty { get; set; }
    }

    public static class CommonSetupDecPl
    {
        /// <summary>Decimal places of quantities: CommonSetup's DecPlQty, none without a row.</summary>
        public static int Qty => (PXDatabase.Select(typeof(CommonSetup)).FirstOrDefault() as CommonSetup)?.DecPlQty ?? 0;
    }
}

namespace PX.Common { }
namespace PX.Common.Extensions { }
namespace PX.TM { }
namespace PX.Data.BQL.Fluent { }
namespace PX.Data.WorkflowAPI { }
namespace PX.Objects.CA { }
namespace PX.Objects.CM { }
namespace PX.Objects.CM.Extensions { }
namespace PX.Objects.Common.Extensions { }
namespace PX.Objects.CS.Services { }
namespace PX.Objects.CT { }
namespace PX.Objects.DR { }
namespace PX.Objects.EP { }
namespace PX.Objects.PM { }
