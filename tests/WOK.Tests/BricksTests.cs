using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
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
            StartHost.Do("tap MainView/uiBottomMenu SendGiftButtonTapped");
            Assert.Contains("= True", StartHost.Do("tap SendBrickController IsFreePing"));
            var delivery = Program.Resolve("SendPingView/deliveryByDropdown").GetComponentInChildren<TMP_Dropdown>(true);
            Assert.Equal(new[] { "Delivery by Email" }, delivery.options.Select(o => o.text));

            string picture = Path.Combine(Path.GetTempPath(), "free-ping.png");
            File.WriteAllBytes(picture, new Texture2D(8, 8).EncodeToPNG());
            foreach (var call in new[] { "SetFirstName Bob", "SetLastName Ray", "SetEmailAddress " + TestHost.UniqueEmail(), "SetPhoneNumber +15551234567",
                "SetDeliveryBy 1", "SetOccasion Birthday", "SetPersonalMessage \"Happy birthday!\"" })
                StartHost.Do("tap SendBrickController " + call);
            StartHost.Do("file " + picture);
            StartHost.Do("tap SendBrickController ChoosePingImage Photos");
            Assert.Contains("errorCallback(\"A free Ping can only be delivered by email\")", StartHost.Do("tap SendBrickController SendBrick"));
        }
    }
}
