using CyviVex.Notifications;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CyviVex.Tests
{
    public class BreadTests
    {
        [Fact]
        public void ToastJsonCarriesGroupAndConversationTag()
        {
            var bread = new Bread { Group = Groups.Messages, ConversationId = "c1" };
            bread.GenerateId();
            var json = JObject.Parse(bread.ToJson());
            Assert.Equal((int)Groups.Messages, (int)json["Group"]);
            Assert.Equal("conv-c1", (string)json["Tag"]);
            Assert.Equal(bread.Id, Bread.FromJson(bread.ToJson()).Id);
        }
    }
}
