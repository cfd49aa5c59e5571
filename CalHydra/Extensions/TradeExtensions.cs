/*
 * Converts the calculation's Trade and ProjectState values into the CalHydra API's trade and
 * calculation state, as extension methods on those values.
 */
using System;
using Talrovel.Api.CalHydra;
using Talrovel.Core.Dpni.Contracts;

namespace CalHydra.Extensions
{
    /// <summary>
    /// Maps the trades and states of the calculation to those that CalHydra reports.
    /// </summary>
    public static class TradeExtensions
    {
        public static CalHydraTrade ToCalHydraTrade(this Trade trade)
        {
            switch (trade)
            {
                case Trade.PotableWater:
                    return CalHydraTrade.PotableWater;
                case Trade.WasteWater:
                    return CalHydraTrade.WasteWater;
                case Trade.Heating:
                    return CalHydraTrade.Heating;
                default:
                    // Every trade other than these three throws, so a new Trade value needs its
                    // own case here.
                    throw new ArgumentOutOfRangeException(nameof(trade), trade, null);
            }
        }

        public static CalculationState ToCalculationState(this ProjectState state)
        {
            // Compares by the enum's numeric order: every state at or above Calculated counts as
            // calculated, all below as not.
            return state >= ProjectState.Calculated ? CalculationState.Calculated : CalculationState.NotCalculated;
        }
    }
}
