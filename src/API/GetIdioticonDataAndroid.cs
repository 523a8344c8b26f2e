/*
 * Serializable product list with the same fields as GetIdlosData, declared as separate types and
 * using a fully qualified List.
 */
using System;

namespace API
{
    [Serializable]
    public class GetIdAndroidList : BaseAPIResponse
    {
        public System.Collections.Generic.List<GetIdAnsroidData> products;
    }

    [Serializable]
    public class GetIdAnsroidData
    {
        public int amethyst;

        public int bonus;

        public string productId;
    }
}
