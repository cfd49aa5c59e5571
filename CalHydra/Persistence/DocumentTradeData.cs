using Talrovel.Core.Calculation.Ui;
using Talrovel.Core.Dpni.Contracts.Ui;

namespace CalHydra.Persistence
{
    /// <summary>
    /// The perspective that a trade of the open document was left in.
    /// </summary>
    public class DocumentTradeData
    {
        public DocumentTradeData(IDpniTradeItem tradeItem, PerspectiveType perspectiveType)
        {
            TradeItem = tradeItem;
            PerspectiveType = perspectiveType;
        }

        public IDpniTradeItem TradeItem { get; }

        public PerspectiveType PerspectiveType { get; }
    }
}
