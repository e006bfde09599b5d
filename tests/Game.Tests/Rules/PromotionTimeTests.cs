/*
 * Builds promotions from time strings in the table's UTC-8 form. It checks whether each is
 * running, what its countdown shows, how subTimer moves it, and how scaleInt discounts prices.
 */
using System;
using Xunit;

namespace Game.Tests
{
    /// <summary>A promotion's window (table times are UTC-8), its countdown and its price scaling.</summary>
    public class PromotionTimeTests : GameTest
    {
        /// <summary>
        /// Formats now plus hoursFromNow as "year,month,day,hour,minute,second" in UTC-8; at 20:00
        /// UTC, At(0) gives hour 12.
        /// </summary>
        static string At(double hoursFromNow)
        {
            DateTime t = DateTime.UtcNow.AddHours(hoursFromNow - 8);
            return string.Format("{0},{1},{2},{3},{4},{5}", t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second);
        }

        static PromotionData Sale(string start, string end, bool iap = false, float duration = 0f)
        {
            PromotionData sale = new PromotionData();
            sale._start = start;
            sale._end = end;
            sale._ratio = 0.8f;
            sale._isIAPPromotion = iap;
            sale._duration = duration;
            // init and getCountDownSeconds run after the fields are set and before any check reads
            // RemainingSec.
            sale.init();
            sale.getCountDownSeconds();
            return sale;
        }

        [Fact]
        public void TheWindowDecidesTheSaleAndItsCountdown()
        {
            PromotionData running = Sale(At(-1), At(2));
            Assert.True(running.isInTime());
            // A few seconds of slack cover the time passed since At ran.
            Assert.InRange(running.RemainingSec, 2 * 3600 - 5, 2 * 3600);
            running.subTimer(60);
            Assert.InRange(running.RemainingSec, 2 * 3600 - 65, 2 * 3600 - 60);

            PromotionData ended = Sale(At(-3), At(-1));
            Assert.False(ended.isInTime());
            Assert.Equal(0, ended.getLeftTime());

            // Before its start the timer counts up to the start, then counts the window down.
            PromotionData coming = Sale(At(10.0 / 3600), At(1));
            Assert.False(coming.isInTime());
            // Starting 10 s ahead, the timer reads about −10. After subTimer(15) it has passed the
            // start and counts the hour-long window down.
            Assert.InRange(coming.RemainingSec, -10, -8);
            coming.subTimer(15);
            Assert.True(coming.isInTime());
            Assert.InRange(coming.RemainingSec, 3600 - 15, 3600);

            // An IAP offer without times runs its duration (hours) from now.
            PromotionData offer = Sale("0", "0", true, 2f);
            Assert.True(offer.isInTime());
            Assert.Equal(2 * 3600, offer.GetPromotionTotalTime());
        }

        /// <summary>
        /// 100 × 0.8 = 80, 45 × 0.5 = 22.5 paid as 22, and 3 × 0.2 = 0.6 paid as 1.
        /// </summary>
        [Theory]
        [InlineData(100, 0.8f, 80)]
        [InlineData(45, 0.5f, 22)]
        [InlineData(3, 0.2f, 1)]     // never free
        public void ASaleScalesPricesDownButNeverToZero(int price, float ratio, int paid)
        {
            PromotionData sale = new PromotionData();
            sale._ratio = ratio;
            Assert.Equal(paid, sale.scaleInt(price));
        }
    }
}
