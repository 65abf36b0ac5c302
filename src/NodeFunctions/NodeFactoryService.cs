/*
 * Routes a call from outside the .NET side to one of three delegate sets, chosen by the "service"
 * value in its input. InvokeService builds the service map, looks up the key and returns that
 * set's Functions() object. The caller therefore receives the delegates themselves and invokes one
 * by name in a second step.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace QuabeVan.NodeFunctions
{
    public class NodeFactoryService
    {
        /// <summary>
        /// Creates new function-set instances on every call, so nothing is cached between
        /// invocations.
        /// </summary>
        public IDictionary<String, INodeFunctionSet> NodeServiceList()

        {
            IDictionary<string, INodeFunctionSet> serviceList = new Dictionary<string, INodeFunctionSet>();

            serviceList.Add("users", new UserFunctions());
            serviceList.Add("manifest", new ManifestFunctions());
            serviceList.Add("customer", new CustomerFunctions());

            Console.WriteLine("created Node Services");

            return serviceList;
        }

        public async Task<object> InvokeService(object input)
        {
            Console.WriteLine("service invoked");
            try
            {
                var serviceList = NodeServiceList();

                IDictionary<string, string> errorDictionary = new Dictionary<string, string>();

                var serviceKey = "Unknown";
                // we are using Node JSON objects to call the right service method 
                if (input != null)
                {
                    var inputObj = (IDictionary<string, object>)input;
                    // A missing "service" key throws KeyNotFoundException, which the catch logs
                    // and rethrows. An unknown key instead returns an error dictionary.
                    serviceKey = (string)inputObj["service"];

                    if (serviceList.ContainsKey(serviceKey))
                    {
                        return serviceList[serviceKey].Functions();
                    }
                    else
                    {
                        errorDictionary.Add("error", "The Service you requested does not exists");
                        return errorDictionary;
                    }
                }
                else
                {
                    errorDictionary.Add("error", "Input is required to use this service.");
                    return errorDictionary;
                }

            }
            catch (Exception e)
            {

                Console.WriteLine("Hey we had another error");
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
                // Because the method is async, the rethrown exception faults the returned task
                // rather than escaping synchronously.
                throw;
            }


        }
    }
}
