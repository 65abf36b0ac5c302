/*
 * Exposes customer operations as named asynchronous delegates, which a caller finds by property
 * name and invokes with a dictionary of request values. Each Functions() call builds one
 * CustomerService, and every delegate in the returned object shares it. Each delegate reads its
 * inputs from the request dictionary, calls the service and returns a new response dictionary. Any
 * exception raised inside a delegate's try block is logged and becomes an "error" entry instead of
 * propagating. Only importCustomers reads customer records from Redis hashes before handing them
 * to the service.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using StackExchange.Redis;
using Newtonsoft.Json.Linq;
using QuabeVan.Services;

namespace QuabeVan.NodeFunctions
{
    public class CustomerFunctions : INodeFunctionSet
    {
        /// <summary>
        /// Builds the delegate set afresh on each call. The lambdas contain no await, so each one
        /// runs synchronously and returns an already completed task.
        /// </summary>
        public object Functions()
        {
            ConnectionMultiplexer connection = RedisService.Connection;
            var customerService = new CustomerService();
            return new {
                    importCustomers = new Func<object, Task<object>>(async (i) =>
                    {
                        // This cast runs before the try block, so a non-dictionary input does not
                        // become an "error" entry. Because the lambda is async, the exception
                        // faults the returned task instead.
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();


                        try
                        {
                            var redis = RedisService.Connection.GetDatabase();
                            // "skyboxes" must be a JSON array in string form. Each element's text
                            // is used directly as a Redis hash key, so 101 and "101" both give the
                            // key 101.
                            string skyboxNumbers = (string)requestDictionary["skyboxes"];
                            var skyboxData = JArray.Parse(skyboxNumbers);
                            foreach (var skybox in skyboxData)
                            {
                                Console.WriteLine("processign skybox " + skybox);
                                // Reads every field of the hash into a string dictionary. A key
                                // with no hash gives an empty dictionary, so the "skybox" lookup
                                // below throws KeyNotFoundException.
                                var owner = redis.HashGetAll(skybox.ToString()).ToStringDictionary();
                                var customer = new Domain.Owner();
                                //create owner 
                                customer.SkyBox = Convert.ToInt32(owner["skybox"]);
                                customer.Name = owner["name"];
                                customer.Mobile = owner["mobile"];
                                customer.Email = owner["email"];
                                customer.Area = owner["area"];
                                // Customers are imported one at a time. A failure partway leaves
                                // the earlier skyboxes imported and the rest untouched, and the
                                // error reply does not say which ones went through.
                                customerService.ImportCustomer(customer);
                            }
                            // Success, including an empty array, returns an empty dictionary.
                            // Callers tell success from failure only by whether "error" is
                            // present.
                            return responseDictionary;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message);
                            return responseDictionary;
                        }
                    }),
                    saveCustomer = new Func<object, Task<object>>(async (i) => {
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();

                        try
                        {
                            var customer = new Domain.Owner();
                            // Direct unboxing casts need the exact types. An id sent as a long or
                            // double throws InvalidCastException, and a missing key throws
                            // KeyNotFoundException; both end in the catch with "saved" set to
                            // false.
                            customer.Id = (int)requestDictionary["id"];
                            customer.SkyBox = (int)requestDictionary["skybox"];
                            customer.Name = (string)requestDictionary["name"];
                            customer.Mobile = (string)requestDictionary["mobile"];
                            customer.Email = (string)requestDictionary["email"];
                            customer.Area = (string)requestDictionary["area"];
                            // isBusiness is optional, and Convert.ToBoolean accepts a bool or text
                            // such as "true". When the key is absent, the property keeps whatever
                            // value a new Owner starts with.
                            if (requestDictionary.ContainsKey("isBusiness"))
                                customer.IsBusiness = Convert.ToBoolean(requestDictionary["isBusiness"]);
                            Console.WriteLine("about to update the customer ");
                            // Always goes through Update and never through an insert. Within this
                            // set, new customers come in only through importCustomers.
                            customerService.Update(customer);
                            responseDictionary.Add("saved", true);
                            return responseDictionary;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("saved", false);
                            responseDictionary.Add("error", e.Message);
                            return responseDictionary;
                        }
                    }),
                    getCustomersPaged = new Func<object, Task<object>>(async (i) => {
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();
                        try
                        {
                            // Both page values are passed on unchecked. How pages are counted and
                            // how out-of-range values behave are left to GetCustomersPaged.
                            int currentPage = (int)requestDictionary["currentPage"];
                            int pageSize = (int)requestDictionary["pageSize"];
                            var customers = customerService.GetCustomersPaged(currentPage,pageSize);
                            responseDictionary.Add("data", customers);
                            return responseDictionary;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message);
                            return responseDictionary;

                        }

                    }),
                    getCustomer = new Func<object, Task<object>>(async (i)=> {
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();
                        try
                        {

                            // The result is sent under "customer" exactly as returned, so a lookup
                            // that finds nothing is not turned into an error here.
                            int customerId = (int)requestDictionary["customerId"];
                            var customer = customerService.GetCustomer(customerId);
                            responseDictionary.Add("customer", customer);
                            return responseDictionary;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message);
                            return responseDictionary;

                        }
                    }),
                    findCustomers = new Func<object, Task<object>>(async (i) => {

                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();

                        try
                        {

                            // The search text is passed on as it is; an empty or null value is not
                            // rejected here.
                            string text = (string)requestDictionary["text"];                          
                            responseDictionary.Add("data", customerService.FindCustomers(text)) ;
                            return responseDictionary;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message);
                            return responseDictionary;
                          
                        }
                    })
                };

        }
    }
}
