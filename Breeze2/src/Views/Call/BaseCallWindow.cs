/*
 * Call windows derive from this and carry a settable CallId string.
 */
using Breeze2.Utils;

namespace Breeze2.Views.Call
{
    public class BaseCallWindow : SLWindow
    {
        public string CallId { get; set; }
    }
}
