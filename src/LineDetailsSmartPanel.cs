/*
 * Separate virtual type inheriting every LineDetails field, held in its own cache.
 */
using PX.Data;

namespace MellaTia;

[PXVirtual]
public class LineDetailsSmartPanel : LineDetails
{

}
