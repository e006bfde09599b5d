using System;
using Xunit;

namespace Game.Tests
{
    /// <summary>Paying a price: both currencies must cover it or nothing is taken; the sale price holds inside its
    /// (PST) window.</summary>
    public class StoreCostTests : GameTest
    {
        [Theory]
        [InlineData(300, 0, true)]
        [InlineData(0, 20, true)]
        [InlineData(300, 20, true)]
        [InlineData(0, 60, false)]      // more gems than the wallet holds
        [InlineData(2000, 1, false)]    // more coins than the player has
        public void ACostIsPaidWholeOrNotAtAll(int sc, int hc, bool paid)
        {
            GameManager game = HomeScene.Enter();
            PlayerProfile profile = game.PlayerProfile;
            int haveSc = profile.CurrentSoftCurrency, haveHc = profile.CurrentHardCurrency;
            Cost cost = new Cost();
            cost.SoftCurrency = sc;
            cost.HardCurrency = hc;

            Assert.Equal(paid, profile.TryApplyCost(cost, "Buy", "DEBIT_IN_APP_PURCHASE", "Buy"));
            Assert.Equal(paid ? haveSc - sc : haveSc, profile.CurrentSoftCurrency);
            Assert.Equal(paid ? haveHc - hc : haveHc, profile.CurrentHardCurrency);
        }

        [Theory]
        [InlineData(0.5f, -1, 1, 150)]
        [InlineData(0.5f, -3, -1, 300)]    // the sale is over
        [InlineData(0f, -1, 1, 300)]       // no discount set
        [InlineData(0.5f, 0, 0, 150)]      // no window: always on sale
        public void TheSalePriceHoldsInsideItsWindow(float saleOff, int startHours, int endHours, int price)
        {
            StoreData data = new StoreData();
            data._buyCost = new Cost();
            data._buyCost.SoftCurrency = 300;
            data._saleOffBuyCost = new Cost();
            data._saleOffBuyCost.SoftCurrency = 150;
            data._saleOff = saleOff;
            DateTime pst = TimeUtils.GetPSTDateTime();
            data._saleStartTime = startHours == 0 ? "0" : TimeUtils.ConvertTimeDataToSplitString(pst.AddHours(startHours));
            data._saleEndTime = endHours == 0 ? "0" : TimeUtils.ConvertTimeDataToSplitString(pst.AddHours(endHours));

            Assert.Equal(price, UiUtils.GetStoreItemBuyCost(data).SoftCurrency);
        }
    }
}
