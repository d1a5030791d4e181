/*
 * Checks PixelAlignScaler change notifications without a WPF runtime. Each test subscribes Record,
 * which appends the sender and property name to the shared raised list, then sets properties and
 * asserts on that list. The tests cover one notification per real change with the owner as sender,
 * Lock/Unlock batching into a single notification, and the effect of removing the handler or
 * disposing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Xunit;

namespace Milelix.PixelAlignControl.Tests
{
    /// <summary>
    /// PixelAlignScaler 的属性改变通知（不需要 WPF 运行时）。
    /// </summary>
    public class PixelAlignScalerTests
    {
        /// <summary>
        /// A plain object, so the tests can confirm that the owner, not the scaler, is reported as
        /// sender.
        /// </summary>
        private readonly object owner = new object();
        private readonly List<KeyValuePair<object, string>> raised = new List<KeyValuePair<object, string>>();

        private void Record(object sender, PropertyChangedEventArgs e)
        {
            raised.Add(new KeyValuePair<object, string>(sender, e.PropertyName));
        }

        private PixelAlignScaler CreateSubscribed()
        {
            var scaler = new PixelAlignScaler(owner, 96, 96, false);
            scaler.AddPropertyChangedHandler(Record);
            return scaler;
        }

        [Fact]
        public void ChangeRaisesOnceFromOwnerWithPropertyName()
        {
            var scaler = CreateSubscribed();

            scaler.HorizontalResolution = 300;
            // Setting the same value again must raise nothing, so exactly one entry remains.
            scaler.HorizontalResolution = 300;

            var e = Assert.Single(raised);
            Assert.Same(owner, e.Key);
            Assert.Equal("HorizontalResolution", e.Value);
        }

        [Fact]
        public void LockBatchesChangesIntoOneNotificationOnUnlock()
        {
            var scaler = CreateSubscribed();

            scaler.Lock();
            scaler.VerticalResolution = 600;
            scaler.IsLandscape = true;
            Assert.Empty(raised);

            scaler.Unlock();
            var e = Assert.Single(raised);
            Assert.Same(owner, e.Key);
            // An empty property name means, by PropertyChangedEventArgs convention, that all
            // properties may have changed.
            Assert.Equal(string.Empty, e.Value);

            // A Lock/Unlock pair with no changes in between adds nothing.
            scaler.Lock();
            scaler.Unlock();
            Assert.Single(raised);
        }

        [Fact]
        public void RemoveHandlerAndDisposeStopNotifications()
        {
            var scaler = CreateSubscribed();
            scaler.RemovePropertyChangedHandler(Record);
            scaler.HorizontalResolution = 300;
            Assert.Empty(raised);

            // A fresh scaler is needed because the first one no longer has the handler.
            scaler = CreateSubscribed();
            scaler.Dispose();
            scaler.HorizontalResolution = 300;
            Assert.Empty(raised);
        }
    }
}
