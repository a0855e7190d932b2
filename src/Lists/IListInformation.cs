/*
 * Internal contract whose one method takes a caller-supplied Newtonsoft JArray and returns
 * nothing.
 */
using Newtonsoft.Json.Linq;

namespace ZenteRio.Lists
{
    interface IListInformation
    {
        void toJsonArray(JArray jArray);
    }
}
