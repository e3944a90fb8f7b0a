/*
 * Checks through StartHost commands that a signed-in player's send-gift button starts a free ping
 * whose delivery choices hold only email.
 */
using System.Linq;
using TMPro;
using WOK.Example;
using Xunit;

namespace WOK.Tests
{
    public class BricksTests
    {
        [Fact]
        public void ABrickOfTypeFreeIsAFreePingAndItGoesByEmailOnly()
        {
            StartHost.Start();
            StartHost.SignIn();
            StartHost.Do("tap BottomMenuController/sendGiftButton Press");
            Assert.Contains("= True", StartHost.Do("tap SendBrickController IsFreePing"));
            // true includes inactive children in the search.
            var delivery = Program.Resolve("SendPingView/deliveryByDropdown").GetComponentInChildren<TMP_Dropdown>(true);
            Assert.Equal(new[] { "Delivery by Email" }, delivery.options.Select(o => o.text));
        }
    }
}
