using MellaTia;
using Xunit;

namespace MellaTia.Tests
{
    public class TreeTests
    {
        [Fact]
        public void TreeListsOrdersTheirShipmentsReceiptsAndInvoicesThenArDocuments()
        {
            OrderTreeView graph = Host.SalesView(1);

            Assert.Equal(new[] { "0: Acme Corp Orders" }, Host.Nodes(graph, null));
            Assert.Equal(new[]
            {
                "OOSO001: Ord: SO001 - Open", "OOSO002: Ord: SO002 - Hold", "OOSO003: Ord: SO003 - Completed",
                "IIAR001: INV AR001 - Open", "IIAR002: DM AR002 - Hold"
            }, Host.Nodes(graph, "0"));
            Assert.Equal(new[] { "SSSH001: Ship: SH001 - Completed" }, Host.Nodes(graph, "OOSO001"));
            Assert.Equal(new[] { "SSPR001: Ship: PR001 - Released" }, Host.Nodes(graph, "OOSO002"));
            Assert.Equal(new[] { "IIINV003: INV INV003 - Open" }, Host.Nodes(graph, "OOSO003"));
            Assert.Equal(new[] { "IIINV001: INV INV001 - Closed" }, Host.Nodes(graph, "SSSH001"));
        }
    }
}
