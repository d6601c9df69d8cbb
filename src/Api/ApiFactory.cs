/*
 * Each read of service builds a new ApiServiceImpl instance.
 */
using Tools.Union.Api.impl;

namespace Tools.Union.Api
{
    public class ApiFactory
    {
        public static ApiService service
        {
            get { return new ApiServiceImpl(); }
        }
    }
}
