/*
 * Runs the HTTP API host as a job: if HttpListener is supported on this platform, Run starts an
 * asynchronous API host over the database at the configured API prefix.
 */
using PSBase;
using PSServerBase;
using TORDENO.DataModel;
using PSServerIntrf;
using SOLLERO;
using PSSDB;
using PSAPIServer;
using System.Net;

namespace PSServer3
{
    sealed internal class PSHttpHostJob : PSJob
    {
        public PSHttpHostJob()
            : base("HttpHost", null, PSJobFlags.PSJ_NOEXIT | PSJobFlags.PSJ_STARTED)
        {            
        }

        public override void Run()
        {
            if (!HttpListener.IsSupported)
                return;

            APIHttpAsyncHost api_host = new APIHttpAsyncHost(new APIHttpAsyncHandler(PSStatic.GetDatabase(false)), 10);
            api_host.Run(PSServerConfig.Current.APIHostPrefix);
        }
    }
}
