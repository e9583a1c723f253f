using System;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CyviVex.Tests
{
    public class EcapiJsonTests
    {
        public const string MinimalState = @"{""counter"":7,
 ""cloud_contacts"":{""counter"":1,""change_sequence"":0},
 ""im"":{""counter"":1,""search_sequence"":0,""conversations"":[],""searches"":{},""avatars"":{""change_sequence"":0}},
 ""calls"":{""counter"":1,""list"":[]},
 ""setup"":{""counter"":1,""evsip_connected"":false,""status"":0},
 ""provisioning"":{""counter"":1,""status"":0,""pasta"":{""page"":1,""user_error"":{""counter"":0,""error"":0}}},
 ""account"":{""counter"":1},
 ""endpoint"":{""counter"":1,""capabilities"":{}},
 ""device_selection"":{""counter"":1,""microphones"":{""current"":0,""devices"":[]},""speakers"":{""current"":0,""devices"":[]},""cameras"":{""current"":0,""devices"":[]}},
 ""scheduled_conferences"":{""counter"":1,""list"":[],""conference_list"":{}},
 ""audio"":{""counter"":1,""mute"":false},
 ""video"":{""counter"":1,""mute"":false},
 ""version"":{""counter"":1,""version_string"":""1.0"",""build_stamp"":""""},
 ""options"":{""counter"":1,""network"":{""test_running"":false,""receive_bandwidth"":0,""send_bandwidth"":0,""receive_bandwidth_max_display"":0,""send_bandwidth_max_display"":0,""media_availability"":0},
             ""debug"":{""config_server_fqdn"":"""",""tls_verification"":true}},
 ""debug"":{""counter"":1}}";

        [Fact]
        public void StateJsonIsReadWithItsSectionsAndAMissingRequiredSectionFails()
        {
            var state = JsonConvert.DeserializeObject<State>(MinimalState);
            Assert.Equal(7, state.Counter);
            Assert.Equal(ProvisioningPastaPage.Done, state.Provisioning.Pasta.Page);
            Assert.Null(state.Notifications);

            var partial = JObject.Parse(MinimalState);
            partial.Remove("calls");
            Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<State>(partial.ToString()));
        }

        [Fact]
        public void RequestsCarryTheirActionAndSnakeCaseFields()
        {
            var dial = JObject.Parse(JsonConvert.SerializeObject(new DialNumberRequest { HangupAll = true }));
            Assert.Equal("dial", (string)dial["action"]);
            Assert.True((bool)dial["hangup_all"]);
            Assert.False((bool)dial["pretty"]);

            var end = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            var dnd = JObject.Parse(JsonConvert.SerializeObject(new TimedDNDRequest { EndTime = end }));
            Assert.Equal("dnd_timed", (string)dnd["action"]);
            Assert.Equal(new DateTimeOffset(end).ToUnixTimeSeconds(), (long)dnd["end"]);
        }
    }
}
